using Avalonia;
using Avalonia.Input;

namespace ForgeCanvas.Tools {

    /// <summary>
    /// A tool's entire view of the pointer: where it is, in both spaces, which button and modifiers.
    /// Built once by the canvas per event, so every tool reads the same reading instead of
    /// rebuilding one itself.
    /// </summary>
    /// <param name="Screen">Where the pointer is, device-independent pixels.</param>
    /// <param name="World">Where it is, world units.</param>
    /// <param name="Button">The button acted on.</param>
    /// <param name="Modifiers">Ctrl, Shift, Alt at the moment of the event.</param>
    public readonly record struct ToolPointer(Point Screen, Point World, MouseButton Button, KeyModifiers Modifiers);
}
