/*
 * Models a circular arc as a center, a radius, a start angle and a signed sweep, and derives its
 * start, end and middle points from them. Bounds and hit testing both use ContainsAngle to decide
 * whether a direction from the center lies on the arc. State changes from undo, moving and grip
 * dragging all go through Set, which raises the change notification. Drawing converts the radian
 * angles to degrees for SkiaSharp's AddArc.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Scene;

/// <summary>A circular arc. Angles are radians, +Y is down, and positive sweeps appear clockwise.</summary>
public sealed class ArcItem : CanvasItem, IEditableItem
{
    private const int CenterGrip = 0;
    private const int RadiusGrip = 1;

    public ArcItem(Point center, double radius, double startAngle, double sweepAngle, StrokeStyle? stroke)
    {
        Center = center;
        Radius = radius;
        StartAngle = startAngle;
        SweepAngle = sweepAngle;
        Stroke = stroke;
    }

    public Point Center { get; private set; }
    public double Radius { get; private set; }
    public double StartAngle { get; private set; }
    public double SweepAngle { get; private set; }
    public StrokeStyle? Stroke { get; }
    public Point StartPoint => Center + Geometry2D.FromAngle(StartAngle, Radius);
    public Point EndPoint => Center + Geometry2D.FromAngle(StartAngle + SweepAngle, Radius);
    public Point MiddlePoint => Center + Geometry2D.FromAngle(StartAngle + SweepAngle / 2, Radius);

    public override Aabb Bounds
    {
        get
        {
            // The box starts from the two endpoints, then adds each axis direction (0, π/2, π,
            // 3π/2) that the arc passes through, because a circle reaches its extreme X or Y only
            // there; an arc from 0 sweeping π also includes the point at π/2, so the box grows to
            // the full radius on that side.
            var box = Aabb.FromPoints(StartPoint, EndPoint);
            for (int i = 0; i < 4; i++)
            {
                double angle = i * Math.PI / 2;
                if (ContainsAngle(angle))
                {
                    box = box.Include(Center + Geometry2D.FromAngle(angle, Radius));
                }
            }

            return box;
        }
    }

    public void Set(Point center, double radius, double startAngle, double sweepAngle)
    {
        Center = center;
        Radius = radius;
        StartAngle = startAngle;
        SweepAngle = sweepAngle;
        NotifyChanged();
    }

    public override void Render(RenderContext context) => Draw(context, Stroke);

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight) => Draw(context, highlight);

    public override bool HitTest(Point world, double tolerance)
    {
        // A point hits only near the curve itself: its distance from the center must be within
        // tolerance of the radius and its direction must fall inside the swept range, so the open
        // interior never hits.
        double distance = Geometry2D.Distance(world, Center);
        return Math.Abs(distance - Radius) <= tolerance &&
               ContainsAngle(Geometry2D.Angle(Geometry2D.Delta(Center, world)));
    }

    public override IEnumerable<Grip> GetGrips()
        => [new Grip(CenterGrip, Center, GripKind.Center), new Grip(RadiusGrip, MiddlePoint, GripKind.Size)];

    public override void CollectSnapTargets(SnapTargets targets)
    {
        targets.AddPoint(StartPoint, SnapKind.Endpoint);
        targets.AddPoint(EndPoint, SnapKind.Endpoint);
        targets.AddPoint(MiddlePoint, SnapKind.Midpoint);
        targets.AddPoint(Center, SnapKind.Center);
    }

    public object CaptureState() => (Center, Radius, StartAngle, SweepAngle);

    public void RestoreState(object state)
    {
        var (center, radius, startAngle, sweepAngle) = ((Point, double, double, double))state;
        Set(center, radius, startAngle, sweepAngle);
    }

    public void MoveBy(Vector offset) => Set(Center + offset, Radius, StartAngle, SweepAngle);

    public void MoveGrip(Grip grip, Point position)
    {
        if (grip.Id == CenterGrip)
        {
            Set(position, Radius, StartAngle, SweepAngle);
            return;
        }

        // Any grip other than the center changes only the radius, to the distance from the center
        // to the dragged point; the angles are kept, so the middle grip slides along its own
        // direction.
        Set(Center, Geometry2D.Distance(Center, position), StartAngle, SweepAngle);
    }

    public bool ContainsAngle(double angle)
    {
        // A sweep of a full turn or more covers every direction.
        double sweep = Math.Abs(SweepAngle);
        if (sweep >= 2 * Math.PI)
        {
            return true;
        }

        // A negative sweep is treated as a positive sweep starting from its end, so the range
        // check below only has to look forward from start.
        double start = SweepAngle >= 0 ? StartAngle : StartAngle + SweepAngle;
        // The C# remainder keeps the sign of the dividend, so a negative result is shifted up by
        // 2π; for example start 3π/2, sweep π, angle 0.1 gives about -4.61, then 1.67, which is
        // within π.
        double relative = (angle - start) % (2 * Math.PI);
        if (relative < 0)
        {
            relative += 2 * Math.PI;
        }

        // The 1e-9 slack lets endpoints that carry rounding error still count as inside.
        return relative <= sweep + 1e-9;
    }

    private void Draw(RenderContext context, StrokeStyle? style)
    {
        // SkiaSharp draws the arc on the oval inscribed in this square, which is the circle's
        // bounding square.
        var oval = new SKRect(
            (float)(Center.X - Radius),
            (float)(Center.Y - Radius),
            (float)(Center.X + Radius),
            (float)(Center.Y + Radius));
        using var path = new SKPath();
        path.AddArc(oval, (float)(StartAngle * 180 / Math.PI), (float)(SweepAngle * 180 / Math.PI));
        context.Canvas.DrawPath(path, context.Stroke(style));
    }
}
