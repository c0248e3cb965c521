/*
 * Draws one placed fixture as a plan symbol and lets the editor select it, grip it and snap to it.
 * The constructor turns the fixture's rotation into two unit axes, along and across. It also
 * caches the outline, its corner points and the padded bounds. Each drawing helper then places
 * points with Local(u, v), so every recipe turns with the fixture. Render paints the footprint for
 * symbols that are not signs, then runs the recipe for the symbol, then adds the label. HitTest,
 * GetGrips and CollectSnapTargets reuse the same cached corners and centre.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// A symbol placed on the plan. Each recipe below rebuilds from the <see cref="Fixture"/>'s position,
/// size and turn alone.
/// </summary>
public sealed class FixtureItem : CanvasItem
{
    /// <summary>
    /// Grip ids handed out by GetGrips: 0 for the centre move grip, 1 for the rotate handle.
    /// </summary>
    public const int MoveGrip = 0;
    public const int RotateGrip = 1;

    /// <summary>
    /// Normal ink; faded items use the light grey below and cannot be selected.
    /// </summary>
    private static readonly SKColor Ink = new(0x20, 0x20, 0x20);
    private static readonly SKColor Faded = new(0xB4, 0xB4, 0xB4);

    private readonly Vec2 centre;
    /// <summary>
    /// Unit vector (cos a, sin a) for the rotation a; u coordinates in Local run along it.
    /// </summary>
    private readonly Vec2 along; // Length axis ("u")
    /// <summary>
    /// Along turned a quarter turn, (-along.Y, along.X); v coordinates in Local run along it.
    /// </summary>
    private readonly Vec2 across; // The width/spread axis ("v")
    /// <summary>
    /// The outline's points as Point values, used for hit testing, bounds and snap segments.
    /// </summary>
    private readonly IReadOnlyList<Point> corners;
    private readonly IReadOnlyList<Vec2> outline;
    private readonly Aabb bounds;
    /// <summary>
    /// The drawing scale; sign sizes, the rotate-handle offset and the text height all grow with
    /// it.
    /// </summary>
    private readonly double scale;
    private readonly SKColor ink;

    public FixtureItem(Fixture fixture, FixtureType? type, int drawingScale, bool faded)
    {
        Fixture = fixture;
        // With no fixture type the symbol falls back to a plain box.
        Symbol = type?.Symbol ?? FixtureSymbol.Box;
        Tag = fixture.Id;
        // Faded items stay visible but cannot be picked.
        IsSelectable = !faded;
        scale = drawingScale;
        ink = faded ? Faded : Ink;

        centre = fixture.Position.ToVec2();
        // Degrees to radians, so 90° gives along = (0, 1) and across = (-1, 0).
        double a = fixture.Rotation * Math.PI / 180.0;
        along = new Vec2(Math.Cos(a), Math.Sin(a));
        across = new Vec2(-along.Y, along.X);

        // Footprint corners come from the fixture itself; the Polygon call and the corner list
        // both use this outline.
        outline = fixture.Corners(type);
        var points = new List<Point>();
        points.AddRange(outline.Select(P));
        corners = points;
        // The bounds take in the rotate handle as well as the outline, then pad by 1.5 ×
        // SignRadius, which is 120 at scale 50.
        bounds = Aabb.FromPoints([.. corners, P(RotateHandle)]).Inflate(SignRadius * 1.5);
    }

    public Fixture Fixture { get; }
    public FixtureSymbol Symbol { get; }
    public Point Center => P(centre);

    /// <summary>The symbols drawn at a point rather than as a footprint outline.</summary>
    public static bool DrawsAsSign(FixtureSymbol symbol) => symbol
        is FixtureSymbol.Socket or FixtureSymbol.HousePoint or FixtureSymbol.CableOutlet
        or FixtureSymbol.CeilingLight or FixtureSymbol.WallLight or FixtureSymbol.SpotPlacement;

    private bool IsSign => DrawsAsSign(Symbol);
    /// <summary>
    /// At scale 50 this gives a sign radius of 80 world units.
    /// </summary>
    private double SignRadius => 1.6 * scale;
    private double HalfWidth => Fixture.Width.ToDouble() / 2.0;
    private double HalfDepth => Fixture.Depth.ToDouble() / 2.0;
    /// <summary>
    /// Sits 3 × scale beyond the +across edge on the centre line, so at scale 50 it is 150 past
    /// that edge.
    /// </summary>
    private Vec2 RotateHandle => Local(0, HalfDepth + 3.0 * scale);

    public override Aabb Bounds => bounds;

    public override void Render(RenderContext context)
    {
        // Two stroke weights given in paper millimetres: heavy for outlines and signs, light for
        // inner detail.
        SKPaint heavy = context.Stroke(new StrokeStyle(ink, LineWeight.PaperMillimetres(0.25)));
        SKPaint light = context.Stroke(new StrokeStyle(ink, LineWeight.PaperMillimetres(0.13)));

        // Every symbol but a sign is drawn over its own white-filled footprint. A sign has no
        // footprint — it is drawn at a spot.
        if (!IsSign)
        {
            // The fill is drawn before the stroke, so lines drawn beneath the item are hidden
            // inside its footprint.
            Polygon(context, outline, heavy, fill: SKColors.White);
        }

        switch (Symbol)
        {
            case FixtureSymbol.Bed:
                DrawBed(context, light);
                break;
            case FixtureSymbol.Bath:
                Line(context, Local(-HalfWidth, -HalfDepth), Local(HalfWidth, HalfDepth), light);
                Line(context, Local(HalfWidth, -HalfDepth), Local(-HalfWidth, HalfDepth), light);
                break;
            case FixtureSymbol.Shower:
                // A band on the −across edge, one fifth of the depth deep.
                Strip(context, -HalfDepth, -HalfDepth + (Fixture.Depth.ToDouble() * 0.2), light);
                break;
            case FixtureSymbol.ShowerTub:
                Strip(context, -HalfDepth, -HalfDepth + (Fixture.Depth.ToDouble() * 0.25), light);
                // End bands are at most 200 wide; for a width of 1600, HalfWidth / 3 is 266.7, so
                // 200 is used.
                Band(context, -HalfWidth, -HalfWidth + Math.Min(200.0, HalfWidth / 3.0), light);
                Band(context, HalfWidth - Math.Min(200.0, HalfWidth / 3.0), HalfWidth, light);
                break;
            case FixtureSymbol.Toilet:
                DrawToilet(context, light);
                break;
            case FixtureSymbol.Sink:
                // A rounded rectangle 60 in from every edge, plus a small circle 180 in from the
                // −along end.
                RoundRect(context, Inset(60), radius: 120, light);
                Circle(context, Local(-HalfWidth + 180, 0), radius: 25, light);
                break;
            case FixtureSymbol.Tub:
                Oval(
                    context,
                    Local(0, Fixture.Depth.ToDouble() * 0.05),
                    halfAlong: HalfWidth * 0.75,
                    halfAcross: HalfDepth * 0.7,
                    light);
                // A small circle 12% of the depth in from the −across edge.
                Circle(context, Local(0, -HalfDepth + (Fixture.Depth.ToDouble() * 0.12)), radius: 20, light);
                break;
            case FixtureSymbol.Cooktop:
                Line(context, Local(-HalfWidth, -HalfDepth), Local(HalfWidth, HalfDepth), light);
                Line(context, Local(HalfWidth, -HalfDepth), Local(-HalfWidth, HalfDepth), light);
                Circle(context, centre, radius: 30, light);
                break;
            case FixtureSymbol.Hood:
                Circle(context, centre, Math.Min(HalfWidth, HalfDepth) * 0.7, light);
                break;
            case FixtureSymbol.Fridge:
                Line(
                    context,
                    Local(-HalfWidth, HalfDepth - 40.0),
                    Local(HalfWidth, HalfDepth - 40.0),
                    light);
                Text(context, Strings.FridgeLetter, centre);
                break;
            case FixtureSymbol.WashingMachine:
                // These tuple names hide the along and across fields inside the loop; here they
                // are only ±0.5 factors. The Local method still uses the axis fields.
                foreach ((double along, double across) in new[]
                {
                    (-0.5, -0.5), (0.5, -0.5), (-0.5, 0.5), (0.5, 0.5),
                })
                {
                    Circle(
                        context,
                        Local(along * HalfWidth, across * HalfDepth),
                        radius: Math.Min(HalfWidth, HalfDepth) * 0.32,
                        light);
                }

                break;
            case FixtureSymbol.Door:
                double radius = Math.Min(HalfWidth, HalfDepth) * 0.6;
                Circle(context, centre, radius, light);
                break;
            case FixtureSymbol.Radiator:
                // The double is clamped before the int cast, which truncates: a width of 600 gives
                // 7.5, then 7 bays, then six dividers 85.7 apart.
                int bays = (int)Math.Clamp(Fixture.Width.ToDouble() / 80.0, 1, 256);
                for (int k = 1; k < bays; k++)
                {
                    double u = (-HalfWidth) + (Fixture.Width.ToDouble() * k / bays);
                    Line(context, Local(u, -HalfDepth), Local(u, HalfDepth), light);
                }

                break;
            case FixtureSymbol.Convector:
                // Same scheme across the depth, one band per 50: a depth of 300 gives 6 bands and
                // five lines.
                int gridBands = (int)Math.Clamp(Fixture.Depth.ToDouble() / 50.0, 1, 256);
                for (int k = 1; k < gridBands; k++)
                {
                    double v = (-HalfDepth) + (Fixture.Depth.ToDouble() * k / gridBands);
                    Line(context, Local(-HalfWidth, v), Local(HalfWidth, v), light);
                }

                break;
            case FixtureSymbol.Socket:
                DrawSocket(context, heavy);
                break;
            case FixtureSymbol.HousePoint:
                Circle(context, centre, SignRadius * 0.6, heavy);
                Line(
                    context,
                    centre + (Turn(new Vec2(0.4, 0.9)) * (SignRadius * 0.6)),
                    centre + (Turn(new Vec2(0.9, 2.2)) * SignRadius),
                    heavy);
                break;
            case FixtureSymbol.CableOutlet:
                // A white-filled square 1.2 × SignRadius across, with a dot at the centre.
                Polygon(
                    context,
                    new[]
                    {
                        Local(-SignRadius * 0.6, -SignRadius * 0.6),
                        Local(SignRadius * 0.6, -SignRadius * 0.6),
                        Local(SignRadius * 0.6, SignRadius * 0.6),
                        Local(-SignRadius * 0.6, SignRadius * 0.6),
                    },
                    heavy,
                    fill: SKColors.White);
                Circle(context, centre, SignRadius * 0.15, heavy);
                break;
            case FixtureSymbol.CeilingLight:
                DrawLamp(context, centre, heavy);
                break;
            case FixtureSymbol.WallLight:
                DrawLamp(context, centre, heavy);
                // A bar tangent to the lamp circle on its −across side.
                Line(context, Local(-SignRadius, -SignRadius), Local(SignRadius, -SignRadius), heavy);
                break;
            case FixtureSymbol.SpotPlacement:
                DrawSpots(context, heavy);
                break;
            case FixtureSymbol.TrackSegment:
                DrawTrack(context, heavy);
                break;
            case FixtureSymbol.WaterPlumbing:
                Line(context, Local(-HalfWidth, -HalfDepth * 0.4), Local(HalfWidth, -HalfDepth * 0.4), heavy);
                Line(
                    context,
                    Local(-HalfWidth, HalfDepth * 0.4),
                    Local(HalfWidth, HalfDepth * 0.4),
                    heavy);
                break;
            case FixtureSymbol.WaterLine:
                Line(context, Local(-HalfWidth, 0), Local(HalfWidth, 0), light);
                break;
            case FixtureSymbol.CabletrayLadder:
                DrawStrip(context, heavy);
                break;
        }

        var label = Fixture.Label;
        if (!string.IsNullOrEmpty(label))
        {
            // A sign's label is moved 2.2 sign radii along across, so it clears the drawn sign.
            Vec2 anchor = IsSign ? centre + (across * (SignRadius * 2.2)) : centre;
            Text(context, label!, anchor);
        }
    }

    public override bool HitTest(Point world, double tolerance)
    {
        // A point inside the outline always hits, whatever the tolerance.
        if (Geometry2D.IsInside(world, new[] { corners }))
        {
            return true;
        }

        // Needs at least one corner, since Min throws on an empty sequence. The modulo pairs the
        // last corner with the first, so the closing edge is tested too.
        double edge = corners.Select(
            (corner, i) => Geometry2D.DistanceToSegment(world, corner, corners[(i + 1) % corners.Count])).Min();
        // Signs also hit within a circle of SignRadius plus the tolerance around the centre,
        // because their drawing is not bounded by the outline.
        return edge <= tolerance || (IsSign && Geometry2D.Distance(world, Center) <= SignRadius + tolerance);
    }

    /// <summary>
    /// The turn, in degrees, that puts the rotate handle on the line from the centre towards
    /// <paramref name="target"/>.
    /// </summary>
    public double RotationTowards(Point target) =>
        Math.Atan2(-(target.X - centre.X), target.Y - centre.Y) * 180.0 / Math.PI;

    public override IEnumerable<Grip> GetGrips()
    {
        return new[]
        {
            new Grip(MoveGrip, Center, GripKind.Move),
            new Grip(RotateGrip, P(RotateHandle), GripKind.Rotation),
        };
    }

    public override void CollectSnapTargets(SnapTargets targets)
    {
        // The centre snaps as a point; each outline edge, including the closing edge, snaps as a
        // segment.
        targets.AddPoint(Center, SnapKind.Center);
        for (int i = 0; i < corners.Count; i++)
        {
            targets.AddSegment(corners[i], corners[(i + 1) % corners.Count]);
        }
    }

    private void DrawBed(RenderContext context, SKPaint paint)
    {
        // Two columns from a width of 1200. For 1600 the bay is (1600 - 240) / 2 = 680, with
        // rectangles from -720 to -40 and from 40 to 720: 80 margins and an 80 gap.
        int columns = Fixture.Width.ToDouble() >= 1200 ? 2 : 1;
        double margin = 80, gap = 80;
        double bay = (Fixture.Width.ToDouble() - (margin * (columns + 1))) / columns;
        for (int i = 0; i < columns; i++)
        {
            double u = (-HalfWidth) + margin + (i * (bay + gap));
            RoundRect(
                context,
                new[] { Local(u, -HalfDepth + 60), Local(u + bay, -HalfDepth + 60),
                        Local(u + bay, -HalfDepth + 360), Local(u, -HalfDepth + 360) },
                radius: 60,
                paint);
        }

        Line(context, Local(-HalfWidth, -HalfDepth + 480), Local(HalfWidth, -HalfDepth + 480), paint);
    }

    private void DrawToilet(RenderContext context, SKPaint paint)
    {
        // The top band is at most 200 deep. For a depth of 700 it is 200, so the oval is centred
        // at v = 100 with a half-across of 250 × 0.9 = 225.
        double tank = Math.Min(200.0, Fixture.Depth.ToDouble() * 0.3);
        Line(context, Local(-HalfWidth, -HalfDepth + tank), Local(HalfWidth, -HalfDepth + tank), paint);
        // tank / 2 is halfway between the tank line and the +across edge.
        Oval(context, Local(0, tank / 2), halfAlong: HalfWidth * 0.85, halfAcross: (Fixture.Depth.ToDouble() - tank) / 2 * 0.9, paint);
    }

    private void DrawSocket(RenderContext context, SKPaint paint)
    {
        double r = SignRadius * 0.8;
        // One to six plates, whatever Places holds.
        int plates = Math.Clamp(Fixture.Places, 1, 6);
        Vec2 wall = Local(0, -HalfDepth);
        for (int k = 0; k < plates; k++)
        {
            // Plates are spread evenly about the −across edge midpoint, 2.1 r apart: three plates
            // sit at -2.1r, 0 and 2.1r.
            Vec2 at = wall + (along * ((k - ((plates - 1) / 2.0)) * r * 2.1));
            using var plate = new SKPath();
            Vec2 start = at - (along * r);
            plate.MoveTo((float)start.X, (float)start.Y);
            for (int step = 1; step <= 12; step++)
            {
                double angle = Math.PI * step / 12.0;
                // Angles 0 to π trace a half circle from -along to +along, bulging towards
                // +across; Close adds the flat side.
                Vec2 arc = at - (along * (r * Math.Cos(angle))) + (across * (r * Math.Sin(angle)));
                plate.LineTo((float)arc.X, (float)arc.Y);
            }

            plate.Close();
            context.Canvas.DrawPath(plate, paint);
            // A stem from the top of the arc out to 1.8 r.
            Line(context, at + (across * r), at + (across * (r * 1.8)), paint);
        }
    }

    private void DrawLamp(RenderContext context, Vec2 at, SKPaint paint) => DrawLampAt(context, at, SignRadius, paint);

    private void DrawLampAt(RenderContext context, Vec2 at, double radius, SKPaint paint)
    {
        Circle(context, at, radius, paint);
        // r × √0.5 puts each diagonal's ends on the circle. The cross uses world axes, not along
        // and across.
        double d = radius * Math.Sqrt(0.5);
        Line(
            context,
            at + new Vec2(-d, -d),
            at + new Vec2(d, d),
            paint);
        Line(
            context,
            at + new Vec2(d, -d),
            at + new Vec2(-d, d),
            paint);
    }

    private void DrawSpots(RenderContext context, SKPaint paint)
    {
        // The placement's own length decides how many heads sit along it.
        double width = Fixture.Width.ToDouble();
        // 1 head up to 130 wide, 2 up to 220, otherwise 3. At scale 50 the heads have radius 60
        // and sit 156 apart about the centre.
        int heads = width <= 130 ? 1 : width <= 220 ? 2 : 3;
        double radius = SignRadius * 0.75;
        for (int k = 0; k < heads; k++)
        {
            DrawLampAt(
                context,
                centre + (along * ((k - ((heads - 1) / 2.0)) * radius * 2.6)),
                radius,
                paint);
        }
    }

    private void DrawTrack(RenderContext context, SKPaint paint)
    {
        // The rail stops HalfDepth short of each end and never has negative length.
        double length = Math.Max(HalfWidth - HalfDepth, 0);
        Line(context, Local(-length, 0), Local(length, 0), paint);
        // Math.Round rounds halves to even, so a width of 625 gives 2 heads; 1000 gives 4, clamped
        // to 3, at u = -333, 0 and 333.
        int heads = Math.Clamp((int)Math.Round(Fixture.Width.ToDouble() / 250.0), 1, 3);
        for (int k = 0; k < heads; k++)
        {
            double u = ((Fixture.Width.ToDouble() * (k + 0.5)) / heads) - HalfWidth;
            DrawLampAt(context, Local(u, 0), SignRadius * 0.75, paint);
        }
    }

    private void DrawStrip(RenderContext context, SKPaint paint)
    {
        // Dashes 250 long every 400, with the last one clipped. A width of 1000 gives -500 to
        // -250, -100 to 150 and 300 to 500.
        for (double u = -HalfWidth; u < HalfWidth; u += 400)
        {
            Line(context, Local(u, 0), Local(Math.Min(u + 250, HalfWidth), 0), paint);
        }
    }

    /// <summary>
    /// A rectangle shrunk by margin on every side, in the fixture's turned frame.
    /// </summary>
    private IReadOnlyList<Vec2> Inset(double margin) => new[]
    {
        Local(-HalfWidth + margin, -HalfDepth + margin), Local(HalfWidth - margin, -HalfDepth + margin),
        Local(HalfWidth - margin, HalfDepth - margin), Local(-HalfWidth + margin, HalfDepth - margin),
    };

    /// <summary>
    /// A full-width band between two across offsets.
    /// </summary>
    private void Strip(RenderContext context, double fromV, double toV, SKPaint paint)
    {
        Polygon(
            context,
            new[] { Local(-HalfWidth, fromV), Local(HalfWidth, fromV), Local(HalfWidth, toV), Local(-HalfWidth, toV) },
            paint);
    }

    /// <summary>
    /// A full-depth band between two along offsets.
    /// </summary>
    private void Band(RenderContext context, double fromU, double toU, SKPaint paint)
    {
        Polygon(
            context,
            new[] { Local(fromU, -HalfDepth), Local(toU, -HalfDepth), Local(toU, HalfDepth), Local(fromU, HalfDepth) },
            paint);
    }

    /// <summary>Turns a point given along/across the symbol into real coordinates.</summary>
    private Vec2 Local(double u, double v) => centre + (along * u) + (across * v);

    private Vec2 Turn(Vec2 local) => along * local.X + (across * local.Y);

    private void Text(RenderContext context, string text, Vec2 at)
    {
        // Text height is 2.2 × scale, the same scale the signs use.
        var style = new TextStyle(ink, Height: 2.2 * scale);
        SKFont font = context.Font(style);
        context.Canvas.DrawText(
            text,
            (float)at.X,
            (float)(at.Y - ((font.Metrics.Ascent + font.Metrics.Descent) / 2.0f)),
            SKTextAlign.Center,
            font,
            context.TextPaint(style));
    }

    private static void Polygon(
        RenderContext context,
        IReadOnlyList<Vec2> points,
        SKPaint paint,
        SKColor? fill = null)
    {
        using var path = new SKPath();
        // AddPoly closes the figure by default, so the last point joins back to the first.
        path.AddPoly(points.Select(point => new SKPoint((float)point.X, (float)point.Y)).ToArray());
        if (fill is { } colour)
        {
            // Filled first, so the stroke that follows stays on top.
            context.Canvas.DrawPath(path, context.Fill(new FillStyle(colour)));
        }

        context.Canvas.DrawPath(path, paint);
    }

    /// <summary>A closed shape with its corners rounded by radius.</summary>
    private static void RoundRect(
        RenderContext context,
        IReadOnlyList<Vec2> points,
        double radius,
        SKPaint paint)
    {
        using var path = new SKPath();
        path.AddPoly(points.Select(point => new SKPoint((float)point.X, (float)point.Y)).ToArray());
        using SKPathEffect effect = SKPathEffect.CreateCorner((float)radius);
        using SKPaint rounded = paint.Clone();
        // The effect goes on a clone, so the stroke paint shared with other calls keeps square
        // corners.
        rounded.PathEffect = effect;
        context.Canvas.DrawPath(path, rounded);
    }

    private void Oval(RenderContext context, Vec2 at, double halfAlong, double halfAcross, SKPaint paint)
    {
        using var path = new SKPath();
        // 36 straight segments, one every 10°, trace an ellipse in the along/across frame, so it
        // turns with the fixture.
        for (int k = 0; k < 36; k++)
        {
            double angle = 2.0 * Math.PI * k / 36.0;
            Vec2 point = at + (along * (halfAlong * Math.Cos(angle))) + (across * (halfAcross * Math.Sin(angle)));
            if (k == 0)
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

    private static Point P(Vec2 point) => new(point.X, point.Y);
}
