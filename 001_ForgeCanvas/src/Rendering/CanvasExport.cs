using ForgeCanvas.Geometry;
using ForgeCanvas.Scene;
using SkiaSharp;

namespace ForgeCanvas.Rendering;

/// <summary>
/// Output: PNG, or a PDF page drawn at a print scale — every item redrawn at full resolution, never a screenshot.
/// </summary>
public static class CanvasExport
{
    // One point is 1/72 inch, i.e. 72 / 25.4 points (about 2.83465) to the millimetre, so a point-sized page is the
    // millimetre-sized one scaled by this factor.
    private const float PointsPerMillimetre = 72f / 25.4f;

    /// <summary>
    /// Renders the scene, cropped to <paramref name="area"/>, into a bitmap scaled so the area fills the requested width.
    /// </summary>
    public static SKBitmap RenderToBitmap(CanvasScene scene, Aabb area, int widthPixels, SKColor background)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(widthPixels);
        // Output units per world unit, e.g. 1000 pixels over a 250-unit-wide area gives 4, so a
        // 100-unit-tall area becomes 400 pixels high.
        var outputUnitsPerWorld = widthPixels / area.Width;
        // Rounded up so a fractional last row isn't cut off, and at least 1 because a zero-height
        // area would otherwise give an empty bitmap.
        var heightPixels = Math.Max(1, (int)Math.Ceiling(area.Height * outputUnitsPerWorld));

        var bitmap = new SKBitmap(widthPixels, heightPixels);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(background);
        // Scale comes before translate, so the area's corner, moved to the origin in world units,
        // then lands at pixel (0, 0).
        canvas.Scale((float)outputUnitsPerWorld);
        canvas.Translate((float)-area.MinX, (float)-area.MinY);
        // Bitmaps are drawn as screen output, so pixel line weights keep their pixel size in the
        // PNG.
        SceneRenderer.Render(canvas, scene, area, RenderTarget.Screen, outputUnitsPerWorld);
        return bitmap;
    }

    public static void WritePng(CanvasScene scene, Aabb area, int widthPixels, SKColor background, Stream output)
    {
        using var bitmap = RenderToBitmap(scene, area, widthPixels, background);
        // PNG is lossless, so the quality argument of 100 has no effect on the pixels.
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        data.SaveTo(output);
    }

    /// <summary>
    /// Draws the scene onto a PDF page whose units are points; <paramref name="paperArea"/> is in millimetres.
    /// </summary>
    public static void RenderToPdfPage(SKCanvas page, CanvasScene scene, Aabb area,
        SKRect paperArea, double printScale)
    {
        page.Save();
        // From here on one unit is a millimetre, which is the unit RenderToPaper and its paperArea
        // expect.
        page.Scale(PointsPerMillimetre);
        RenderToPaper(page, scene, area, paperArea, printScale);
        page.Restore();
    }

    /// <summary>
    /// Draws the scene onto a sub-rectangle of a sheet, <paramref name="paperArea"/>, at <paramref name="printScale"/>.
    /// </summary>
    public static void RenderToPaper(SKCanvas paper, CanvasScene scene, Aabb area,
        SKRect paperArea, double printScale)
    {
        // Each view is clipped to its own paper area, so nothing it draws runs into an adjacent one.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(printScale);
        paper.Save();
        paper.ClipRect(paperArea, SKClipOperation.Intersect, antialias: false);
        paper.Translate(paperArea.Left, paperArea.Top);
        // A print scale of 50 makes one world unit a fiftieth of a paper millimetre, so 1 /
        // printScale is millimetres per world unit.
        paper.Scale((float)(1 / printScale));
        paper.Translate((float)-area.MinX, (float)-area.MinY);
        SceneRenderer.Render(paper, scene, area, RenderTarget.Print, 1 / printScale);
        // Restore undoes the clip and both transforms, so the next view on the same sheet starts
        // from the sheet's own coordinates.
        paper.Restore();
    }

    /// <summary>Converts millimetres to PDF points, 72 over 25.4 to the millimetre.</summary>
    public static float MillimetresToPoints(double millimetres) => (float)(millimetres * PointsPerMillimetre);
}
