using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// A window or door drawn in plan: the reveal band between its two edges, the single sash line that
/// turns a window into the symbol, and a door's leaf and swing arc. Rendering-only and rebuilt
/// with its geometry; the <see cref="Opening"/> drives the Properties panel.
/// </summary>
public sealed class OpeningItem : CanvasItem
{
    public const int SlideGrip = 0;
    private static readonly StrokeStyle Frame = new(SKColors.Black, LineWeight.PaperMillimetres(0.18));
    private static readonly StrokeStyle Leaf = new(SKColors.Black, LineWeight.PaperMillimetres(0.35));
    private static readonly StrokeStyle Lintel = new(SKColors.Black, LineWeight.PaperMillimetres(0.18), [2, 1.5]);
    private readonly Aabb bounds;

    /// <param name="opening">The opening the item draws.</param>
    /// <param name="geometry">Both edges as a <see cref="Vec2"/> quad, derived once per frame.</param>
    /// <param name="wall">The host wall, identifying which end the opening is measured from.</param>
    /// <param name="wallStart">World start of the host wall axis.</param>
    /// <param name="wallEnd">World end of the host wall axis.</param>
    public OpeningItem(
        Opening opening,
        OpeningGeometry geometry,
        Wall wall,
        Point wallStart,
        Point wallEnd)
    {
        Opening = opening;
        Geometry = geometry;
        Wall = wall;
        WallStart = wallStart;
        WallEnd = wallEnd;
        Tag = opening.Id;
        // The quad alone leaves out a door's swing, so the box gets wider for doors below.
        var box = Aabb.FromPoints([P(geometry.LeftStart), P(geometry.LeftEnd), P(geometry.RightStart), P(geometry.RightEnd)]);
        if (opening.Kind == OpeningKind.Door)
        {
            var (hinge, _, tip) = DoorPoints();
            // The swing arc can reach Width from the hinge in any direction, so the box takes in
            // the hinge square as well as the leaf tip.
            box = box.Include(P(tip)).Union(Aabb.FromPoint(P(hinge)).Inflate(opening.Width.ToDouble()));
        }

        bounds = box;
    }

    /// <inheritdoc />
    public override Aabb Bounds => bounds;

    /// <summary>The opening the item draws; its <b>Id</b> selects the Properties panel.</summary>
    public Opening Opening { get; }

    /// <summary>Both edges as a <see cref="Vec2"/> quad, derived once per frame.</summary>
    public OpeningGeometry Geometry { get; }

    /// <summary>The host wall, identifying which end the opening is measured from.</summary>
    public Wall Wall { get; }

    /// <summary>World start of the host wall axis.</summary>
    public Point WallStart { get; }

    /// <summary>World end of the host wall axis.</summary>
    public Point WallEnd { get; }

    /// <summary>World centre of the painted band, where the slide grip rides.</summary>
    public Point Center => P((Geometry.LeftStart + Geometry.RightEnd) / 2.0);

    /// <inheritdoc />
    public override void Render(RenderContext context)
    {
        switch (Opening.Kind)
        {
            case OpeningKind.Window:
                var frame = context.Stroke(Frame);
                Line(context, Geometry.LeftStart, Geometry.LeftEnd, frame);
                Line(context, Geometry.RightStart, Geometry.RightEnd, frame);
                // A window gets a third line halfway between its two edges.
                Line(context,
                    (Geometry.LeftStart + Geometry.RightStart) / 2.0,
                    (Geometry.LeftEnd + Geometry.RightEnd) / 2.0,
                    frame);
                break;
            case OpeningKind.Door:
                DrawDoor(context, context.Stroke(Leaf), context.Stroke(Frame));
                break;
            // A niche draws nothing, yet it can still be selected through its quad.
            case OpeningKind.Niche:
                break;
            case OpeningKind.Doorway:
            default:
                // No door leaf: a dashed lintel line on both edges.
                var lintel = context.Stroke(Lintel);
                Line(context, Geometry.LeftStart, Geometry.LeftEnd, lintel);
                Line(context, Geometry.RightStart, Geometry.RightEnd, lintel);
                break;
        }
    }

