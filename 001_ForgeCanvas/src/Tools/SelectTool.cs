/*
 * Runs left-button selection as a state machine. A press records screen and world positions and
 * sorts the hit into grip, item or empty space. Movement past a small screen threshold turns that
 * into moving items, moving a grip or drawing a selection window, and sends snapped Preview edits.
 * Release commits the edit or applies the window and returns to Idle, while Escape sends a Cancel
 * edit. The handlers and DrawOverlay share host, state, activeGrip and snap; each handler does
 * nothing until Activate has set host.
 */
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using SkiaSharp;
using System.Linq;

namespace ForgeCanvas.Tools;

/// <summary>Default tool: select / move items, drag grips. State-driven so the algorithm is explicit.</summary>
public sealed class SelectTool : ICanvasTool
{
    /// <summary>
    /// The Pressed states wait for the drag threshold; MovingItems, MovingGrip and Selecting are
    /// active drags.
    /// </summary>
    private enum State { Idle, PressedOnItem, PressedOnGrip, PressedOnEmpty, MovingItems, MovingGrip, Selecting }

    private ICanvasToolHost? host;
    private State state = State.Idle;
    /// <summary>
    /// The drag threshold is raw screen pixels, while the pick and grip sizes below are multiplied
    /// by InteractionScale wherever they are used.
    /// </summary>
    private const double DragThresholdPixels = 3;
    private const double PickTolerancePixels = 5;
    private const double GripPickPixels = 7;
    private Avalonia.Point pressScreen, pressWorld, currentScreen;
    private CanvasItem? hovered;
    private (CanvasItem Item, Grip Grip)? activeGrip;
    /// <summary>
    /// Holds the latest snapped point from PointerMoved so release can commit it and the overlay
    /// can draw its marker.
    /// </summary>
    private SnapResult snap;

    public bool AcceptsTypedInput => false;

    public void Activate(ICanvasToolHost toolHost)
    {
        host = toolHost;
        host.Prompt = null;
    }

    public void Deactivate()
    {
        CancelDrag();
        host = null;
    }

