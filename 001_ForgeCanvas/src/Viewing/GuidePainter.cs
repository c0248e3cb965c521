/*
 * Draws the background grid and the top and left rulers for a viewport with SkiaSharp. Both
 * methods derive the same GridSpacing from the viewport scale and walk the visible world range in
 * minor steps. Each step is converted to screen space and snapped to a pixel centre, and the major
 * step chooses heavier lines, longer ticks and labels.
 */
using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Viewing;

internal static class GuidePainter
{
    public static void DrawGrid(SKCanvas canvas, Viewport viewport, GuideStyle style)
    {
        var spacing = GridSpacing.For(viewport.Scale, style.MinimumMinorPixels);
        using var minor = new SKPaint { Color = style.MinorLine, StrokeWidth = 1, Style = SKPaintStyle.Stroke };
        using var major = new SKPaint { Color = style.MajorLine, StrokeWidth = 1, Style = SKPaintStyle.Stroke };
        var visible = viewport.VisibleWorld;
        var size = viewport.ScreenSize;

        foreach (var x in Steps(visible.MinX, visible.MaxX, spacing.Minor))
        {
            var screenX = Crisp(viewport.ToScreen(new Point(x, 0)).X);
            canvas.DrawLine(screenX, 0, screenX, (float)size.Height,
                IsMajor(x, spacing) ? major : minor);
        }

        foreach (var y in Steps(visible.MinY, visible.MaxY, spacing.Minor))
        {
            var screenY = Crisp(viewport.ToScreen(new Point(0, y)).Y);
            canvas.DrawLine(0, screenY, (float)size.Width, screenY,
                IsMajor(y, spacing) ? major : minor);
        }
    }

    public static void DrawRulers(SKCanvas canvas, Viewport viewport, GuideStyle style)
    {
        var thickness = (float)style.RulerThickness;
        var size = viewport.ScreenSize;
        var spacing = GridSpacing.For(viewport.Scale, style.MinimumMinorPixels);
        var visible = viewport.VisibleWorld;
        using var fill = new SKPaint { Color = style.RulerBackground };
        using var tick = new SKPaint { Color = style.RulerText, StrokeWidth = 1, Style = SKPaintStyle.Stroke };
        using var text = new SKPaint { Color = style.RulerText, IsAntialias = true };
        using var font = new SKFont(CanvasFonts.Resolve(null), 10);
        canvas.DrawRect(0, 0, (float)size.Width, thickness, fill);
        canvas.DrawRect(0, 0, thickness, (float)size.Height, fill);

        foreach (var x in Steps(visible.MinX, visible.MaxX, spacing.Minor))
        {
            var screenX = Crisp(viewport.ToScreen(new Point(x, 0)).X);
            // Ticks whose screen position falls inside the ruler strip are skipped so they aren't
            // drawn over the ruler's own background.
            if (screenX < thickness) continue;
            var major = IsMajor(x, spacing);
            // Ticks grow from the ruler's inner edge toward the screen edge, 10 pixels long for
            // major steps and 4 for minor ones.
            canvas.DrawLine(screenX, thickness, screenX, thickness - (major ? 10 : 4), tick);
            if (major)
                canvas.DrawText(style.FormatRulerValue(x), screenX + 2, 10,
                    SKTextAlign.Left, font, text);
        }

        foreach (var y in Steps(visible.MinY, visible.MaxY, spacing.Minor))
        {
            var screenY = Crisp(viewport.ToScreen(new Point(0, y)).Y);
            if (screenY < thickness) continue;
            var major = IsMajor(y, spacing);
            canvas.DrawLine(thickness, screenY, thickness - (major ? 10 : 4), screenY, tick);
            if (major)
            {
                canvas.Save();
                canvas.Translate(10, screenY - 2);
                // Rotating by −90° around a point just beside the tick writes the vertical ruler's
                // label upward along the line.
                canvas.RotateDegrees(-90);
                canvas.DrawText(style.FormatRulerValue(y), 0, 0, SKTextAlign.Left, font, text);
                canvas.Restore();
            }
        }

        // The corner square is painted last so label text that runs into it is hidden.
        canvas.DrawRect(0, 0, thickness, thickness, fill);
    }

    private static IEnumerable<double> Steps(double from, double to, double step)
    {
        // Working from whole indices keeps steps on exact multiples. From 3.2 to 17 by 5, the
        // indices run 1 to 3, giving 5, 10 and 15. Multiplying each index avoids drift from
        // repeated addition.
        var first = Math.Ceiling(from / step);
        var last = Math.Floor(to / step);
        for (var i = first; i <= last; i++) yield return i * step;
    }

    private static bool IsMajor(double value, GridSpacing spacing)
    {
        var ratio = value / spacing.Major;
        // The tolerance absorbs floating error in the division. With a major step of 100, 200
        // counts as major and 50 does not.
        return Math.Abs(ratio - Math.Round(ratio)) < 1e-6;
    }

    /// <summary>
    /// Rounding and then adding half a pixel centres a one-pixel stroke on a pixel, so 10.3 becomes
    /// 10.5.
    /// </summary>
    private static float Crisp(double coordinate) => (float)(Math.Round(coordinate) + 0.5);
}
