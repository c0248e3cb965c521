using ForgeCanvas.Viewing;
using SkiaSharp;

namespace ForgeCanvas.Controls;

/// <summary>Screen furniture an application adds to the canvas, drawn after the active tool's overlay.</summary>
public interface ICanvasOverlay
{
    /// <summary>Draws in screen pixels; <paramref name="viewport"/> gives the transform and the size.</summary>
    void Draw(SKCanvas canvas, Viewport viewport);
}
