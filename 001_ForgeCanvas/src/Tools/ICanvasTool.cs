using Avalonia.Input;
using ForgeCanvas.Viewing;
using SkiaSharp;

namespace ForgeCanvas.Tools;

/// <summary>One canvas interaction mode.</summary>
public interface ICanvasTool
{
    /// <summary>True while the tool owns a typed-entry flow.</summary>
    bool AcceptsTypedInput { get; }

    /// <summary>
    /// Receives the host the tool works through while it is the active mode.
    /// </summary>
    void Activate(ICanvasToolHost host);
    /// <summary>
    /// Called when the tool stops being the active mode.
    /// </summary>
    void Deactivate();

    /// <summary>
    /// Pointer events arrive in press, move, release order for each gesture.
    /// </summary>
    void PointerPressed(ToolPointer pointer);
    void PointerMoved(ToolPointer pointer);
    void PointerReleased(ToolPointer pointer);

    /// <summary>Return true to consume the key.</summary>
    bool KeyDown(Key key, KeyModifiers modifiers);

    /// <summary>Called by the host after typed input is committed by the user.</summary>
    void TypedInputCommitted(string text);

    /// <summary>Per-tool viewport-space overlay drawn above the strokes.</summary>
    void DrawOverlay(SKCanvas canvas, Viewport viewport);
}
