/*
 * Draws and edits one wall on a plan canvas. The constructor turns the wall shape's outline into
 * points once and caches its bounds and a closed Skia path; hit testing, box selection and
 * highlighting all use that same outline. Rendering strokes the face lines and jambs, and closes
 * either end only when its cap flag is set. Grips and snap targets come from the centreline path,
 * with an extra bulge grip and polyline snapping for arcs.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.App.Resources;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>An editable wall that also renders its own core, finishes, and openings.</summary>
public sealed class WallItem : CanvasItem
{
    /// <summary>
    /// These are the grip ids returned by GetGrips; BulgeGrip appears only for arc walls.
    /// </summary>
    public const int StartGrip = 0;
    public const int EndGrip = 1;
    public const int MoveGrip = 2;
    public const int BulgeGrip = 3;

    private readonly SKPath body;
    private readonly IReadOnlyList<Point> outline;
    private readonly Aabb bounds;

    public WallItem(Wall wall, WallShape shape, WallPath path, bool capStart, bool capEnd, StrokeStyle? face = null)
    {
        Face = face ?? PlanStyles.FaceFor(wall);
        Wall = wall;
        Shape = shape;
        Path = path;
        var start = ToPoint(path.Start);
        var end = ToPoint(path.End);
        Start = start;
        End = end;
        CapStart = capStart;
        CapEnd = capEnd;
        Tag = wall.Id;

        var outer = new List<Point>();
        outer.AddRange(shape.Outline.Select(ToPoint));
        outline = outer;
        bounds = Aabb.FromPoints(outline);
        body = new SKPath { FillType = SKPathFillType.Winding };
        body.AddPoly([.. outline.Select(point => new SKPoint((float)point.X, (float)point.Y))], close: true);
    }

    public Wall Wall { get; }
    public WallShape Shape { get; }
    public WallPath Path { get; }
    public StrokeStyle Face { get; }
    public Point Start { get; }
    public Point End { get; }
    public bool CapStart { get; }
    public bool CapEnd { get; }

    public override Aabb Bounds => bounds;

    public override void Render(RenderContext context)
    {
        var stroke = context.Stroke(Face);
        foreach (var (a, b) in Shape.FaceLines.Concat(Shape.Jambs)) DrawSegment(context, a, b, stroke);
        if (CapStart) DrawSegment(context, Shape.Left.Start, Shape.Right.Start, stroke);
        if (CapEnd) DrawSegment(context, Shape.Left.End, Shape.Right.End, stroke);
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        context.Canvas.DrawPath(body, context.Stroke(highlight));
    }

    public override bool HitTest(Point world, double tolerance)
    {
        // The centreline distance keeps the wall pickable near its path even outside the outline,
        // for example on a very thin wall.
        return Geometry2D.IsInside(world, [outline]) || Path.DistanceTo(new Vec2(world.X, world.Y)) <= tolerance;
    }

    public override bool Crosses(Aabb area)
    {
        // The centre test catches a box lying wholly inside a thick wall, where no outline edge
        // touches it.
        return Edges().Any(edge => Geometry2D.SegmentTouchesBox(edge.A, edge.B, area))
            || Geometry2D.IsInside(area.Center, [outline]);
    }

    public override IEnumerable<Grip> GetGrips()
    {
        yield return new Grip(StartGrip, Start, GripKind.Vertex);
        yield return new Grip(EndGrip, End, GripKind.Vertex);
        yield return new Grip(MoveGrip, Geometry2D.Midpoint(Start, End), GripKind.Move);
        // Half the path length at lateral offset 0 puts the bulge grip at the midpoint of the
        // centreline.
        if (Path.IsArc) yield return new Grip(BulgeGrip, ToPoint(Path.PointAt(Path.Length / 2, 0)), GripKind.Edge);
    }

    public override void CollectSnapTargets(SnapTargets targets)
    {
        // A straight wall snaps to its centreline and to both faces.
        if (!Path.IsArc) { targets.AddSegment(Start, End); targets.AddSegment(ToPoint(Shape.Left.Start), ToPoint(Shape.Left.End)); targets.AddSegment(ToPoint(Shape.Right.Start), ToPoint(Shape.Right.End)); return; }

        // An arc snaps to the polyline itself rather than its chord.
        var stations = Path.Stations(0, Path.Length).Select(at => ToPoint(Path.PointAt(at, 0))).ToArray();
        // Consecutive stations are paired, so n stations give n - 1 segments.
        foreach (var (a, b) in stations.Zip(stations.Skip(1))) targets.AddSegment(a, b);
        foreach (var (a, b) in Shape.FaceLines) targets.AddSegment(ToPoint(a), ToPoint(b));
    }

    public static Point ToPoint(Vec2 point) => new(point.X, point.Y);

    /// <summary>
    /// The face's lateral offset is measured once at the path start and applied along the whole
    /// path. If the left normal there is (0, 1) and the face start lies 100 units along it, the
    /// point is taken at the given distance with lateral offset 100.
    /// </summary>
    public Point OnFace(bool isLeft, double distance)
    {
        var normal = (isLeft ? Shape.Left.Start : Shape.Right.Start) - Path.Start;
        var lateral = Vec2.Dot(normal, Path.TangentAt(0).LeftNormal());
        return ToPoint(Path.PointAt(distance, lateral));
    }

    private IEnumerable<(Point A, Point B)> Edges()
    {
        // The modulo pairs the last point with the first, closing the outline.
        for (var index = 0; index < outline.Count; index++) yield return (outline[index], outline[(index + 1) % outline.Count]);
    }

    private static void DrawSegment(RenderContext context, Vec2 a, Vec2 b, SKPaint paint)
        => context.Canvas.DrawLine((float)a.X, (float)a.Y, (float)b.X, (float)b.Y, paint);
}
