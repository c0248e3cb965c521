/*
 * Holds a chain of vertices, optionally closed into a ring, and keeps a cached SKPath of it for
 * drawing. Segments lists the strokes, including the closing one, and is shared by hit testing,
 * crossing selection and snapping. Grips map one to one to vertex indexes. Every edit replaces the
 * point list through SetPoints, which rebuilds the cached path before announcing the change.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Scene;

/// <summary>
/// An open or closed chain of segments with arbitrarily many vertices.
/// The curve is built once and reused for drawing; edits rebuild it.
/// </summary>
public sealed class PolylineItem : CanvasItem, IEditableItem
{
    /// <summary>
    /// Replaced on every Rebuild, which disposes the old path first.
    /// </summary>
    private SKPath path = new();

    public PolylineItem(IReadOnlyList<Point> points, bool isClosed, StrokeStyle stroke)
    {
        Stroke = stroke;
        IsClosed = isClosed;
        Points = points;
        // Rebuild reads Points and IsClosed, so both are assigned before it runs.
        Rebuild();
    }

    public IReadOnlyList<Point> Points { get; private set; }

    public bool IsClosed { get; private set; }

    public StrokeStyle Stroke { get; private set; }

    public override Aabb Bounds => Aabb.FromPoints(Points);

    public void SetPoints(IReadOnlyList<Point> points, bool isClosed)
    {
        Points = points;
        IsClosed = isClosed;
        // Rebuilding before NotifyChanged means a redraw prompted by the change already sees the
        // new path.
        Rebuild();
        NotifyChanged();
    }

    public override void Render(RenderContext context) => context.Canvas.DrawPath(path, context.Stroke(Stroke));

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight) =>
        context.Canvas.DrawPath(path, context.Stroke(highlight));

    public override bool HitTest(Point world, double tolerance)
    {
        return Segments().Any(segment =>
            Geometry.Geometry2D.DistanceToSegment(world, segment.A, segment.B) <= tolerance);
    }

    public override bool Crosses(Aabb area)
    {
        return Segments().Any(segment => Geometry.Geometry2D.SegmentTouchesBox(segment.A, segment.B, area));
    }

    public override IEnumerable<Grip> GetGrips() =>
        Points.Select((point, index) => new Grip(index, point, GripKind.Vertex));

    public override void CollectSnapTargets(SnapTargets targets)
    {
        foreach (var (a, b) in Segments())
        {
            targets.AddSegment(a, b);
        }
    }

    public object CaptureState() => (Points.ToArray(), IsClosed);

    public void RestoreState(object state)
    {
        var (points, closed) = ((Point[] Points, bool IsClosed))state;
        SetPoints(points, closed);
    }

    public void MoveBy(Vector offset) => SetPoints(Points.Select(point => point + offset).ToArray(), IsClosed);

    public void MoveGrip(Grip grip, Point position)
    {
        var points = Points.ToArray();
        // The copy leaves the previously stored list untouched. Grip ids come from GetGrips and
        // are vertex indexes.
        points[grip.Id] = position;
        SetPoints(points, IsClosed);
    }

    /// <summary>
    /// Removes the vertex at <paramref name="index"/> unless that would leave an open chain under two
    /// points or a closed ring under three; returns whether it was removed.
    /// </summary>
    public bool RemoveVertex(int index)
    {
        // Example: a closed ring of three points refuses any removal, while an open chain of three
        // can drop to two.
        if (index < 0 || index >= Points.Count || Points.Count <= (IsClosed ? 3 : 2))
        {
            return false;
        }

        SetPoints(Points.Where((_, i) => i != index).ToArray(), IsClosed);
        return true;
    }

    private IEnumerable<(Point A, Point B)> Segments()
    {
        for (var index = 1; index < Points.Count; index++)
        {
            yield return (Points[index - 1], Points[index]);
        }

        // Example: a closed triangle yields (p0,p1), (p1,p2) and (p2,p0). A closed chain of two
        // points gets no closing segment, so its single stroke is not doubled.
        if (IsClosed && Points.Count > 2)
        {
            yield return (Points[^1], Points[0]);
        }
    }

    private void Rebuild()
    {
        path.Dispose();
        path = PathBuilder.FromRings([Points], IsClosed);
    }
}
