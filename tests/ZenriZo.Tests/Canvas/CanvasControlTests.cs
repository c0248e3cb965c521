/*
 * Runs the canvas control inside an Avalonia headless window and drives it with simulated mouse
 * and key input. A line tool places a line through a DirectEditHandler, and the rendered frame is
 * sampled to find it. The wheel and middle button change the viewport. A tool that throws reaches
 * the control's ErrorHandler and the window keeps running. Show builds the window every test
 * starts from, and PixelAt reads colours out of a captured frame.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using ForgeCanvas.Editing;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;
using ForgeCanvas.Viewing;
using SkiaSharp;
using Xunit;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Canvas;

/// <summary>The canvas control in a headless window: drawing through a tool, navigation, failures.</summary>
public sealed class CanvasControlTests
{
    /// <summary>
    /// Returns both the window, to send input to, and the control, to inspect its scene, viewport
    /// and handlers.
    /// </summary>
    private static (Window Window, CanvasControl Canvas) Show(CanvasScene scene)
    {
        var canvas = new CanvasControl { Scene = scene };
        var window = new Window { Width = 400, Height = 300, Content = canvas };
        window.Show();
        // The first frame makes the canvas hit-testable.
        window.CaptureRenderedFrame();
        return (window, canvas);
    }

    [AvaloniaFact]
    public void TwoClicksWithTheLineToolAddALineThatTheFrameShows()
    {
        var scene = new CanvasScene();
        var layer = scene.AddLayer("Drawing");
        var (window, canvas) = Show(scene);
        var handler = new DirectEditHandler(new CommandHistory());
        var tool = new LineTool();
        // The tool only reports the two points; the handler turns them into an item in the layer,
        // so the add passes through its command history.
        tool.LinePlaced += (_, line) =>
            handler.AddItems(layer, [new LineItem(line.Item1, line.Item2, new StrokeStyle(SKColors.Red, LineWeight.Pixels(3)))]);
        canvas.EditHandler = handler;
        canvas.Tool = tool;

        // Each click is a press and release at one point; the first click fixes the start and the
        // second the end.
        foreach (var x in new[] { 100, 300 })
        {
            window.MouseDown(new Point(x, 150), MouseButton.Left);
            window.MouseUp(new Point(x, 150), MouseButton.Left);
        }
        canvas.Tool = null;

        var line = Assert.IsType<LineItem>(Assert.Single(layer.Items));
        Assert.Equal((new Point(100, 150), new Point(300, 150)), (line.Start, line.End));
        using var frame = window.CaptureRenderedFrame()!;
        // The placed line starts at the clicked screen point, so world and screen coincide here.
        // Its midpoint is pixel 200,150, and 20 pixels below it the 3-pixel stroke does not reach.
        Assert.Equal(SKColors.Red, PixelAt(frame, 200, 150));
        Assert.NotEqual(SKColors.Red, PixelAt(frame, 200, 170));
    }

    [AvaloniaFact]
    public void WheelZoomsAboutThePointerAndTheMiddleButtonPans()
    {
        var (window, canvas) = Show(new CanvasScene());
        var pointer = new Point(200, 120);

        window.MouseWheel(pointer, new Vector(0, 1));
        // One wheel notch scales by 1.25 and keeps the world point under the pointer fixed, so
        // ToWorld of the pointer returns the pointer itself.
        Assert.Equal(1.25, canvas.Viewport.Scale, 9);
        Assert.Equal(pointer, canvas.Viewport.ToWorld(pointer));

        var offset = canvas.Viewport.Offset;
        window.MouseDown(pointer, MouseButton.Middle);
        window.MouseMove(pointer + new Vector(30, -10));
        window.MouseUp(pointer + new Vector(30, -10), MouseButton.Middle);
        // A middle-button drag of (30, −10) moves the offset by the same screen vector.
        Assert.Equal(offset + new Vector(30, -10), canvas.Viewport.Offset);
    }

    [AvaloniaFact]
    public void AFailingToolReachesTheErrorHandlerAndTheWindowLivesOn()
    {
        var (window, canvas) = Show(new CanvasScene());
        var failures = new List<string>();
        // The handler gets the exception and a text naming the operation; the type assertion runs
        // on every call.
        canvas.ErrorHandler = (exception, operation) =>
        {
            Assert.IsType<InvalidOperationException>(exception);
            failures.Add(operation);
        };
        canvas.Tool = new FailingTool();

        window.MouseDown(new Point(50, 50), MouseButton.Left);
        window.KeyPress(Key.A, RawInputModifiers.None, PhysicalKey.A, "a");

        // One failure from the press and one from the key show that neither exception escaped the
        // control's input handling.
        Assert.Equal(2, failures.Count);
        Assert.StartsWith("Canvas pointer", failures[0], StringComparison.Ordinal);
        Assert.Equal("Canvas keyboard input", failures[1]);
        Assert.True(window.IsVisible);
        using var frame = window.CaptureRenderedFrame();
        Assert.NotNull(frame);
    }

    /// <summary>
    /// Reads one 32-bit pixel at offset y × RowBytes + x × 4. The low byte holds blue in Bgra8888
    /// and red otherwise, so channels are swapped only in the first case before building the
    /// SKColor.
    /// </summary>
    private static SKColor PixelAt(WriteableBitmap frame, int x, int y)
    {
        using var buffer = frame.Lock();
        var pixel = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(buffer.Address, y * buffer.RowBytes + x * 4);
        var (c0, c1, c2, a) = ((byte)pixel, (byte)(pixel >> 8), (byte)(pixel >> 16), (byte)(pixel >> 24));
        return buffer.Format == Avalonia.Platform.PixelFormat.Bgra8888 ? new SKColor(c2, c1, c0, a) : new SKColor(c0, c1, c2, a);
    }

    /// <summary>
    /// Throws only from PointerPressed and KeyDown, so each input kind yields exactly one failure;
    /// every other member does nothing.
    /// </summary>
    private sealed class FailingTool : ICanvasTool
    {
        public bool AcceptsTypedInput => false;
        public void Activate(ICanvasToolHost host) { }
        public void Deactivate() { }
        public void PointerPressed(ToolPointer pointer) => throw new InvalidOperationException("press");
        public void PointerMoved(ToolPointer pointer) { }
        public void PointerReleased(ToolPointer pointer) { }
        public bool KeyDown(Key key, KeyModifiers modifiers) => throw new InvalidOperationException("key");
        public void TypedInputCommitted(string text) { }
        public void DrawOverlay(SKCanvas canvas, Viewport viewport) { }
    }
}
