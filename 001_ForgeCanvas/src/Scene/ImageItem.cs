using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Scene;

/// <summary>
/// A raster image fixed in the world so that it keeps its place when the
/// camera zooms. Images carry no grips.
/// </summary>
public sealed class ImageItem : CanvasItem, IDisposable
{
    private readonly SKImage image;
    private Aabb area;
    private double opacity;

    public ImageItem(SKImage image, Aabb area, double opacity)
    {
        this.image = image;
        this.area = area;
        // Opacity is clamped to 0..1 so the alpha byte below stays in 0..255; 0.5 becomes 128.
        this.opacity = Math.Clamp(opacity, 0, 1);
    }

    public int PixelWidth => image.Width;

    public int PixelHeight => image.Height;

    public override Aabb Bounds => area;

    public double Opacity => opacity;

    public void Place(Aabb newArea, double newOpacity)
    {
        area = newArea;
        opacity = Math.Clamp(newOpacity, 0, 1);
        NotifyChanged();
    }

    /// <summary>
    /// Images are always drawn regardless of size, bypassing the small-item culling.
    /// </summary>
    public override bool IsWorthDrawing(RenderContext context) => true;

    public override void Render(RenderContext context)
    {
        using var paint = new SKPaint
        {
            Color = SKColors.White.WithAlpha((byte)Math.Round(opacity * 255)),
        };

        // Linear filtering with mipmaps keeps a downscaled scan from shimmering.
        context.Canvas.DrawImage(
            image, SceneRenderer.ToSkRect(area),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear), paint);
    }

    /// <summary>
    /// The item owns the image: disposing it releases the SKImage, which must not be used elsewhere
    /// afterwards.
    /// </summary>
    public void Dispose() => image.Dispose();
}
