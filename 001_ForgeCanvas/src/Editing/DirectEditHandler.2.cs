using ForgeCanvas.Scene;

namespace ForgeCanvas.Editing;

/// <summary>The built-in direct manipulation edit handler.
/// Drag interactions are recorded for undo when the gesture ends; every edit goes through
/// <see cref="CommandHistory"/>.</summary>
public sealed class DirectEditHandler : ICanvasEditHandler
{
    public DirectEditHandler(CommandHistory history) => History = history;

    public CommandHistory History { get; }

    // Direct interactions apply changes live; the starting state of the gesture is captured
    // on its first step and one DelegateCommand is recorded when it ends.
    private Dictionary<IEditableItem, object>? dragStart;

    public void MoveItems(IReadOnlyCollection<CanvasItem> items, Avalonia.Vector offset, EditPhase phase)
    {
        var editable = items.OfType<IEditableItem>().ToArray();
        Drag(editable, phase, "Move", () =>
        {
            foreach (var item in editable)
                item.MoveBy(offset);
        });
    }

    public void MoveGrip(CanvasItem item, Grip grip, Avalonia.Point position, EditPhase phase)
    {
        if (item is not IEditableItem editable) return;
        Drag([editable], phase, "Edit point", () => editable.MoveGrip(grip, position));
    }

    public void AddItems(CanvasLayer layer, IReadOnlyCollection<CanvasItem> items, string description = "Add")
    {
        // Same apply for execute and redo, inverse for undo: no captured state required.
        History.Execute(new DelegateCommand(
            description,
            () => layer.AddRange(items),
            () =>
            {
                foreach (var item in items)
                    layer.Remove(item);
            }));
    }

    public void DeleteItems(IReadOnlyCollection<CanvasItem> items)
    {
        // Capture removal sites up front; restore returns items to their original layer/index
        // so redo (through the history) remains pure.
        var removed = items
            .Where(item => item.Layer is not null)
            .Select(item => (Item: item, Layer: item.Layer!, Index: IndexOf(item)))
            .ToArray();

        History.Execute(new DelegateCommand(
            "Delete",
            () =>
            {
                foreach (var (item, layer, _) in removed)
                    layer.Remove(item);
            },
            () =>
            {
                // Reinsert in ascending original index so earlier items occupy their slots before
                // later ones; the index is clamped because the layer may have shrunk since the
                // delete.
                foreach (var (item, layer, index) in removed.OrderBy(entry => entry.Index))
                    layer.Insert(Math.Min(index, layer.Items.Count), item);
            }));
    }

    private void Drag(IEditableItem[] items, EditPhase phase, string description, Action apply)
    {
        // The first call of a gesture, whatever its phase, captures the starting state; later
        // calls reuse it until the gesture ends or is cancelled, so the item set is fixed by the
        // first call.
        dragStart ??= items.ToDictionary(item => item, item => item.CaptureState());

        // Re-apply from the gesture's starting state so every update is a pure, idempotent step.
        foreach (var (item, state) in dragStart)
            item.RestoreState(state);

        if (phase == EditPhase.Cancel)
        {
            // Items were already reset to the starting state above, so cancelling leaves nothing
            // to undo.
            dragStart = null;
            return;
        }

        apply();
        // Updates stay live without recording; only the ending phase records a command.
        if (phase == EditPhase.Update) return;

        var before = dragStart;
        // The end state is captured after apply, so redo restores the final positions instead of
        // replaying the offset.
        var after = before.Keys.ToDictionary(item => item, item => item.CaptureState());
        dragStart = null;

        // Record rather than Execute: the change is already applied on the canvas.
        History.Record(new DelegateCommand(
            description,
            () => Restore(after),
            () => Restore(before)));
    }

    private static void Restore(Dictionary<IEditableItem, object> states)
    {
        foreach (var (item, state) in states)
            item.RestoreState(state);
    }

    private static int IndexOf(CanvasItem item)
    {
        var items = item.Layer!.Items;
        for (var i = 0; i < items.Count; i++)
            if (ReferenceEquals(items[i], item))
                return i;
        // Returning Count means an item not found is restored at the end of its layer.
        return items.Count;
    }
}
