using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using Avalonia.Threading;
using ForgeCanvas.Editing;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;
using ForgeCanvas.Viewing;
using SkiaSharp;

namespace ForgeCanvas.Controls;

/// <summary>
/// The drawing surface: shows a <see cref="CanvasScene"/> through a <see cref="Viewport"/> over a grid and rulers,
/// hosts the active <see cref="ICanvasTool"/> and hands it the pointer and the keyboard. Wheel zooms about the
/// pointer, the middle button pans, and with touch navigation on, fingers pan and pinch.
/// </summary>
public sealed class Canvas : Control, ICanvasToolHost
{
    /// <summary>Zoom per wheel notch.</summary>
    private const double WheelZoomFactor = 1.25;

    private readonly GuideStyle guides = new();
    private readonly List<CanvasItem> recordBuffer = [];
    private readonly TouchNavigation touch;
    private readonly DispatcherTimer inertiaTimer;
    private readonly Stopwatch inertiaClock = new();
    private CanvasScene? scene;
    private ICanvasTool? tool;
    private bool touchNavigationEnabled;
    /// <summary>The scene recorded in world units, and the scale it was recorded for; null until recorded.</summary>
    private SharedPicture? scenePicture;
    private double recordedScale;
    private bool sceneDirty = true;
    /// <summary>Where the middle-button pan last was, or null when not panning.</summary>
    private Point? panFrom;
    /// <summary>Coordinates or a length typed for a tool that takes them; Enter hands them to the tool.</summary>
    private string typed = "";

    public Canvas()
    {
        Focusable = true;
        ClipToBounds = true;
        Viewport.Changed += (_, _) => InvalidateVisual();
        Selection.Changed += (_, _) => InvalidateVisual();
        touch = new TouchNavigation(Viewport);
        inertiaTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
        inertiaTimer.Tick += (_, _) => AdvanceInertia();
    }

    public CanvasScene? Scene
    {
        get => scene;
        set
        {
            if (ReferenceEquals(scene, value)) return;
            if (scene is not null) scene.Changed -= OnSceneChanged;
            scene = value;
            if (scene is not null) scene.Changed += OnSceneChanged;
            // Items of the previous scene are no longer on show, so none stays selected.
            Selection.Clear();
            sceneDirty = true;
            InvalidateVisual();
        }
    }

    /// <summary>The active tool; it is activated and the previous one deactivated only when the value changes.</summary>
    public ICanvasTool? Tool
    {
        get => tool;
        set
        {
            if (ReferenceEquals(tool, value)) return;
            var previous = tool;
            tool = value;
            typed = "";
            previous?.Deactivate();
            value?.Activate(this);
            InvalidateVisual();
        }
    }

    public ICanvasEditHandler? EditHandler { get; set; }

    /// <summary>
    /// Receives a failure inside input handling with the operation's name ("Canvas pointer …", "Canvas keyboard
    /// input", …). Without a handler the failure propagates.
    /// </summary>
    public Action<Exception, string>? ErrorHandler { get; set; }

    public SnapEngine Snapping { get; } = new();

    public SelectionSet Selection { get; } = new();

    public Viewport Viewport { get; } = new();

    /// <summary>Screen furniture drawn above the tool's overlay, in list order.</summary>
    public IList<ICanvasOverlay> Overlays { get; } = new List<ICanvasOverlay>();

    /// <summary>Scene recording and frame timings.</summary>
    public CanvasDiagnostics Diagnostics { get; } = new();

    /// <summary>Touch contacts pan and pinch the view (one finger too while no tool is active).</summary>
    public bool TouchNavigationEnabled
    {
        get => touchNavigationEnabled;
        set
        {
            touchNavigationEnabled = value;
            if (!value)
            {
                touch.Cancel();
                inertiaTimer.Stop();
            }
        }
    }

    /// <summary>Grows grips and pick tolerances for touch or high-resolution use.</summary>
    public bool LargeHandles { get; set; }

    /// <inheritdoc />
    public string? Prompt { get; set; }

    double ICanvasToolHost.InteractionScale => LargeHandles ? 2.0 : 1.0;

    /// <inheritdoc />
    public void InvalidateOverlay() => InvalidateVisual();

