/*
 * Applies direct user edits to canvas items and turns each into an undoable step in the shared
 * CommandHistory. Moves and grip edits go through Drag, which snapshots item states on the first
 * call of a gesture and replays every later call from that snapshot, so the offset or position
 * passed is measured from the gesture's start. Additions and deletions are run through
 * History.Execute, while vertex removal is applied first and then only recorded.
 */
using ForgeCanvas.Scene;
using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>
/// Default direct editing handler: translations, geometric grip edits,
/// deletions, additions and vertex removal, recorded in the history.
/// </summary>
public sealed class DirectEditHandler : ICanvasEditHandler
{
    /// <summary>
    /// Start-state snapshots of the gesture in progress, null between gestures; its keys are fixed
    /// by the gesture's first call, so items passed on later calls are never snapshotted.
    /// </summary>
    private Dictionary<IEditableItem, object>? dragStart;

    public DirectEditHandler(CommandHistory history) => this.History = history;

    /// <summary>History receiving the edit commands.</summary>
    public CommandHistory History { get; }

    /// <inheritdoc />
    public void MoveItems(IReadOnlyCollection<CanvasItem> items, Vector offset, EditPhase phase)
    {
        // Items that are not IEditableItem are skipped without notice.
        var editable = items.OfType<IEditableItem>().ToArray();
        this.Drag(editable, phase, "Move", () =>
        {
            foreach (var item in editable)
            {
                item.MoveBy(offset);
            }
        });
    }

    /// <inheritdoc />
    public void MoveGrip(CanvasItem item, Grip grip, Point position, EditPhase phase)
    {
        if (item is not IEditableItem editable)
        {
            return;
        }
        this.Drag(new[] { editable }, phase, "Edit point", () => editable.MoveGrip(grip, position));
    }

    /// <inheritdoc />
    public void RemoveVertex(CanvasItem item, Grip grip)
    {
        if (item is PolylineItem polyline && grip.Kind == GripKind.Vertex)
        {
            var before = polyline.CaptureState();
            // Only a successful removal is recorded; redo and undo restore whole before/after
            // snapshots instead of repeating the removal.
            if (polyline.RemoveVertex(grip.Id))
            {
                var after = polyline.CaptureState();
                // Record rather than Execute, since the vertex is already gone and must not be
                // removed twice.
                this.History.Record(new DelegateCommand("Remove vertex",
                    () => polyline.RestoreState(after),
                    () => polyline.RestoreState(before)));
            }
        }
    }

    /// <summary>Adds a set of items to a layer and records the addition in the history.</summary>
    public void AddItems(CanvasLayer layer, IReadOnlyCollection<CanvasItem> items, string description = "Add")
        => this.History.Execute(new DelegateCommand(description, () => layer.AddRange(items), () =>
        {
            foreach (var item in items)
            {
                layer.Remove(item);
            }
        }));

    /// <inheritdoc />
    public void DeleteItems(IReadOnlyCollection<CanvasItem> items)
    {
        // Items with no layer are left out, and each index is read before anything is removed.
        var removed = items.Where(item => item.Layer is not null)
            .Select(item => (item, layer: item.Layer!, index: IndexOf(item))).ToArray();
        this.History.Execute(new DelegateCommand("Delete",
            () =>
            {
                foreach (var (item, layer, _) in removed)
                {
                    layer.Remove(item);
                }
            },
            () =>
            {
                // Reinserting in ascending original index fills lower slots first, so items at 2
                // and 5 land back at 2 and 5; Math.Min clamps if the layer has since shrunk.
                foreach (var (item, layer, index) in removed.OrderBy(entry => entry.index))
                {
                    layer.Insert(Math.Min(index, layer.Items.Count), item);
                }
            }));
    }

    private void Drag(IEditableItem[] items, EditPhase phase, string description, Action apply)
    {
        this.dragStart ??= items.ToDictionary(item => item, item => item.CaptureState());
        // Previews are always applied starting from the start state.
        foreach (var (item, state) in this.dragStart)
        {
            item.RestoreState(state);
        }
        // Cancel leaves items at their start state and records nothing.
        if (phase == EditPhase.Cancel)
        {
            this.dragStart = null;
            return;
        }
        apply();
        // Every phase other than Preview and Cancel commits the gesture.
        if (phase == EditPhase.Preview)
        {
            return;
        }
        var before = this.dragStart;
        var after = before.Keys.ToDictionary(item => item, item => item.CaptureState());
        this.dragStart = null;
        this.History.Record(new DelegateCommand(description,
            () => Restore(after), () => Restore(before)));
    }

    private static void Restore(Dictionary<IEditableItem, object> states)
    {
        foreach (var (item, state) in states)
        {
            item.RestoreState(state);
        }
    }

    private static int IndexOf(CanvasItem item)
    {
        var items = item.Layer!.Items;
        for (var i = 0; i < items.Count; i++)
        {
            if (ReferenceEquals(items[i], item))
            {
                return i;
            }
        }
        // An item not found yields Count, so undo appends it at the end.
        return items.Count;
    }
}
