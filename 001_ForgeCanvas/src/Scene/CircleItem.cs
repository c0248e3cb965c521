/*
 * Models a circle with an optional fill and an optional stroke, where Set is the single mutator
 * and always raises the change notification. Its grips are the center and a radius handle at the
 * rightmost point, and undo state is a tuple of center and radius.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Scene;

public sealed class CircleItem : CanvasItem, IEditableItem
{
    private const int CenterGrip = 0;
    private const int RadiusGrip = 1;

    public CircleItem(Point center, double radius, FillStyle? fill, StrokeStyle? stroke)
    {
        Center = center;
        Radius = radius;
        Fill = fill;
        Stroke = stroke;
    }

    public Point Center { get; private set; }
    public double Radius { get; private set; }
    public FillStyle? Fill { get; }
    public StrokeStyle? Stroke { get; }
    public override Aabb Bounds => new(Center.X - Radius, Center.Y - Radius, Center.X + Radius, Center.Y + Radius);

    public void Set(Point center, double radius)
    {
        Center = center;
        Radius = radius;
        NotifyChanged();
    }

    public override void Render(RenderContext context)
    {
        // The fill is painted before the stroke so the outline stays on top.
        if (Fill is not null)
        {
            context.Canvas.DrawCircle((float)Center.X, (float)Center.Y, (float)Radius, context.Fill(Fill));
        }

        if (Stroke is not null)
        {
            context.Canvas.DrawCircle((float)Center.X, (float)Center.Y, (float)Radius, context.Stroke(Stroke));
        }
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
        => context.Canvas.DrawCircle((float)Center.X, (float)Center.Y, (float)Radius, context.Stroke(highlight));

    public override bool HitTest(Point world, double tolerance)
    {
        double distance = Geometry2D.Distance(world, Center);
        // The outline hits within tolerance of the radius; a filled circle also hits anywhere
        // inside, while an unfilled one does not.
        return Math.Abs(distance - Radius) <= tolerance || (Fill is not null && distance <= Radius);
    }

    public override IEnumerable<Grip> GetGrips()
        => [new Grip(CenterGrip, Center, GripKind.Center), new Grip(RadiusGrip, new Point(Center.X + Radius, Center.Y), GripKind.Size)];

    public override void CollectSnapTargets(SnapTargets targets)
    {
        targets.AddCircle(Center, Radius);
        // Besides the circle itself, the four axis points are offered as snap points of kind
        // Endpoint.
        ReadOnlySpan<Vector> directions = [new(1, 0), new(0, 1), new(-1, 0), new(0, -1)];
        foreach (var direction in directions)
        {
            targets.AddPoint(Center + direction * Radius, SnapKind.Endpoint);
        }
    }

    public object CaptureState() => (Center, Radius);

    public void RestoreState(object state)
    {
        var (center, radius) = ((Point, double))state;
        Set(center, radius);
    }

    public void MoveBy(Vector offset) => Set(Center + offset, Radius);

    /// <summary>
    /// Dragging any grip other than the center only sets the radius to the distance from the
    /// center, so the radius grip can be pulled in any direction.
    /// </summary>
    public void MoveGrip(Grip grip, Point position)
    {
        if (grip.Id == CenterGrip)
        {
            Set(position, Radius);
        }
        else
        {
            Set(Center, Geometry2D.Distance(Center, position));
        }
    }
}
