/*
 * Draws one plan object on the canvas and answers the editor's hit, grip and snap queries for it.
 * The constructor turns the object's corners into canvas points once and derives the bounding box
 * from them, while Center is recomputed from the object's position on every read. Render picks a
 * drawing by object kind: filled, dashed or crossed polygons built from the stored corners, a
 * stair run with tread lines and an arrow, a panel with a letter, or a circle with a coloured
 * letter beside it. Text and stair-arrow sizes are multiplied by the drawing scale.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>A plan object on the canvas — fixture footprints in dark, a dashed built-in
/// cabinet, stair runs and the round section riser symbols.</summary>
public sealed class PlanObjectItem : CanvasItem
{
    private static readonly SKColor Ink = new(32, 32, 32);

    /// <summary>
    /// Id of the single grip GetGrips reports, placed at Center.
    /// </summary>
    public const int MoveGrip = 0;

    private readonly IReadOnlyList<Point> corners;
    private readonly Aabb bounds;
    /// <summary>
    /// Drawing scale factor that multiplies paper-sized lengths such as the 2.5 text height, the
    /// 0.8 letter gap and the 2-unit arrow barb.
    /// </summary>
    private readonly double scale;

    public PlanObjectItem(PlanObject planObject, int drawingScale)
    {
        Object = planObject;
        Tag = planObject.Id;
        scale = drawingScale;
        // Corners are materialised into a list once, so the outline, Bounds, hit test and snaps
        // all work from this same set of points.
        corners = new List<Point>(planObject.Corners().Select(P));
        bounds = Aabb.FromPoints(corners);
    }

    public PlanObject Object { get; }
    public Point Center => P(Object.Position.ToVec2());
    public override Aabb Bounds => bounds;

    public override void Render(RenderContext context)
    {
        var line = context.Stroke(new StrokeStyle(Ink, LineWeight.PaperMillimetres(0.25)));
        switch (Object.Kind)
        {
            case PlanObjectKind.Column:
                using (var path = Footprint())
                {
                    context.Canvas.DrawPath(path, context.Fill(new FillStyle(new SKColor(74, 74, 74))));
                    context.Canvas.DrawPath(path, context.Stroke(new StrokeStyle(
                        SKColors.Black, LineWeight.PaperMillimetres(0.5))));
                }
                break;
            case PlanObjectKind.Beam:
                using (var path = Footprint())
                    context.Canvas.DrawPath(path, context.Stroke(new StrokeStyle(
                        Ink, LineWeight.PaperMillimetres(0.25), new[] { 6.0, 1.5, 1.0, 1.5 })));
                break;
            case PlanObjectKind.VentDuct:
                using (var path = Footprint())
                    context.Canvas.DrawPath(path, line);
                // Crossing diagonals join opposite corners 0–2 and 1–3, so this kind needs at
                // least four corners.
                Line(context, corners[0], corners[2], line);
                Line(context, corners[1], corners[3], line);
                break;
            case PlanObjectKind.Chimney:
                using (var path = Footprint())
                    context.Canvas.DrawPath(path, line);
                Line(context, corners[0], corners[2], line);
                Line(context, corners[1], corners[3], line);
                // The extra chimney line joins the midpoints of edges 0–3 and 1–2.
                Line(context, Lerp(corners[0], corners[3], 0.5), Lerp(corners[1], corners[2], 0.5), line);
                break;
            case PlanObjectKind.Stairs:
                DrawStairs(context, line);
                break;
            case PlanObjectKind.ElectricalPanel:
            case PlanObjectKind.LowVoltagePanel:
                using (var path = Footprint())
                {
                    context.Canvas.DrawPath(path, context.Fill(new FillStyle(new SKColor(255, 242, 194))));
                    context.Canvas.DrawPath(path, line);
                }
                // A null label falls back to the fixed letter, and with no circle offset passed
                // the text is centred on the object.
                Letter(context, Object.Label ?? "Щ", Ink);
                break;
            default:                      // round section risers
                var color = RiserColor(Object.Kind);
                // Width is treated as the diameter; the white fill is drawn first so the coloured
                // ring sits on top and hides whatever lies beneath.
                var radius = (float)(Object.Width.ToDouble() / 2);
                context.Canvas.DrawCircle((float)Center.X, (float)Center.Y, radius,
                    context.Fill(new FillStyle(SKColors.White)));
                context.Canvas.DrawCircle((float)Center.X, (float)Center.Y, radius,
                    context.Stroke(new StrokeStyle(color, LineWeight.PaperMillimetres(0.35))));
                Letter(context, Object.Label ?? RiserLetter(Object.Kind), color, radius);
                break;
        }
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        using var path = Footprint();
        context.Canvas.DrawPath(path, context.Stroke(highlight));
    }

    /// <summary>
    /// Round objects are hit within radius plus tolerance; polygons are hit when the point is
    /// inside or within tolerance of any edge, where (i + 1) % Count closes the last edge back to
    /// corner 0.
    /// </summary>
    public override bool HitTest(Point world, double tolerance) =>
        Object.IsRound
            ? Geometry2D.Distance(world, Center) <= Object.Width.ToDouble() / 2 + tolerance
            : Geometry2D.IsInside(world, new List<IReadOnlyList<Point>> { corners })
              || corners.Select((corner, i) => Geometry2D.DistanceToSegment(
                  world, corner, corners[(i + 1) % corners.Count])).Min() <= tolerance;

    public override IEnumerable<Grip> GetGrips() =>
        new[] { new Grip(MoveGrip, Center, GripKind.Move) };

    public override void CollectSnapTargets(SnapTargets targets)
    {
        targets.AddPoint(Center, SnapKind.Center);
        // Round objects offer only the centre snap and no edge segments.
        if (Object.IsRound)
            return;
        for (var i = 0; i < corners.Count; i++)
            targets.AddSegment(corners[i], corners[(i + 1) % corners.Count]);
    }

    private void DrawStairs(RenderContext context, SKPaint paint)
    {
        using (var path = Footprint())
            context.Canvas.DrawPath(path, paint);

        // riser lines every ~280 mm across the run
        const double step = 280;
        var width = Object.Width.ToDouble();
        // Starting at one step and requiring d < width - 1 keeps a line off the far edge: width
        // 1000 gives lines at 280, 560 and 840, while width 840 gives only 280 and 560.
        for (var d = step; d < width - 1; d += step)
            Line(context, Lerp(corners[0], corners[1], d / width),
                 Lerp(corners[3], corners[2], d / width), paint);

        // direction arrow
        var rearMid = Lerp(corners[0], corners[3], 0.5);
        var frontMid = Lerp(corners[1], corners[2], 0.5);
        Line(context, rearMid, frontMid, paint);
        var backward = Geometry2D.Delta(frontMid, rearMid);
        // The midline direction is scaled to length 2 * scale and the side offset is 0.4 of that,
        // perpendicular; at scale 100 each barb reaches 200 along the line and 80 sideways from
        // frontMid.
        var step2 = backward / backward.Length * (2 * scale);
        var side = new Vector(-step2.Y, step2.X) * 0.4;
        Line(context, frontMid, frontMid + step2 + side, paint);
        Line(context, frontMid, frontMid + step2 - side, paint);
    }

    private static Point Lerp(Point a, Point b, double t) =>
        new(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);

    /// <summary>
    /// Builds a new closed polygon path on each call; the caller owns it and disposes it with
    /// using.
    /// </summary>
    private SKPath Footprint()
    {
        var path = new SKPath();
        path.AddPoly(corners.Select(corner => new SKPoint((float)corner.X, (float)corner.Y)).ToArray(), true);
        return path;
    }

    /// <summary>
    /// Any kind not listed falls to the last arm, which also serves every other round kind reaching
    /// the default render branch.
    /// </summary>
    private static string RiserLetter(PlanObjectKind kind) => kind switch
    {
        PlanObjectKind.SewerRiser => "К",
        PlanObjectKind.HeatingRiser => "О",
        PlanObjectKind.GasRiser => "Г",
        _ => "В",
    };

    private static SKColor RiserColor(PlanObjectKind kind) => kind switch
    {
        PlanObjectKind.SewerRiser => new SKColor(122, 74, 32),
        PlanObjectKind.HeatingRiser => new SKColor(196, 43, 28),
        PlanObjectKind.GasRiser => new SKColor(216, 138, 0),
        _ => new SKColor(31, 95, 180),
    };

    private void Letter(RenderContext context, string text, SKColor color, double besideCircle = 0)
    {
        var style = new TextStyle(color, 2.5 * scale, Bold: true);
        var font = context.Font(style);
        // With besideCircle > 0 the text starts radius + 0.8 * scale right of the centre and is
        // left-aligned; otherwise it is centred on the object.
        var x = (float)(Center.X + (besideCircle > 0 ? besideCircle + 0.8 * scale : 0));
        // Skia ascent is negative and descent positive, so ascent -10 and descent 3 put the
        // baseline 3.5 below the centre, centring the glyphs vertically.
        var y = (float)(Center.Y - (font.Metrics.Ascent + font.Metrics.Descent) / 2);
        context.Canvas.DrawText(text, x, y,
            besideCircle > 0 ? SKTextAlign.Left : SKTextAlign.Center, font, context.TextPaint(style));
    }

    private static Point P(Vec2 point) =>
        new(point.X, point.Y);

    private static void Line(RenderContext context, Point a, Point b,
        SKPaint paint) => context.Canvas.DrawLine((float)a.X, (float)a.Y, (float)b.X, (float)b.Y, paint);
}
