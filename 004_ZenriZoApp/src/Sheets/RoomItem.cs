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
/// A clickable room area on the sheet: it draws only a highlight, offers no grips or snap targets,
/// and hit-tests against the detected room rather than its own copied points.
/// </summary>
public sealed class RoomItem : CanvasItem
{
    private readonly IReadOnlyList<Point> outline;
    private readonly IReadOnlyList<IReadOnlyList<Point>> islands;
    private readonly Aabb bounds;
    private readonly double scale;
    private readonly RoomLabel label;
    private readonly SKPoint[][] coveringRings;
    private readonly double coveringWidth;
    private readonly Vec2 labelPoint;

    public RoomItem(
        DetectedRoom detected, Room? room, string name, RoomLabel label, int drawingScale,
        SurfaceLayout? covering = null, Vec2? labelPoint = null)
    {
        this.label = label;
        this.labelPoint = labelPoint ?? detected.LabelPoint;
        // Each covering piece can have several rings, so all of them are flattened into one list
        // of point arrays; with no covering the list stays empty.
        coveringRings = covering is null ? [] : [.. covering.Pieces.SelectMany(piece => GeometryDrawing.Rings(piece.Shape))
            .Select(ring => ring.Coordinates.Select(coordinate => new SKPoint((float)coordinate.X, (float)coordinate.Y)).ToArray())];
        // Zero when there is no covering, matching the empty ring list.
        coveringWidth = covering?.Settings.Width.ToDouble() ?? 0;
        Detected = detected;
        Room = room;
        Name = name;
        // A room with no assigned Room has a null tag.
        Tag = room?.Id;
        scale = drawingScale;
        outline = [.. detected.Outline.Select(P)];
        // Islands are copied point by point so that Footprint can cut them out of the outline.
        islands = [.. detected.Islands.Select(island => (IReadOnlyList<Point>)[.. island.Select(P)])];
        // Bounds come from the outer outline only; islands lie inside it and cannot widen the box.
        bounds = Aabb.FromPoints(outline);
    }

    public DetectedRoom Detected { get; }

    public Room? Room { get; }

    public string Name { get; }

    public IReadOnlyList<string> Lines => label.Lines;

    public override Aabb Bounds => bounds;

    /// <summary>
    /// The label's fill over the whole area, the covering's pieces where they are large enough to
    /// tell apart, and the label's lines centred on the label point.
    /// </summary>
    public override void Render(RenderContext context)
    {
        using (var path = Footprint())
            context.Canvas.DrawPath(path, context.Fill(new FillStyle(label.Fill)));
        // On screen, pieces narrower than a few pixels would only grey the room over.
        if (coveringRings.Length > 0 && (context.IsPrint || context.OnScreen(coveringWidth) >= 4))
        {
            var stroke = context.Stroke(new StrokeStyle(new SKColor(0x80, 0x80, 0x80), LineWeight.PaperMillimetres(0.1)));
            foreach (var ring in coveringRings)
            {
                using var path = new SKPath();
                path.AddPoly(ring);
                context.Canvas.DrawPath(path, stroke);
            }
        }
        // Lines step down by 5 scale units around the label point, 3 scale units high.
        var top = labelPoint.Y - (Lines.Count - 1) * 2.5 * scale;
        for (var index = 0; index < Lines.Count; index++)
            new TextItem(new Point(labelPoint.X, top + index * 5 * scale), Lines[index],
                new TextStyle(SKColors.Black, 3 * scale), HorizontalAnchor.Center, VerticalAnchor.Middle).Render(context);
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        using var path = Footprint();
        context.Canvas.DrawPath(path, context.Stroke(highlight));
    }

    /// <summary>Inside the outline and outside every island.</summary>
    public override bool HitTest(Point world, double tolerance) => Detected.Contains(new(world.X, world.Y));

    /// <summary>
    /// Rooms follow the walls, so they offer no grips to drag.
    /// </summary>
    public override IEnumerable<Grip> GetGrips() => [];

    public override void CollectSnapTargets(SnapTargets targets)
    {
    }

    /// <summary>The whole area with its islands cut out by the <see cref="SKPathFillType.EvenOdd"/> fill.</summary>
    private SKPath Footprint()
    {
        var path = new SKPath { FillType = SKPathFillType.EvenOdd };
        // The outline goes first and each island after it; with the even-odd fill, an island
        // inside the outline is left unfilled.
        foreach (var ring in islands.Prepend(outline))
        {
            path.AddPoly([.. ring.Select(point => new SKPoint((float)point.X, (float)point.Y))]);
        }

        // The caller owns the returned path and must dispose it.
        return path;
    }

    private static Point P(Vec2 point) => new(point.X, point.Y);
}
