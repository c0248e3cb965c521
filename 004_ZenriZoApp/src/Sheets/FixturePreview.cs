using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.Sheets;

/// <summary>
/// The small picture of a symbol-library entry, drawn rather than stored. It is the same drawing a
/// placed symbol uses — one <see cref="FixtureItem.Render"/>, in a scene of its own — so the tile is
/// what will be placed.
/// </summary>
public static class FixturePreview
{
    /// <summary>The tile's width in pixels; the tile is handed back as PNG bytes.</summary>
    public const int WidthPixels = 48;

    public static byte[] Render(FixtureType type, int drawingScale)
    {
        // The label is left out, so the tile shows the symbol and nothing else.
        var fixture = Fixture.Create(type, PlanPoint.Mm(0, 0)) with { Label = null };
        var item = new FixtureItem(fixture, type, drawingScale, faded: false);
        var scene = new CanvasScene();
        scene.AddLayer("preview").Add(item);

        // A little larger than the footprint's own bounds, so the stroke is not clipped to a hair.
        Aabb bounds = item.Bounds;
        // A square 1.16 times the larger side leaves 8% on each side, and a square frame keeps the
        // tile undistorted.
        double side = Math.Max(bounds.Width, bounds.Height) * 1.16;
        var frame = Aabb.FromPoint(bounds.Center).Inflate(side / 2.0);
        using var bitmap = CanvasExport.RenderToBitmap(scene, frame, WidthPixels, SkiaSharp.SKColors.White);
        using var encoded = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
        using var stream = new MemoryStream();
        encoded.SaveTo(stream);
        return stream.ToArray();
    }
}
