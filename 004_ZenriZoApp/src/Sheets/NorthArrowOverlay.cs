using Avalonia;
using ForgeCanvas.Controls;
using ForgeCanvas.Rendering;
using ForgeCanvas.Viewing;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// The north arrow of site drawings — a ring with an arrow and a small Cyrillic С at its tip,
/// pinned near the viewport's top-right corner and turned by the supplied north angle. This is a
/// screen furnishing of the sheet, like the ruler and scale caption, never drawing output.
/// </summary>
public sealed class NorthArrowOverlay(Func<double> northAngle, Func<bool>? isVisible = null) : ICanvasOverlay
{
    /// <summary>The ring's radius in screen pixels.</summary>
    private const float Radius = 22f;

    /// <summary>The gap between the ring and the viewport's right edge, in screen pixels.</summary>
    private const float Margin = 18f;

    /// <summary>Draws the arrow when the sheet shows it, otherwise nothing, in the supplied canvas space.</summary>
    /// <param name="canvas">The current screen-space canvas.</param>
    /// <param name="viewport">The frozen transform, for the viewport size only.</param>
    public void Draw(SKCanvas canvas, Viewport viewport)
    {
        // A null visibility callback leaves the arrow always shown; only an explicit false hides
        // it.
        if (isVisible?.Invoke() == false)
            return;
        // The ring's centre sits Margin plus Radius in from the right edge, so the ring stays
        // clear of that edge.
        var cx = (float)viewport.ScreenSize.Width - Margin - Radius;
        // The vertical position is a fixed number of pixels from the top and does not depend on
        // the viewport height.
        var cy = 60.0f;
        using var ring = new SKPaint { Color = new SKColor(0x30, 0x30, 0x30), Style = SKPaintStyle.Stroke, StrokeWidth = 1.2f, IsAntialias = true };
        using var fill = new SKPaint { Color = new SKColor(0x30, 0x30, 0x30), IsAntialias = true };
        using var font = new SKFont(CanvasFonts.Resolve(null), 13f);
        canvas.Save();
        // The ring is drawn before the rotation, so only the arrow and the letter turn with the
        // north angle.
        canvas.Translate(cx, cy);
        canvas.DrawCircle(0, 0, Radius, ring);
        canvas.RotateDegrees((float)northAngle());
        using (var arrow = new SKPath())
        {
            arrow.MoveTo(0, -Radius + 3);
            arrow.LineTo(7, 8);
            arrow.LineTo(0, 3);
            arrow.LineTo(-7, 8);
            arrow.Close();
            canvas.DrawPath(arrow, fill);
        }

        // The letter is drawn in the rotated frame, so it stays at the arrow's tip at any angle.
        canvas.DrawText("С", 0, -Radius - 5, SKTextAlign.Center, font, fill);
        // Restore undoes the translate and the rotate, so other overlays get the canvas unchanged.
        canvas.Restore();
    }
}