    /// <summary>Frames the whole scene with <paramref name="margin"/> pixels around it.</summary>
    public void ZoomToExtents(double margin = 20) => Viewport.Fit(scene?.Bounds ?? Geometry.Aabb.Empty, margin);

    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);
        Viewport.ScreenSize = e.NewSize;
    }

    public override void Render(DrawingContext context)
    {
        var size = Bounds.Size;
        if (size.Width <= 0 || size.Height <= 0) return;
        RecordSceneIfNeeded();
        var screen = new SKRect(0, 0, (float)size.Width, (float)size.Height);

        // Everything but the scene is drawn here on the UI thread, where the tool and overlays live, and replayed
        // by the draw operation on the render thread.
        using var underRecorder = new SKPictureRecorder();
        var under = underRecorder.BeginRecording(screen);
        under.Clear(guides.Background);
        GuidePainter.DrawGrid(under, Viewport, guides);
        var background = underRecorder.EndRecording();

        using var overRecorder = new SKPictureRecorder();
        var over = overRecorder.BeginRecording(screen);
        GuidePainter.DrawRulers(over, Viewport, guides);
        tool?.DrawOverlay(over, Viewport);
        foreach (var overlay in Overlays)
            overlay.Draw(over, Viewport);
        // The tool's step hint and what has been typed for it, at the foot of the canvas.
        if (tool is not null && (Prompt + " " + typed).Trim() is { Length: > 0 } line)
        {
            using var font = new SKFont(CanvasFonts.Resolve(null), 13);
            using var text = new SKPaint { Color = guides.RulerText, IsAntialias = true };
            over.DrawText(line, (float)guides.RulerThickness + 6, (float)size.Height - 8, SKTextAlign.Left, font, text);
        }
        var foreground = overRecorder.EndRecording();

        context.Custom(new DrawOperation(new Rect(size), background, scenePicture?.Acquire(), ToSkMatrix(Viewport.WorldToScreen),
            foreground, Diagnostics));
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        Focus();
        var point = e.GetCurrentPoint(this);
        Guard("Canvas pointer pressed", () =>
        {
            if (IsTouchNavigation(e))
            {
                inertiaTimer.Stop();
                // One finger goes to the active tool; a second one, or any while no tool is active, navigates.
                touch.SingleFingerNavigation = tool is null;
                if (touch.Begin(e.Pointer.Id, point.Position, Seconds(e))) return;
            }
            var button = point.Properties.PointerUpdateKind.GetMouseButton();
            if (button == MouseButton.Middle)
            {
                panFrom = point.Position;
                return;
            }
            tool?.PointerPressed(ToPointer(point.Position, button, e.KeyModifiers));
        });
        e.Handled = true;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var point = e.GetCurrentPoint(this);
        Guard("Canvas pointer moved", () =>
        {
            if (IsTouchNavigation(e) && touch.Contains(e.Pointer.Id) && touch.Move(e.Pointer.Id, point.Position, Seconds(e)))
                return;
            if (panFrom is { } from)
            {
                Viewport.PanBy(point.Position - from);
                panFrom = point.Position;
                return;
            }
            tool?.PointerMoved(ToPointer(point.Position, point.Properties.PointerUpdateKind.GetMouseButton(), e.KeyModifiers));
        });
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        var position = e.GetPosition(this);
        Guard("Canvas pointer released", () =>
        {
            if (IsTouchNavigation(e) && touch.Contains(e.Pointer.Id))
            {
                var navigated = touch.End(e.Pointer.Id, Seconds(e));
                if (touch.HasInertia)
                {
                    inertiaClock.Restart();
                    inertiaTimer.Start();
                }
                if (navigated) return;
            }
            if (e.InitialPressMouseButton == MouseButton.Middle)
            {
                panFrom = null;
                return;
            }
            tool?.PointerReleased(ToPointer(position, e.InitialPressMouseButton, e.KeyModifiers));
        });
        e.Handled = true;
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        panFrom = null;
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        var position = e.GetPosition(this);
        Guard("Canvas pointer wheel", () => Viewport.ZoomAt(position, Math.Pow(WheelZoomFactor, e.Delta.Y)));
        e.Handled = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled || tool is not { } active) return;
        // While something is typed, Enter commits it to the tool, Backspace takes back a character
        // and Escape drops it; the tool sees these keys only when nothing is typed.
        if (typed.Length > 0 && e.Key is Key.Enter or Key.Back or Key.Escape)
        {
            var text = typed;
            typed = e.Key == Key.Back ? typed[..^1] : "";
            if (e.Key == Key.Enter)
                Guard("Canvas keyboard input", () => active.TypedInputCommitted(text));
            InvalidateVisual();
            e.Handled = true;
            return;
        }
        Guard("Canvas keyboard input", () => e.Handled = active.KeyDown(e.Key, e.KeyModifiers));
    }

    protected override void OnTextInput(TextInputEventArgs e)
    {
        base.OnTextInput(e);
        if (e.Handled || tool is not { AcceptsTypedInput: true } || string.IsNullOrEmpty(e.Text)) return;
        typed += e.Text;
        InvalidateVisual();
        e.Handled = true;
    }

    private void OnSceneChanged(object? sender, SceneChangedEventArgs e)
    {
        // Deleted items leave the selection once the change is over: whoever rebuilt the scene has
        // then selected the new copies of the selected items, so a rebuild never empties it.
        Dispatcher.UIThread.Post(Selection.RemoveDetached);
        sceneDirty = true;
        InvalidateVisual();
    }

    private void RecordSceneIfNeeded()
    {
        // Pixel line weights and the small-item cut-off depend on the scale, so a zoom re-records as well.
        if (!sceneDirty && recordedScale == Viewport.Scale) return;
        scenePicture?.Release();
        scenePicture = null;
        sceneDirty = false;
        recordedScale = Viewport.Scale;
        if (scene is null || scene.Bounds.IsEmpty) return;
        var clock = Stopwatch.StartNew();
        Action<CanvasItem, Exception>? onError = ErrorHandler is { } report
            ? (_, exception) => report(exception, "Canvas rendering")
            : null;
        var picture = SceneRenderer.Record(scene, scene.Bounds, Viewport.Scale, recordBuffer, onError);
        scenePicture = new SharedPicture(picture);
        Diagnostics.SceneRecorded(clock.Elapsed, recordBuffer.Count);
    }

    private void AdvanceInertia()
    {
        var elapsed = inertiaClock.Elapsed.TotalSeconds;
        inertiaClock.Restart();
        touch.AdvanceInertia(elapsed);
        if (!touch.HasInertia) inertiaTimer.Stop();
    }

    private void Guard(string operation, Action action)
    {
        try
        {
            action();
        }
        catch (Exception exception) when (ErrorHandler is not null)
        {
            ErrorHandler(exception, operation);
        }
    }

    private bool IsTouchNavigation(PointerEventArgs e) => touchNavigationEnabled && e.Pointer.Type == PointerType.Touch;

    private static double Seconds(PointerEventArgs e) => e.Timestamp / 1000.0;

    private ToolPointer ToPointer(Point screen, MouseButton button, KeyModifiers modifiers)
        => new(screen, Viewport.ToWorld(screen), button, modifiers);

    private static SKMatrix ToSkMatrix(Matrix m)
        => new((float)m.M11, (float)m.M21, (float)m.M31, (float)m.M12, (float)m.M22, (float)m.M32, 0, 0, 1);

    /// <summary>Plays the recorded background, scene (through the world-to-screen transform) and foreground.</summary>
    private sealed class DrawOperation(Rect bounds, SKPicture background, SharedPicture? scene, SKMatrix worldToScreen,
        SKPicture foreground, CanvasDiagnostics diagnostics) : ICustomDrawOperation
    {
        public Rect Bounds => bounds;

        public bool HitTest(Point p) => bounds.Contains(p);

        public bool Equals(ICustomDrawOperation? other) => false;

        public void Render(ImmediateDrawingContext context)
        {
            if (context.TryGetFeature(typeof(ISkiaSharpApiLeaseFeature)) is not ISkiaSharpApiLeaseFeature feature) return;
            var clock = Stopwatch.StartNew();
            using var lease = feature.Lease();
            var canvas = lease.SkCanvas;
            canvas.Save();
            canvas.ClipRect(new SKRect(0, 0, (float)bounds.Width, (float)bounds.Height));
            canvas.DrawPicture(background);
            if (scene is not null)
            {
                canvas.Save();
                canvas.Concat(worldToScreen);
                canvas.DrawPicture(scene.Picture);
                canvas.Restore();
            }
            canvas.DrawPicture(foreground);
            canvas.Restore();
            diagnostics.FramePlayed(clock.Elapsed);
        }

        public void Dispose()
        {
            scene?.Release();
            background.Dispose();
            foreground.Dispose();
        }
    }
}
