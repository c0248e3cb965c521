using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.App.Resources;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// A work zone shown on the plan: the strip of wall it covers when it belongs to an
/// elevation, or its own shape otherwise.
/// </summary>
public sealed class WorkZoneItem : CanvasItem
{
    private readonly NetTopologySuite.Geometries.Geometry shape;
    private readonly string label;
    private readonly Point centre;
    private readonly Point anchor;
    private readonly double scale;
    private readonly SKColor color;

    public WorkZoneItem(ResolvedWorkZone zone, int number, int drawingScale)
    {
        scale = drawingScale;
        Zone = zone.Zone;
        // Zones are display only and never take part in selection.
        IsSelectable = false;
        color = ColorOf(Zone.Kind);
        // On an elevation the zone is two-dimensional there (a floor finish is a strip of
        // wall, not a patch of floor), so the plan shows its projection on the wall's face.
        shape = PlanShape(zone);

        var span = shape.EnvelopeInternal;
        var interior = shape.InteriorPoint.Coordinate;
        anchor = new Point(interior.X, interior.Y);
        // The label sits on the wall's own face side, outside the wall.
        var offset = zone.Wall is { } elevation
            ? elevation.Face.End - elevation.Face.Start is var tangent
                ? tangent.Normalized().LeftNormal() * (double)(elevation.Face.Side == WallSide.Left ? 1 : -1) * 15 * drawingScale
                : Vec2.Zero
            : Vec2.Zero;
        // Consecutive labels are staggered in a cycle of four so neighbours do not stack.
        centre = new Point(interior.X + offset.X, interior.Y + offset.Y + ((number - 1) % 4) * drawingScale * 4);
        // Ceiling finishes carry a suffix so they can be told apart from the floor finish on the
        // same strip.
        label = $"{number}. {Zone.Name}" + (Zone.Surface == FinishSurface.Ceiling ? $" · {Strings.RoomFinishCeiling}" : "");
        // The font is only measured here, to size the label box for Bounds, and disposed at once.
        using var font = RenderContext.CreateFont(new TextStyle(color, 3 * scale));
        var width = font.MeasureText(label);
        // Bounds covers both the shape and the label box, padded by 10 horizontally, so a redraw
        // of either is not clipped.
        Bounds = new Aabb(span.MinX, span.MinY, span.MaxX, span.MaxY)
            .Union(new Aabb(centre.X - width / 2 - 10, centre.Y - 3 * scale, centre.X + width / 2 + 10, centre.Y + scale));
    }

    public WorkZone Zone { get; }
    public override Aabb Bounds { get; }

    /// <summary>The zone's shape, translucent in its kind's colour and outlined, with its label.</summary>
    public override void Render(RenderContext context)
    {
        var fill = context.Fill(new FillStyle(color.WithAlpha(64)));
        var outline = context.Stroke(new StrokeStyle(color, LineWeight.PaperMillimetres(0.25)));
        // The path is filled with the even-odd rule, so holes stay empty.
        using var path = shape.PathOf(point => new SKPoint((float)point.X, (float)point.Y));
        context.Canvas.DrawPath(path, fill);
        context.Canvas.DrawPath(path, outline);
        // A label moved off the shape is tied back to it by a thin leader.
        if (centre != anchor)
            context.Canvas.DrawLine((float)anchor.X, (float)anchor.Y, (float)centre.X, (float)centre.Y,
                context.Stroke(new StrokeStyle(color, LineWeight.PaperMillimetres(0.1))));
        new TextItem(centre, label, new TextStyle(color, 3 * scale), HorizontalAnchor.Center).Render(context);
    }

    /// <summary>One colour per zone kind.</summary>
    public static SKColor ColorOf(WorkZoneKind kind) => kind switch
    {
        WorkZoneKind.Plaster => SKColors.DarkOrange,
        WorkZoneKind.Screed => SKColors.SlateGray,
        WorkZoneKind.Waterproofing => SKColors.DodgerBlue,
        WorkZoneKind.ThermalInsulation => SKColors.DarkRed,
        WorkZoneKind.FloorFinish => SKColors.DarkGreen,
        _ => SKColors.DarkViolet,
    };

    /// <summary>
    /// On an elevation, the zone's plan shape is its projection on the wall's face: the
    /// strip of wall that carries it, not a patch of ground. On a plan the zone's own
    /// shape is the symbol.
    /// </summary>
    private static NetTopologySuite.Geometries.Geometry PlanShape(ResolvedWorkZone zone)
    {
        // Without a wall the zone's own shape is returned unchanged.
        if (zone.Wall is not { } wall) return zone.Shape;
        // The envelope's X range is read as distance along the face; only segments overlapping it
        // contribute.
        var span = zone.Shape.EnvelopeInternal;
        var factory = new NetTopologySuite.Geometries.GeometryFactory();
        return NetTopologySuite.Operation.Union.UnaryUnionOp.Union(
            wall.Face.Segments().Where(segment => segment.DistanceEnd > span.MinX && segment.DistanceStart < span.MaxX)
                .Select(segment =>
                {
                    var direction = (segment.B - segment.A).Normalized();
                    var outward = direction.LeftNormal() * (wall.Face.Side == WallSide.Left ? 1 : -1);
                    // Each piece is clamped to the zone's span within the segment, moved 10
                    // outward off the face, and extended 100 further out; pieces are unioned so a
                    // span across a corner becomes one shape.
                    var from = segment.A + direction * Math.Max(0, span.MinX - segment.DistanceStart) + outward * 10;
                    var to = segment.A + direction * (Math.Min(segment.DistanceEnd, span.MaxX) - segment.DistanceStart) + outward * 10;
                    return (NetTopologySuite.Geometries.Geometry)factory.CreatePolygon([new(from.X, from.Y), new(to.X, to.Y), new(to.X + outward.X * 100, to.Y + outward.Y * 100), new(from.X + outward.X * 100, from.Y + outward.Y * 100), new(from.X, from.Y)]);
                }).ToArray());
    }
}
