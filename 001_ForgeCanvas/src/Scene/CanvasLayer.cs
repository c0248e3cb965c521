namespace ForgeCanvas.Scene;

/// <summary>
/// Groups CAD-style items together with their visibility and editability state.
/// Visibility and editability belong to the layer and are inherited by its items.
/// </summary>
public sealed class CanvasLayer
{
    private readonly List<CanvasItem> items = new();
    private bool isVisible = true;
    private bool isLocked;

    public CanvasLayer(string name)
    {
        Name = name;
    }

    public string Name { get; set; }

    /// <summary>The scene this layer belongs to; set when it is added.</summary>
    public CanvasScene? Scene { get; internal set; }

    public IReadOnlyList<CanvasItem> Items => items;

    /// <summary>A hidden layer neither draws its items nor picks them.</summary>
    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (isVisible != value)
            {
                isVisible = value;
                Scene?.OnLayerAppearanceChanged(this);
            }
        }
    }

    /// <summary>A locked layer keeps drawing its items, but they cannot be picked.</summary>
    public bool IsLocked
    {
        get => isLocked;
        set
        {
            if (isLocked != value)
            {
                isLocked = value;
                Scene?.OnLayerAppearanceChanged(this);
            }
        }
    }

    /// <summary>Position among the scene's layers; larger means drawn on top.</summary>
    internal int ZIndex { get; set; }

    public void Add(CanvasItem item)
    {
        Attach(item);
        // Orders only grow on append, so the new item lands on top without renumbering the whole
        // layer.
        item.Order = items.Count == 0 ? 0 : items[^1].Order + 1;
        items.Add(item);
        Scene?.OnItemAdded(item);
    }

    public void AddRange(IEnumerable<CanvasItem> newItems)
    {
        // The using statement accepts a null scope, so a layer with no scene just adds without
        // batching.
        using (Scene?.DeferChanges())
        {
            foreach (var item in newItems)
            {
                Add(item);
            }
        }
    }

    public void Insert(int index, CanvasItem item)
    {
        Attach(item);
        items.Insert(index, item);
        Renumber();
        Scene?.OnItemAdded(item);
    }

    public bool Remove(CanvasItem item)
    {
        // The owner check comes first so an item from another layer with an equal list entry is
        // never removed here.
        if (!ReferenceEquals(item.Layer, this) || !items.Remove(item))
        {
            return false;
        }

        // The scene is told before Layer is cleared, while the item's index handle is still valid.
        Scene?.OnItemRemoved(item);
        item.Layer = null;
        return true;
    }

    public void Clear()
    {
        using (Scene?.DeferChanges())
        {
            // Iterating a copy because Remove changes the list during the loop.
            foreach (var item in items.ToArray())
            {
                Remove(item);
            }
        }
    }

    /// <summary>Draws the item above all the others of its layer.</summary>
    public void BringToFront(CanvasItem item) => Move(item, items.Count - 1);

    /// <summary>Draws the item below all the others of its layer.</summary>
    public void SendToBack(CanvasItem item) => Move(item, 0);

    /// <summary>
    /// Index is the final position after removal, so Count - 1 is the last slot.
    /// </summary>
    private void Move(CanvasItem item, int index)
    {
        if (!ReferenceEquals(item.Layer, this))
        {
            throw new ArgumentException("The item belongs to another layer.", nameof(item));
        }

        items.Remove(item);
        items.Insert(index, item);
        Renumber();
        // Reported as an item change because the drawing order changes inside its bounds.
        Scene?.OnItemChanged(item);
    }

    /// <summary>
    /// An item belongs to at most one layer; adding it twice would break index handles.
    /// </summary>
    private void Attach(CanvasItem item)
    {
        if (item.Layer is not null)
        {
            throw new InvalidOperationException("The item is already on a layer; remove it first.");
        }

        item.Layer = this;
    }

    private void Renumber()
    {
        for (var index = 0; index < items.Count; index++)
        {
            items[index].Order = index;
        }
    }
}
