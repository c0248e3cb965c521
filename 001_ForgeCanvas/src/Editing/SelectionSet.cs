using System;
using System.Collections.Generic;
using System.Linq;
using ForgeCanvas.Scene;

namespace ForgeCanvas.Editing;

/// <summary>
/// The current selection within a <see cref="CanvasScene"/>. Holds a strong reference to
/// whatever is selected, so callers are expected to call <see cref="RemoveDetached"/> after
/// any scene structure change so a long-lived selection can't outlive a deleted item.
/// </summary>
public sealed class SelectionSet
{
    private readonly HashSet<CanvasItem> items = new();

    public IReadOnlySet<CanvasItem> Items => items;
    public int Count => items.Count;
    public event EventHandler? Changed;

    public bool Contains(CanvasItem item) => items.Contains(item);

    public void Replace(IEnumerable<CanvasItem> newItems)
    {
        // Materialized before clearing, so newItems may be a query over this selection itself.
        var next = newItems.ToHashSet();
        // Same members in any order count as no change and raise no event.
        if (items.SetEquals(next)) return;
        items.Clear();
        items.UnionWith(next);
        OnChanged();
    }

    public void Add(IEnumerable<CanvasItem> newItems)
    {
        // A count comparison detects change, so already-present or duplicate items raise nothing.
        var countBefore = items.Count;
        items.UnionWith(newItems);
        if (items.Count != countBefore) OnChanged();
    }

    public void Toggle(CanvasItem item)
    {
        // Membership always flips, so Changed is always raised.
        if (!items.Remove(item)) items.Add(item);
        OnChanged();
    }

    public void Remove(IEnumerable<CanvasItem> removed)
    {
        var countBefore = items.Count;
        items.ExceptWith(removed);
        if (items.Count != countBefore) OnChanged();
    }

    public void Clear()
    {
        if (items.Count == 0) return;
        items.Clear();
        OnChanged();
    }

    /// <summary>Drops any selected item that has since been removed from its scene.</summary>
    public void RemoveDetached()
        => Remove(items.Where(item => item.Layer?.Scene is null).ToArray());

    /// <summary>
    /// Handlers run synchronously, after the set is updated.
    /// </summary>
    private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
}
