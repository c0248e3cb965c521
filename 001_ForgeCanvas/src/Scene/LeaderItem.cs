/*
 * Draws an annotation leader: a chain of straight strokes with a filled arrowhead at the first
 * point and a privately held TextItem placed just past the last point. The label never joins a
 * layer. The leader passes rendering, highlighting, hit testing and bounds on to it, so the label
 * is drawn and picked as part of this item. Every edit, whether an undo restore, a drag or a grip
 * move, goes through Set, which repositions the label and then reports the change.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;

namespace ForgeCanvas.Scene;

/// <summary>
/// A leader: a polyline pointing from <see cref="LeaderItem.Points"/>[0] (the
/// point being annotated) out to a text label. The leader knows only where to
/// point; the text shape sits at the far end and carries the words, so every
/// rule that already governs a standalone label still applies.
/// </summary>
public sealed class LeaderItem : CanvasItem, IEditableItem
{
    /// <summary>
    /// Created here and never added to a layer. Its bounds are merged into Bounds so the scene
    /// index also covers the text.
    /// </summary>
    private readonly TextItem label;

    public LeaderItem(
        IReadOnlyList<Point> points,
        string text,
        StrokeStyle line,
        TextStyle textStyle,
        double arrowSize)
    {
        // Two points are the minimum because TextAnchor reads points[^2] and DrawArrow reads
        // Points[1].
        if (points.Count < 2)
        {
            throw new ArgumentException("A leader needs at least two points.", nameof(points));
        }

        Points = points;
        Line = line;
        ArrowSize = arrowSize;
        label = new TextItem(TextAnchor(points), text, textStyle,
            HorizontalSide(points), VerticalAnchor.Middle);
    }

    public IReadOnlyList<Point> Points { get; private set; }

    public string Text => label.Text;

    public StrokeStyle Line { get; }

    public double ArrowSize { get; }

    public override Aabb Bounds
    {
        get
        {
            var box = Aabb.FromPoints(Points);
            box = box.Union(label.Bounds);
            // Growing the box by ArrowSize on each side leaves room for the arrowhead drawn out
            // from the tip.
            return box.Inflate(ArrowSize);
        }
    }

    public void Set(IReadOnlyList<Point> points, string text)
    {
        Points = points;
        // The label's anchor is recomputed from the new points so the text follows the last
        // stroke.
        label.Set(TextAnchor(points), text);
        NotifyChanged();
    }

    public override void Render(RenderContext context)
    {
        DrawPolyline(context, context.Stroke(Line));
        DrawArrow(context);
        label.Render(context);
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        DrawPolyline(context, context.Stroke(highlight));
        label.DrawHighlight(context, highlight);
    }

    public override bool HitTest(Point world, double tolerance)
    {
        for (var index = 1; index < Points.Count; index++)
        {
            // Any stroke within tolerance picks the leader, and the label is tested only when none
            // does.
            if (Geometry.Geometry2D.DistanceToSegment(world, Points[index - 1], Points[index])
                <= tolerance)
            {
                return true;
            }
        }

        return label.HitTest(world, tolerance);
    }

    public override IEnumerable<Grip> GetGrips()
    {
        return Points.Select((point, index) => new Grip(index, point, GripKind.Vertex));
    }

    public override void CollectSnapTargets(SnapTargets targets)
    {
        // Only the annotated point is offered for snapping, not the strokes or the label.
        targets.AddPoint(Points[0], SnapKind.Endpoint);
    }

    public object CaptureState()
    {
        // ToArray copies the points, so later edits do not alter the snapshot.
        return (Points.ToArray(), Text);
    }

    public void RestoreState(object state)
    {
        // The state must be the tuple built by CaptureState; anything else makes the cast throw
        // InvalidCastException.
        var (points, text) = ((Point[] Points, string Text))state;
        Set(points, text);
    }

    public void MoveBy(Vector offset)
    {
        Set(Points.Select(point => point + offset).ToArray(), Text);
    }

    public void MoveGrip(Grip grip, Point position)
    {
        var points = Points.ToArray();
        // Grip ids are the vertex indexes handed out by GetGrips. The array is a copy, so the
        // previously stored Points list is left untouched.
        points[grip.Id] = position;
        Set(points, Text);
    }

    /// <summary>
    /// The text tucks beyond the end of the last stroke, on the side the
    /// leader came from, so the words read away from the landing point.
    /// </summary>
    private static Point TextAnchor(IReadOnlyList<Point> points)
    {
        var landing = points[^1];
        // Example: a last stroke from (40,50) to (100,50) counts as rightward, so the anchor is
        // (160,50) and HorizontalSide returns Left. Equal X values also count as rightward.
        var side = points[^1].X >= points[^2].X ? 60 : -60;
        return new Point(landing.X + side, landing.Y);
    }

    private static HorizontalAnchor HorizontalSide(IReadOnlyList<Point> points)
    {
        return points[^1].X >= points[^2].X
            ? HorizontalAnchor.Left
            : HorizontalAnchor.Right;
    }

    private void DrawPolyline(RenderContext context, SkiaSharp.SKPaint paint)
    {
        for (var index = 1; index < Points.Count; index++)
        {
            context.Canvas.DrawLine(
                (float)Points[index - 1].X, (float)Points[index - 1].Y,
                (float)Points[index].X, (float)Points[index].Y,
                paint);
        }
    }

    /// <summary>Filled triangle pointing at the annotated point.</summary>
    private void DrawArrow(RenderContext context)
    {
        var tip = Points[0];
        var delta = Geometry.Geometry2D.Delta(tip, Points[1]);
        // When the first two points coincide there is no direction to point along, so no arrowhead
        // is drawn.
        if (delta.Length < 1e-9)
        {
            return;
        }

        var direction = delta / delta.Length * ArrowSize;
        // Example: a tip at (0,0), Points[1] at (10,0) and ArrowSize 4 give direction (4,0) and
        // perpendicular (0,1.2), so the triangle's corners are (0,0), (4,1.2) and (4,-1.2).
        var perpendicular = new Vector(-direction.Y, direction.X) * 0.3;
        using var path = new SkiaSharp.SKPath();
        path.MoveTo((float)tip.X, (float)tip.Y);
        path.LineTo(
            (float)(tip.X + direction.X + perpendicular.X),
            (float)(tip.Y + direction.Y + perpendicular.Y));
        path.LineTo(
            (float)(tip.X + direction.X - perpendicular.X),
            (float)(tip.Y + direction.Y - perpendicular.Y));
        path.Close();
        context.Canvas.DrawPath(path, context.Fill(new FillStyle(Line.Color)));
    }
}