    public void PointerPressed(ToolPointer pointer)
    {
        if (host is not { } editor || pointer.Button != Avalonia.Input.MouseButton.Left)
        {
            return;
        }

        pressScreen = currentScreen = pointer.Screen;
        pressWorld = pointer.World;

        // Grips are tested before items, so a grip lying over a selected item takes priority over
        // picking that item.
        if (FindGrip(pointer.Screen) is { } hit)
        {
            activeGrip = hit;
            state = State.PressedOnGrip;
            return;
        }

        // The 5-pixel tolerance, scaled by InteractionScale, is converted to world units for the
        // scene pick.
        var item = editor.Scene?.Pick(pointer.World, editor.Viewport.PixelsToWorld(PickTolerancePixels * editor.InteractionScale));
        if (item == null)
        {
            state = State.PressedOnEmpty;
            return;
        }

        // Control toggles the item and Shift adds it. A plain click replaces the selection only
        // when the item is not already selected, so pressing on one member of a multi-selection
        // and dragging moves all of them.
        if (pointer.Modifiers.HasFlag(Avalonia.Input.KeyModifiers.Control))
        {
            editor.Selection.Toggle(item);
        }
        else if (pointer.Modifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
        {
            editor.Selection.Add([item]);
        }
        else if (!editor.Selection.Contains(item))
        {
            editor.Selection.Replace([item]);
        }

        // The selection calls may have left host pointing at another object; the press state is
        // set only if the same editor is still attached.
        if (!ReferenceEquals(host, editor))
        {
            return;
        }

        // A Control-click that deselects the item leaves the tool Idle, so the drag cannot move an
        // unselected item.
        state = editor.Selection.Contains(item) ? State.PressedOnItem : State.Idle;
        editor.InvalidateOverlay();
    }

    public void PointerMoved(ToolPointer pointer)
    {
        if (host is not { } editor)
        {
            return;
        }

        currentScreen = pointer.Screen;
        // Pressing at (100,100) and moving to (102,102) gives about 2.83 pixels, still a click;
        // (103,101) gives about 3.16 and starts a drag.
        var dragging = Geometry2D.Distance(pointer.Screen, pressScreen) > DragThresholdPixels;
        // Only the Pressed states are promoted. Once a drag starts it stays active even if the
        // pointer returns inside the threshold.
        state = (state, dragging) switch
        {
            (State.PressedOnItem, true) => State.MovingItems,
            (State.PressedOnGrip, true) => State.MovingGrip,
            (State.PressedOnEmpty, true) => State.Selecting,
            _ => state,
        };

        switch (state)
        {
            case State.MovingItems:
                // The selected items are excluded from snapping. The delta is measured from the
                // press point, so each preview carries the total offset, not a step.
                snap = editor.Snapping.Snap(pointer.World, editor.Viewport.Scale, editor.Scene, pressWorld, editor.Selection.Items);
                editor.EditHandler?.MoveItems(editor.Selection.Items.ToArray(), Geometry2D.Delta(pressWorld, snap.Point), EditPhase.Preview);
                break;
            case State.MovingGrip when activeGrip is { } grip:
                // Only the dragged grip's own item is excluded, so the grip can snap to other
                // items.
                snap = editor.Snapping.Snap(pointer.World, editor.Viewport.Scale, editor.Scene, grip.Grip.Position, new HashSet<CanvasItem> { grip.Item });
                editor.EditHandler?.MoveGrip(grip.Item, grip.Grip, snap.Point, EditPhase.Preview);
                break;
            case State.Idle:
                // Hover is updated only while Idle, never during a press or drag.
                hovered = editor.Scene?.Pick(pointer.World, editor.Viewport.PixelsToWorld(PickTolerancePixels * editor.InteractionScale));
                break;
        }
        editor.InvalidateOverlay();
    }

    public void PointerReleased(ToolPointer pointer)
    {
        if (host is not { } editor || pointer.Button != Avalonia.Input.MouseButton.Left)
        {
            return;
        }

        // The drag is copied and the fields reset first, so the switch acts on the drag that just
        // ended while the final redraw already sees Idle.
        var priorState = state;
        var priorGrip = activeGrip;
        var finalSnap = snap;
        state = State.Idle;
        activeGrip = null;
        snap = default;

        switch (priorState)
        {
            case State.MovingItems:
                editor.EditHandler?.MoveItems(editor.Selection.Items.ToArray(), Geometry2D.Delta(pressWorld, finalSnap.Point), EditPhase.Commit);
                break;
            case State.MovingGrip when priorGrip is { } grip:
                editor.EditHandler?.MoveGrip(grip.Item, grip.Grip, finalSnap.Point, EditPhase.Commit);
                break;
            case State.Selecting:
                SelectByWindow(pointer);
                break;
            // A click on empty space with no drag clears the selection unless Shift is held.
            case State.PressedOnEmpty:
                if (!pointer.Modifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
                {
                    editor.Selection.Clear();
                }

                break;
        }
        editor.InvalidateOverlay();
    }

    public bool KeyDown(Avalonia.Input.Key key, Avalonia.Input.KeyModifiers modifiers)
    {
        if (host is not { } editor)
        {
            return false;
        }

        switch (key)
        {
            // This case is listed first, so Escape during a drag only cancels it and keeps the
            // selection; a second Escape clears it.
            case Avalonia.Input.Key.Escape when state is State.MovingItems or State.MovingGrip:
                CancelDrag();
                return true;
            case Avalonia.Input.Key.Escape when editor.Selection.Count > 0:
                editor.Selection.Clear();
                editor.InvalidateOverlay();
                return true;
            case Avalonia.Input.Key.Delete when editor.Selection.Count > 0 && editor.EditHandler is { } handler:
                // The selection is copied to an array before the handler deletes the items and the
                // selection is cleared.
                handler.DeleteItems(editor.Selection.Items.ToArray());
                editor.Selection.Clear();
                editor.InvalidateOverlay();
                return true;
            default:
                return false;
        }
    }

    public void TypedInputCommitted(string text)
    {
    }

    public void DrawOverlay(SKCanvas canvas, Viewing.Viewport viewport)
    {
        if (host == null)
        {
            return;
        }

        // Highlights are drawn in world space so they scale with the model geometry.
        OverlayPainter.InWorld(canvas, viewport, context =>
        {
            // A hovered item that is selected is skipped because it gets the selection highlight.
            // An item whose layer has no scene is skipped too.
            if (hovered is { } h && !host.Selection.Contains(h) && h.Layer?.Scene != null)
            {
                h.DrawHighlight(context, OverlayPainter.HoverHighlight);
            }

            foreach (var item in host.Selection.Items)
            {
                item.DrawHighlight(context, OverlayPainter.SelectionHighlight);
            }
        });

        foreach (var item in host.Selection.Items)
        {
            foreach (var grip in item.GetGrips())
            {
                // The active grip is matched by owning item reference and grip id.
                var active = activeGrip is { } a && ReferenceEquals(a.Item, item) && a.Grip.Id == grip.Id;
                OverlayPainter.DrawGrip(canvas, viewport.ToScreen(grip.Position), grip.Kind, active, host.InteractionScale);
            }
        }

        if (state == State.Selecting)
        {
            DrawSelectionWindow(canvas);
        }
        if (state is State.MovingItems or State.MovingGrip)
        {
            OverlayPainter.DrawSnapMarker(canvas, viewport, snap);
        }
    }

    private void SelectByWindow(ToolPointer pointer)
    {
        // Dragging right to left gives a crossing window; the box is built from the press and
        // release world points.
        var crossing = pointer.Screen.X < pressScreen.X;
        var bounds = Aabb.FromPoints(pressWorld, pointer.World);
        var hits = host!.Scene?.Select(bounds, crossing) ?? new List<CanvasItem>();
        if (pointer.Modifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
        {
            host.Selection.Add(hits);
        }
        else
        {
            host.Selection.Replace(hits);
        }
    }

    private (CanvasItem Item, Grip Grip)? FindGrip(Avalonia.Point screen)
    {
        foreach (var item in host!.Selection.Items)
        {
            foreach (var grip in item.GetGrips())
            {
                // The first grip within the scaled 7-pixel radius wins, in selection order.
                if (Geometry2D.Distance(host.Viewport.ToScreen(grip.Position), screen) <= GripPickPixels * host.InteractionScale)
                {
                    return (item, grip);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resets the drag fields, then sends Cancel: a zero delta for moved items, or the grip's
    /// position recorded at press time for a grip.
    /// </summary>
    private void CancelDrag()
    {
        var editor = host;
        var priorState = state;
        var priorGrip = activeGrip;
        state = State.Idle;
        activeGrip = null;
        snap = default;
        if (editor?.EditHandler is { } handler)
        {
            if (priorState == State.MovingItems)
            {
                handler.MoveItems(editor.Selection.Items.ToArray(), default, EditPhase.Cancel);
            }
            else if (priorState == State.MovingGrip && priorGrip is { } grip)
            {
                handler.MoveGrip(grip.Item, grip.Grip, grip.Grip.Position, EditPhase.Cancel);
            }
        }
        editor?.InvalidateOverlay();
    }

    private void DrawSelectionWindow(SKCanvas canvas)
    {
        var crossing = currentScreen.X < pressScreen.X;
        // Min and Abs give the rectangle a non-negative size whichever way the pointer was
        // dragged.
        var rect = SKRect.Create(
            (float)Math.Min(pressScreen.X, currentScreen.X),
            (float)Math.Min(pressScreen.Y, currentScreen.Y),
            (float)Math.Abs(currentScreen.X - pressScreen.X),
            (float)Math.Abs(currentScreen.Y - pressScreen.Y));
        // Crossing windows are drawn green with a dashed outline, other windows in the accent
        // colour; both have a faint fill.
        var color = crossing ? new SKColor(46, 158, 68) : OverlayPainter.Accent;
        using var fill = new SKPaint { Color = color.WithAlpha(34) };
        using var effect = crossing ? SKPathEffect.CreateDash([5, 3], 0) : null;
        using var stroke = new SKPaint { Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = 1, PathEffect = effect };
        canvas.DrawRect(rect, fill);
        canvas.DrawRect(rect, stroke);
    }
}
