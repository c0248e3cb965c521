/*
 * Fills a set of wall polygons as one closed path in a single fill style. The bounds are gathered
 * from every point at construction. The item is not selectable.
 */
namespace ZenriZo.App.Sheets;

using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Geometry;
using SkiaSharp;

public sealed class WallFillItem : CanvasItem
{
    /// <summary>
    /// With winding fill, overlaps between polygons wound the same way stay filled.
    /// </summary>
    private readonly SKPath path = new() { FillType = SKPathFillType.Winding };
    private readonly Aabb bounds;

    public WallFillItem(FillStyle fill, IEnumerable<IReadOnlyList<Vec2>> polygons)
    {
        Fill = fill;
        IsSelectable = false;
        var accumulated = Aabb.Empty;
        foreach (var polygon in polygons)
        {
            path.AddPoly(polygon.Select(point => new SKPoint((float)point.X, (float)point.Y)).ToArray(), close: true);
            // If no polygons are given, the bounds stay Aabb.Empty.
            accumulated = polygon.Aggregate(accumulated, (current, point) => current.Include(new Point(point.X, point.Y)));
        }
        bounds = accumulated;
    }

    public FillStyle Fill { get; }

    public override Aabb Bounds => bounds;

    public override void Render(RenderContext context) => context.Canvas.DrawPath(path, context.Fill(Fill));
}
