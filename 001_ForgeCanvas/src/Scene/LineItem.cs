/*
 * Represents one straight segment between two world points with three grips: the two ends reshape
 * it and the middle one translates it whole. Drawing and highlighting share one DrawLine call,
 * picking measures the distance to the segment, and every geometric edit goes through SetPoints so
 * the scene is notified.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;

namespace ForgeCanvas.Scene;

/// <summary>A straight segment grippable at both ends and in the middle.</summary>
public sealed class LineItem : CanvasItem, IEditableItem
{
    /// <summary>
    /// Grip ids handed out by GetGrips and decoded by MoveGrip; the two must stay in step.
    /// </summary>
    private const int StartGrip = 0;
    private const int EndGrip = 1;
    private const int MiddleGrip = 2;

    public LineItem(Point start, Point end, StrokeStyle stroke)
    {
        Start = start;
        End = end;
        Stroke = stroke;
    }

    public Point Start { get; private set; }

    public Point End { get; private set; }

    public StrokeStyle Stroke { get; private set; }

    public override Aabb Bounds => Aabb.FromPoints(Start, End);

    public void SetPoints(Point start, Point end)
    {
        Start = start;
        End = end;
        NotifyChanged();
    }

    public void SetStroke(StrokeStyle stroke)
    {
        Stroke = stroke;
        NotifyChanged();
    }

    public override void Render(RenderContext context) => Draw(context, Stroke);

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
        => Draw(context, highlight);

    public override bool HitTest(Point world, double tolerance)
    {
        return Geometry.Geometry2D.DistanceToSegment(world, Start, End) <= tolerance;
    }

    /// <summary>
    /// Tests the segment itself rather than its box, so a diagonal line whose box merely overlaps
    /// the rectangle is not crossing-selected.
    /// </summary>
    public override bool Crosses(Aabb area) => Geometry.Geometry2D.SegmentTouchesBox(Start, End, area);

    public override IEnumerable<Grip> GetGrips() =>
    [
        new Grip(StartGrip, Start, GripKind.Vertex),
        new Grip(EndGrip, End, GripKind.Vertex),
        new Grip(MiddleGrip, Geometry.Geometry2D.Midpoint(Start, End), GripKind.Center),
    ];

    public override void CollectSnapTargets(SnapTargets targets)
        => targets.AddSegment(Start, End);

    /// <summary>
    /// Point is a value type, so the tuple holds copies of both ends.
    /// </summary>
    public object CaptureState() => (Start, End);

    public void RestoreState(object state)
    {
        var (start, end) = ((Point Start, Point End))state;
        SetPoints(start, end);
    }

    public void MoveBy(Vector offset) => SetPoints(Start + offset, End + offset);

    public void MoveGrip(Grip grip, Point position)
    {
        switch (grip.Id)
        {
            case StartGrip:
                SetPoints(position, End);
                break;
            case EndGrip:
                SetPoints(Start, position);
                break;
            default:
                // The middle grip, and any unknown id, shifts both ends by the offset between the
                // current midpoint and the new position, which keeps the length and direction.
                MoveBy(Geometry.Geometry2D.Delta(Geometry.Geometry2D.Midpoint(Start, End), position));
                break;
        }
    }

    private void Draw(RenderContext context, StrokeStyle style)
    {
        context.Canvas.DrawLine(
            (float)Start.X, (float)Start.Y, (float)End.X, (float)End.Y, context.Stroke(style));
    }
}
