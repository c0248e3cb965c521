using SkiaSharp;

namespace ZenriZo.App.ViewModels;

/// <summary>A picked picture brought to the size a printed logo needs.</summary>
internal static class PictureLevel
{
    /// <summary>The longest side a logo keeps, in pixels; larger pictures are scaled down to it.</summary>
    private const int LongestSide = 1024;

    /// <summary>A copy at most <see cref="LongestSide"/> pixels on its longest side, in the same proportions.</summary>
    public static SKBitmap Level(this SKBitmap bitmap)
    {
        var scale = Math.Min(1.0, (double)LongestSide / Math.Max(bitmap.Width, bitmap.Height));
        var size = new SKImageInfo(
            Math.Max(1, (int)Math.Round(bitmap.Width * scale)),
            Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
        return bitmap.Resize(size, new SKSamplingOptions(SKCubicResampler.Mitchell));
    }
}