    /// <inheritdoc />
    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        var high = context.Stroke(highlight);
        Line(context, Geometry.LeftStart, Geometry.LeftEnd, high);
        Line(context, Geometry.LeftEnd, Geometry.RightEnd, high);
        Line(context, Geometry.RightEnd, Geometry.RightStart, high);
        Line(context, Geometry.RightStart, Geometry.LeftStart, high);
    }

    /// <inheritdoc />
    public override bool HitTest(Point world, double tolerance)
    {
        // The quad is passed in ring order; using the fields in their stored order would cross its
        // edges.
        if (Geometry2D.IsInside(world, [[P(Geometry.LeftStart), P(Geometry.LeftEnd), P(Geometry.RightEnd), P(Geometry.RightStart)]]))
            return true;
        if (Opening.Kind != OpeningKind.Door)
            return false;
        var (hinge, endPoint, tip) = DoorPoints();
        if (Geometry2D.DistanceToSegment(world, P(hinge), P(tip)) <= tolerance)
            return true;
        // The parallelogram between the leaf and the jamb covers the area swept by the door, so a
        // click inside the swing selects it.
        return Geometry2D.IsInside(world, [[P(hinge), P(tip), P(tip + (endPoint - hinge)), P(endPoint)]]);
    }

    /// <inheritdoc />
    public override IEnumerable<Grip> GetGrips() => [new(SlideGrip, Center, GripKind.Endpoint)];

    /// <inheritdoc />
    public override void CollectSnapTargets(SnapTargets targets)
    {
        targets.AddPoint(P(Geometry.LeftStart), SnapKind.Endpoint);
        targets.AddPoint(P(Geometry.LeftEnd), SnapKind.Endpoint);
        targets.AddPoint(P(Geometry.RightStart), SnapKind.Endpoint);
        targets.AddPoint(P(Geometry.RightEnd), SnapKind.Endpoint);
        targets.AddPoint(Center, SnapKind.Midpoint);
    }

    private (Vec2 Hinge, Vec2 EndPoint, Vec2 Tip) DoorPoints()
    {
        var left = Opening.SwingsLeft;
        // The hinge is on the swing side, at the end of the edge picked by HingeAtEnd; the point
        // on the far end is where the arc closes.
        var hinge = Opening.HingeAtEnd ? (left ? Geometry.LeftEnd : Geometry.RightEnd) : left ? Geometry.LeftStart : Geometry.RightStart;
        var end = Opening.HingeAtEnd ? (left ? Geometry.LeftStart : Geometry.RightStart) : left ? Geometry.LeftEnd : Geometry.RightEnd;
        var normal = left ? Geometry.Direction.LeftNormal() : -Geometry.Direction.LeftNormal();
        // The leaf stands at a right angle to the wall, one opening width long, on the side the
        // door swings to.
        var tip = hinge + normal * Opening.Width.ToDouble();
        return (hinge, end, tip);
    }

    private void DrawDoor(RenderContext context, SKPaint leaf, SKPaint arc)
    {
        var (hinge, end, tip) = DoorPoints();
        Line(context, hinge, tip, leaf);
        var radius = Opening.Width.ToDouble();
        // Skia takes arc angles in degrees from the +X axis, so the radian angles are converted
        // here.
        var start = (tip - hinge).Angle() * 180.0 / Math.PI;
        var sweep = (end - hinge).Angle() * 180.0 / Math.PI - start;
        // The sweep is brought into the range ±180 so the arc takes the quarter turn from the leaf
        // to the jamb and not the long way round; for example 270 becomes -90.
        sweep = sweep > 180 ? sweep - 360 : sweep < -180 ? sweep + 360 : sweep;
        using var path = new SKPath();
        path.AddArc(new SKRect((float)(hinge.X - radius), (float)(hinge.Y - radius), (float)(hinge.X + radius), (float)(hinge.Y + radius)), (float)start, (float)sweep);
        context.Canvas.DrawPath(path, arc);
    }

    private static Point P(Vec2 point) => new(point.X, point.Y);

    private static void Line(RenderContext context, Vec2 a, Vec2 b, SKPaint paint) =>
        context.Canvas.DrawLine((float)a.X, (float)a.Y, (float)b.X, (float)b.Y, paint);
}
