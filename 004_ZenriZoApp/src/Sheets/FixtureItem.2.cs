/*
 * Draws one fixture as a plan symbol on the canvas and lets it be picked, dragged, turned and
 * snapped to. The constructor fixes everything from the fixture once: the rotation as two unit
 * axes, the outline corners and the bounds, so a changed fixture needs a new item. Render fills
 * the outline white except for signs, draws the symbol's detail through Local, which maps
 * positions on the fixture's own width and depth axes into plan coordinates, and then the label.
 * HitTest, the grips and the snap targets all work from the same corner list. Sign marks, the
 * rotate handle and text grow with the drawing scale, while other detail follows the fixture's own
 * dimensions.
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
using ZenriZo.Domain.Units;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// A movable piece of furniture or equipment in its drawing-scale symbol.
/// </summary>
public sealed class FixtureItem : CanvasItem
{
    /// <summary>
    /// Ids carried by the two grips GetGrips returns, so a drag can be told apart as a move of the
    /// centre or a turn.
    /// </summary>
    public const int MoveGrip = 0;
    public const int RotateGrip = 1;

    /// <summary>
    /// Ink draws active fixtures; Faded draws faded ones, which the constructor also makes
    /// unselectable.
    /// </summary>
    private static readonly SKColor Ink = new(32, 32, 32);
    private static readonly SKColor Faded = new(180, 180, 180);

    private readonly Vec2 centre;
    private readonly Vec2 along;   // the direction of the fixture's width
    private readonly Vec2 across;  // the perpendicular
    /// <summary>
    /// The outline as Points for hit testing, snapping and bounds, while outline keeps the Vec2
    /// form used for drawing.
    /// </summary>
    private readonly IReadOnlyList<Point> corners;
    private readonly IReadOnlyList<Vec2> outline;
    private readonly Aabb bounds;
    /// <summary>
    /// The drawing scale, which multiplies sign size, the rotate handle's offset and text height.
    /// </summary>
    private readonly double scale;
    private readonly SKColor ink;

    public FixtureItem(Fixture fixture, FixtureType? type, int drawingScale, bool faded)
    {
        Fixture = fixture;
        // A missing type falls back to the generic symbol; the same nullable type is still passed
        // to Corners for the outline.
        Symbol = type?.Symbol ?? FixtureSymbol.Generic;
        Tag = fixture.Id;
        IsSelectable = !faded;
        scale = drawingScale;
        ink = faded ? Faded : Ink;

        // Degrees to radians; along is (cos, sin) and across is along turned a quarter turn, so at
        // 90° along is (0, 1) and across is (-1, 0).
        var angle = fixture.Rotation * Math.PI / 180;
        centre = fixture.Position.ToVec2();
        along = new Vec2(Math.Cos(angle), Math.Sin(angle));
        across = new Vec2(-along.Y, along.X);

        outline = fixture.Corners(type);
        corners = [.. outline.Select(Point)];
        // The handle is included so it stays inside the bounds, and the box is widened by 1.5 sign
        // radii, 120 units at scale 50, to hold sign marks drawn around the centre.
        bounds = Aabb.FromPoints([.. corners, Point(RotateHandle)])
            .Inflate(SignRadius * 1.5);
    }

    public Fixture Fixture { get; }

    public FixtureSymbol Symbol { get; }

    public Point Center => Point(centre);

    // Signs have no outline of their own.
    private bool IsSign => Symbol is FixtureSymbol.Socket or FixtureSymbol.SignExit
        or FixtureSymbol.SignRestroom or FixtureSymbol.SignElevator or FixtureSymbol.SignStairs;

    /// <summary>
    /// At scale 100 a sign's radius is 160 units.
    /// </summary>
    private double SignRadius => 1.6 * scale;

    private double HalfWidth => Fixture.Width.ToDouble() / 2;

    private double HalfDepth => Fixture.Depth.ToDouble() / 2;

    /// <summary>
    /// The handle sits on the across axis past the +v edge by three scale units: depth 600 at scale
    /// 50 puts it at v = 300 + 150 = 450.
    /// </summary>
    private Vec2 RotateHandle => Local(0, HalfDepth + 3 * scale);

    public override Aabb Bounds => bounds;

    public override void Render(RenderContext context)
    {
        // Outline and sign lines use 0.25 paper millimetres; inner detail uses the thinner 0.13.
        var paint = context.Stroke(new StrokeStyle(ink, LineWeight.PaperMillimetres(0.25)));
        var detail = context.Stroke(new StrokeStyle(ink, LineWeight.PaperMillimetres(0.13)));

        if (!IsSign)
        {
            Polygon(context, outline, paint, SKColors.White);
        }

        switch (Symbol)
        {
            case FixtureSymbol.BedSingle:
                DrawBed(context, detail);
                break;
            case FixtureSymbol.SofaChair:
                Line(context, Local(-HalfWidth, -HalfDepth), Local(HalfWidth, HalfDepth), detail);
                Line(context, Local(HalfWidth, -HalfDepth), Local(-HalfWidth, HalfDepth), detail);
                break;
            case FixtureSymbol.TvStand:
                // A strip across the full width covering the first 20% of the depth from the −v
                // edge.
                Strip(context, -HalfDepth, -HalfDepth + Fixture.Depth.ToDouble() * 0.2, detail);
                break;
            case FixtureSymbol.WardrobeSliding:
                Strip(context, -HalfDepth, -HalfDepth + Fixture.Depth.ToDouble() * 0.25, detail);
                // End bands are a third of the half width, capped at 200: width 1800 gives 300, so
                // 200 is used; width 900 gives 150.
                Band(context, -HalfWidth, -HalfWidth + Math.Min(200, HalfWidth / 3), detail);
                Band(context, HalfWidth - Math.Min(200, HalfWidth / 3), HalfWidth, detail);
                break;
            case FixtureSymbol.SinkCounter:
                // A rounded basin inset 60 from every edge, and a tap circle 180 in from the −u
                // end.
                RoundRect(context, Inset(60), 120, detail);
                Circle(context, Local(-HalfWidth + 180, 0), 25, detail);
                break;
            case FixtureSymbol.Bathtub:
                Line(context, Local(-HalfWidth, -HalfDepth), Local(HalfWidth, HalfDepth), detail);
                Line(context, Local(HalfWidth, -HalfDepth), Local(-HalfWidth, HalfDepth), detail);
                Circle(context, centre, 30, detail);
                break;
            case FixtureSymbol.ToiletBasin:
                DrawToilet(context, detail);
                break;
            case FixtureSymbol.ShowerTray:
                Oval(context, Local(0, Fixture.Depth.ToDouble() * 0.05),
                    HalfWidth * 0.75, HalfDepth * 0.7, detail);
                Circle(context, Local(0, -HalfDepth + Fixture.Depth.ToDouble() * 0.12), 20, detail);
                break;
            case FixtureSymbol.CleaningSpace:
                Circle(context, centre, Math.Min(HalfWidth, HalfDepth) * 0.7, detail);
                break;
            case FixtureSymbol.Wc:
                Line(context, Local(-HalfWidth, HalfDepth - 40), Local(HalfWidth, HalfDepth - 40), detail);
                Text(context, "Х", centre);
                break;
            case FixtureSymbol.AirConditioner:
                // Four circles centred halfway out to each corner, each 0.32 of the smaller
                // half-size.
                foreach (var (sx, sy) in new[] { (-0.5, -0.5), (0.5, -0.5), (-0.5, 0.5), (0.5, 0.5) })
                {
                    Circle(context, Local(sx * HalfWidth, sy * HalfDepth),
                        Math.Min(HalfWidth, HalfDepth) * 0.32, detail);
                }
                break;
            case FixtureSymbol.WashingMachine:
                Circle(context, centre, Math.Min(HalfWidth, HalfDepth) * 0.6, detail);
                break;
            case FixtureSymbol.Radiator:
                // One section per 80 units, truncated and kept within 1 to 256; only the inner
                // divisions are drawn, so width 400 gives 5 sections and 4 lines, and width below
                // 160 draws none.
                var sections = (int)Math.Clamp(Fixture.Width.ToDouble() / 80, 1, 256);
                for (var i = 1; i < sections; i++)
                {
                    var offset = -HalfWidth + Fixture.Width.ToDouble() * i / sections;
                    Line(context, Local(offset, -HalfDepth), Local(offset, HalfDepth), detail);
                }
                break;
            case FixtureSymbol.Convector:
                // Same scheme as the radiator, but one band per 50 units of depth with lines
                // running along the width.
                var lines = (int)Math.Clamp(Fixture.Depth.ToDouble() / 50, 1, 256);
                for (var i = 1; i < lines; i++)
                {
                    var offset = -HalfDepth + Fixture.Depth.ToDouble() * i / lines;
                    Line(context, Local(-HalfWidth, offset), Local(HalfWidth, offset), detail);
                }
                break;
            case FixtureSymbol.Socket:
                DrawSocket(context, paint);
                break;
            case FixtureSymbol.SignExit:
                Circle(context, centre, SignRadius * 0.6, paint);
                // The direction vectors are turned with the fixture, so the stroke from the circle
                // turns with it.
                Line(context, centre + Turn(new Vec2(0.4, 0.9)) * (SignRadius * 0.6),
                    centre + Turn(new Vec2(0.9, 2.2)) * SignRadius, paint);
                break;
            case FixtureSymbol.SignRestroom:
                // A square 1.2 sign radii across, filled white, with a dot at the centre.
                Polygon(context, [Local(-SignRadius * 0.6, -SignRadius * 0.6),
                    Local(SignRadius * 0.6, -SignRadius * 0.6),
                    Local(SignRadius * 0.6, SignRadius * 0.6),
                    Local(-SignRadius * 0.6, SignRadius * 0.6)], paint, SKColors.White);
                Circle(context, centre, SignRadius * 0.15, paint);
                break;
            case FixtureSymbol.SignElevator:
                DrawLamp(context, centre, paint);
                break;
            case FixtureSymbol.SignStairs:
                DrawLamp(context, centre, paint);
                // Adds a line tangent to the lamp circle along its −v side.
                Line(context, Local(-SignRadius, -SignRadius), Local(SignRadius, -SignRadius), paint);
                break;
        }

        // Null or empty labels are skipped; signs put theirs 2.2 radii out on the across axis,
        // other fixtures at the centre.
        var label = Fixture.Label;
        if (label is not null && label.Length > 0)
        {
            var at = IsSign ? centre + across * (SignRadius * 2.2) : centre;
            Text(context, label, at);
        }
    }

    /// <summary>
    /// A hit is a point inside the outline, within tolerance of any edge including the closing one,
    /// or for signs within the radius plus tolerance of the centre.
    /// </summary>
    public override bool HitTest(Point world, double tolerance) =>
        Geometry2D.IsInside(world, [corners]) ||
        corners.Select((corner, i) =>
            Geometry2D.DistanceToSegment(world, corner, corners[(i + 1) % corners.Count]))
            .Min() <= tolerance ||
        (IsSign && Geometry2D.Distance(world, Center) <= SignRadius + tolerance);

    public override IEnumerable<Grip> GetGrips() =>
    [
        new(MoveGrip, Center, GripKind.Vertex),
        new(RotateGrip, Point(RotateHandle), GripKind.Midpoint),
    ];

    /// <summary>
    /// The modulo adds the closing edge from the last corner back to the first.
    /// </summary>
    public override void CollectSnapTargets(SnapTargets targets)
    {
        targets.AddPoint(Center, SnapKind.Center);
        for (var index = 0; index < corners.Count; index++)
        {
            targets.AddSegment(corners[index], corners[(index + 1) % corners.Count]);
        }
    }

    /// <summary>
    /// Two pillows when the width is 1200 or more, with 80 margins at both sides and between: width
    /// 1600 gives pillows (1600 − 240) / 2 = 680 wide, each from 60 to 360 off the −v edge.
    /// </summary>
    private void DrawBed(RenderContext context, SKPaint paint)
    {
        var blocks = Fixture.Width.ToDouble() >= 1200 ? 2 : 1;
        const double margin = 80;
        var blockWidth = (Fixture.Width.ToDouble() - margin * (blocks + 1)) / blocks;
        for (var i = 0; i < blocks; i++)
        {
            var left = -HalfWidth + margin + i * (blockWidth + margin);
            RoundRect(context, [Local(left, -HalfDepth + 60), Local(left + blockWidth, -HalfDepth + 60),
                Local(left + blockWidth, -HalfDepth + 360), Local(left, -HalfDepth + 360)], 60, paint);
        }

        Line(context, Local(-HalfWidth, -HalfDepth + 480), Local(HalfWidth, -HalfDepth + 480), paint);
    }

    /// <summary>
    /// neck is 30% of the depth capped at 200: depth 600 gives 180. The oval is centred at v = neck
    /// / 2, the middle of the space beyond the neck line, and its across semi-axis is 90% of half
    /// that space, (600 − 180) / 2 × 0.9 = 189.
    /// </summary>
    private void DrawToilet(RenderContext context, SKPaint paint)
    {
        var neck = Math.Min(200, Fixture.Depth.ToDouble() * 0.3);
        Line(context, Local(-HalfWidth, -HalfDepth + neck), Local(HalfWidth, -HalfDepth + neck), paint);
        Oval(context, Local(0, neck / 2), HalfWidth * 0.85, (Fixture.Depth.ToDouble() - neck) / 2 * 0.9, paint);
    }

    /// <summary>
    /// Places are kept within 1 to 6 and centred on the fixture, 2.1 plate radii apart, so two
    /// places sit at ±1.05 radii. Each plate is a half circle built from 12 steps, swept from
    /// −along through +across to +along and closed across its flat side, with a stem beyond its
    /// top.
    /// </summary>
    private void DrawSocket(RenderContext context, SKPaint paint)
    {
        var plate = SignRadius * 0.8;
        var places = Math.Clamp(Fixture.Places, 1, 6);
        for (var i = 0; i < places; i++)
        {
            var middle = centre + along * ((i - (places - 1) / 2d) * plate * 2.1);
            using var path = new SKPath();
            var start = middle - along * plate;
            path.MoveTo((float)start.X, (float)start.Y);
            for (var step = 1; step <= 12; step++)
            {
                var cap = Math.PI * step / 12;
                var point = middle - along * (plate * Math.Cos(cap)) + across * (plate * Math.Sin(cap));
                path.LineTo((float)point.X, (float)point.Y);
            }

            path.Close();
            context.Canvas.DrawPath(path, paint);
            Line(context, middle + across * plate, middle + across * (plate * 1.8), paint);
        }
    }

    /// <summary>
    /// The cross uses plan axes rather than Turn, so it stays upright; its ends at √0.5 of the
    /// radius on both axes land on the circle.
    /// </summary>
    private void DrawLamp(RenderContext context, Vec2 at, SKPaint paint)
    {
        Circle(context, at, SignRadius, paint);
        var beam = SignRadius * Math.Sqrt(0.5);
        Line(context, at + new Vec2(-beam, -beam), at + new Vec2(beam, beam), paint);
        Line(context, at + new Vec2(beam, -beam), at + new Vec2(-beam, beam), paint);
    }

    /// <summary>
    /// The outline rectangle shrunk by margin on every side: width 1000 with margin 60 spans u from
    /// −440 to 440.
    /// </summary>
    private IReadOnlyList<Vec2> Inset(double margin) =>
    [
        Local(-HalfWidth + margin, -HalfDepth + margin),
        Local(HalfWidth - margin, -HalfDepth + margin),
        Local(HalfWidth - margin, HalfDepth - margin),
        Local(-HalfWidth + margin, HalfDepth - margin),
    ];

    /// <summary>
    /// Strip spans the full width between two v values and Band the full depth between two u
    /// values; both are drawn unfilled.
    /// </summary>
    private void Strip(RenderContext context, double fromV, double toV, SKPaint paint)
    {
        Polygon(context, [Local(-HalfWidth, fromV), Local(HalfWidth, fromV),
            Local(HalfWidth, toV), Local(-HalfWidth, toV)], paint, null);
    }

    private void Band(RenderContext context, double fromU, double toU, SKPaint paint)
    {
        Polygon(context, [Local(fromU, -HalfDepth), Local(toU, -HalfDepth),
            Local(toU, HalfDepth), Local(fromU, HalfDepth)], paint, null);
    }

    // A world position along and across the fixture's own axes.
    private Vec2 Local(double u, double v) => centre + along * u + across * v;

    // A plan-coordinate vector turned as the fixture is turned.
    private Vec2 Turn(Vec2 local) => along * local.X + across * local.Y;

    /// <summary>
    /// Text is 2.2 scale units high; Skia's ascent is negative, so shifting the baseline by half of
    /// ascent plus descent puts the text's vertical middle on at, centred horizontally.
    /// </summary>
    private void Text(RenderContext context, string text, Vec2 at)
    {
        var style = new TextStyle(ink, 2.2 * scale);
        var font = context.Font(style);
        context.Canvas.DrawText(text, (float)at.X,
            (float)(at.Y - (font.Metrics.Ascent + font.Metrics.Descent) / 2),
            SKTextAlign.Center, font, context.TextPaint(style));
    }

    /// <summary>
    /// The fill is drawn first so the outline stays on top of it.
    /// </summary>
    private static void Polygon(RenderContext context, IReadOnlyList<Vec2> points,
        SKPaint paint, SKColor? fill)
    {
        using var path = new SKPath();
        path.AddPoly([.. points.Select(point => new SKPoint((float)point.X, (float)point.Y))]);
        if (fill is { } colour)
        {
            context.Canvas.DrawPath(path, context.Fill(new(colour)));
        }

        context.Canvas.DrawPath(path, paint);
    }

    /// <summary>
    /// The corner effect goes on a cloned paint so the shared paint passed in keeps no effect.
    /// </summary>
    private static void RoundRect(RenderContext context, IReadOnlyList<Vec2> points,
        double radius, SKPaint paint)
    {
        using var path = new SKPath();
        path.AddPoly([.. points.Select(point => new SKPoint((float)point.X, (float)point.Y))]);
        using var effect = SKPathEffect.CreateCorner((float)radius);
        using var rounded = paint.Clone();
        rounded.PathEffect = effect;
        context.Canvas.DrawPath(path, rounded);
    }

    /// <summary>
    /// An ellipse of 36 segments whose axes follow the fixture's own axes, so it turns with the
    /// fixture.
    /// </summary>
    private void Oval(RenderContext context, Vec2 at, double halfAlong, double halfAcross, SKPaint paint)
    {
        using var path = new SKPath();
        for (var step = 0; step < 36; step++)
        {
            var angle = 2 * Math.PI * step / 36;
            var point = at + along * (halfAlong * Math.Cos(angle)) +
                across * (halfAcross * Math.Sin(angle));
            if (step == 0)
            {
                path.MoveTo((float)point.X, (float)point.Y);
            }
            else
            {
                path.LineTo((float)point.X, (float)point.Y);
            }
        }

        path.Close();
        context.Canvas.DrawPath(path, paint);
    }

    private static void Circle(RenderContext context, Vec2 at, double radius, SKPaint paint)
    {
        context.Canvas.DrawCircle((float)at.X, (float)at.Y, (float)radius, paint);
    }

    private static void Line(RenderContext context, Vec2 a, Vec2 b, SKPaint paint)
    {
        context.Canvas.DrawLine((float)a.X, (float)a.Y, (float)b.X, (float)b.Y, paint);
    }

    private static Point Point(Vec2 point) => new(point.X, point.Y);
}
