using Avalonia;
using ForgeCanvas.Geometry;

namespace ForgeCanvas.Scene;

/// <summary>Raised when a modification changes the drawing within this area.</summary>
public sealed class SceneChangedEventArgs : EventArgs
{
    public SceneChangedEventArgs(Aabb region)
    {
        Region = region;
    }

    public Aabb Region { get; }
}

/// <summary>
/// The drawing: ordered layers of items plus a spatial index that makes hit
/// testing and drag selection fast even with many thousands of items. Every
/// change is reported as the affected region so that a view can repaint
/// exactly the damaged part of the screen.
/// </summary>
public sealed class CanvasScene
{
    public event EventHandler<SceneChangedEventArgs>? Changed;

    private readonly List<CanvasLayer> layers = new();
    private readonly AabbTree<CanvasItem> index = new();
    private int deferDepth;
    /// <summary>
    /// Union of every region raised while changes are deferred; emptied once the outermost scope
    /// ends.
    /// </summary>
    private Aabb deferredRegion = Aabb.Empty;

    public IReadOnlyList<CanvasLayer> Layers => layers;

    public int ItemCount => index.Count;

    public Aabb Bounds => index.Bounds;

    public CanvasLayer AddLayer(string name) => InsertLayer(layers.Count, new CanvasLayer(name));

    /// <summary>
    /// Items already on the layer are indexed here, since Add only told the scene about them if one
    /// was attached.
    /// </summary>
    public CanvasLayer InsertLayer(int position, CanvasLayer layer)
    {
        if (layer.Scene is not null)
        {
            throw new InvalidOperationException("The layer already belongs to a scene.");
        }

        layers.Insert(position, layer);
        layer.Scene = this;
        RenumberLayers();

        var added = Aabb.Empty;
        foreach (var item in layer.Items)
        {
            item.IndexHandle = index.Insert(item, item.Bounds);
            added = added.Union(item.Bounds);
        }

        Raise(added);
        return layer;
    }

    public void RemoveLayer(CanvasLayer layer)
    {
        if (!ReferenceEquals(layer.Scene, this))
        {
            return;
        }

        var removed = Aabb.Empty;
        foreach (var item in layer.Items)
        {
            // The indexed box is used rather than the current bounds, since it is what was last
            // drawn.
            removed = removed.Union(index.GetBox(item.IndexHandle));
            index.Remove(item.IndexHandle);
            item.IndexHandle = -1;
        }

        layers.Remove(layer);
        layer.Scene = null;
        RenumberLayers();
        Raise(removed);
    }

    public void MoveLayer(CanvasLayer layer, int position)
    {
        if (!ReferenceEquals(layer.Scene, this))
        {
            throw new ArgumentException("The layer belongs to another scene.", nameof(layer));
        }

        layers.Remove(layer);
        layers.Insert(position, layer);
        RenumberLayers();
        // Order changes affect any overlap, so the whole scene's bounds is repainted.
        Raise(Bounds);
    }

    /// <summary>Collects every item (visible or not) whose bounds touch <paramref name="area"/>.</summary>
    public void Query(Aabb area, List<CanvasItem> results)
    {
        index.Query(area, results);
    }

    /// <summary>
    /// Collects the items to draw for one frame, ordered from the bottom
    /// layer to the top. Hidden layers and items are excluded.
    /// </summary>
    public void CollectDrawList(Aabb area, List<CanvasItem> results)
    {
        results.Clear();
        // The callback returns true to keep the query going over every hit.
        index.Query(area, item =>
        {
            if (item.IsVisible && item.Layer is { IsVisible: true } layer)
            {
                results.Add(item);
            }

            return true;
        });

        // The index returns items in no drawing order, so they are sorted by layer, then by order
        // within the layer.
        results.Sort((a, b) =>
        {
            var byLayer = a.Layer!.ZIndex.CompareTo(b.Layer!.ZIndex);
            return byLayer != 0 ? byLayer : a.Order.CompareTo(b.Order);
        });
    }

    /// <summary>The topmost pickable item within <paramref name="tolerance"/> of <paramref name="world"/>.</summary>
    public CanvasItem? Pick(Point world, double tolerance)
    {
        CanvasItem? best = null;
        // The query box is widened by the tolerance so items just outside the point are still
        // tested.
        index.Query(Aabb.FromPoint(world).Inflate(tolerance), item =>
        {
            // Every candidate is visited and only the topmost hit is kept, matching what the user
            // sees on top.
            if (IsPickable(item) && item.HitTest(world, tolerance)
                && (best is null || IsAbove(item, best)))
            {
                best = item;
            }

            return true;
        });

        return best;
    }

    /// <summary>
    /// Items for drag selection: fully inside the rectangle, or also merely
    /// crossing it when <paramref name="crossing"/> is set.
    /// </summary>
    public List<CanvasItem> Select(Aabb area, bool crossing)
    {
        var selected = new List<CanvasItem>();
        index.Query(area, item =>
        {
            if (IsPickable(item) && (crossing ? item.Crosses(area) : item.IsInside(area)))
            {
                selected.Add(item);
            }

            return true;
        });

        return selected;
    }

    /// <summary>Batches several modifications into one <see cref="Changed"/> event.</summary>
    public IDisposable DeferChanges()
    {
        // Scopes nest; only the outermost Dispose raises the single combined event.
        deferDepth++;
        return new DeferScope(this);
    }

    internal void OnItemAdded(CanvasItem item)
    {
        item.IndexHandle = index.Insert(item, item.Bounds);
        Raise(item.Bounds);
    }

    internal void OnItemRemoved(CanvasItem item)
    {
        var removed = index.GetBox(item.IndexHandle);
        index.Remove(item.IndexHandle);
        item.IndexHandle = -1;
        Raise(removed);
    }

    internal void OnItemChanged(CanvasItem item)
    {
        // The old indexed box and the new bounds are joined so both the vacated and the newly
        // covered area repaint.
        var before = index.GetBox(item.IndexHandle);
        var now = item.Bounds;
        index.Update(item.IndexHandle, now);
        Raise(before.Union(now));
    }

    internal void OnLayerAppearanceChanged(CanvasLayer layer)
    {
        var region = Aabb.Empty;
        foreach (var item in layer.Items)
        {
            region = region.Union(item.Bounds);
        }

        Raise(region);
    }

    private static bool IsPickable(CanvasItem item) =>
        item.IsVisible && item.IsSelectable
        && item.Layer is { IsVisible: true, IsLocked: false };

    private static bool IsAbove(CanvasItem candidate, CanvasItem current)
    {
        var byLayer = candidate.Layer!.ZIndex.CompareTo(current.Layer!.ZIndex);
        return byLayer != 0 ? byLayer > 0 : candidate.Order > current.Order;
    }

    private void RenumberLayers()
    {
        for (var index = 0; index < layers.Count; index++)
        {
            layers[index].ZIndex = index;
        }
    }

    private void Raise(Aabb region)
    {
        if (deferDepth > 0)
        {
            deferredRegion = deferredRegion.Union(region);
            return;
        }

        Changed?.Invoke(this, new SceneChangedEventArgs(region));
    }

    private void EndDefer()
    {
        // Inner scopes and batches that changed nothing raise no event.
        if (--deferDepth > 0 || deferredRegion.IsEmpty)
        {
            return;
        }

        var region = deferredRegion;
        deferredRegion = Aabb.Empty;
        Changed?.Invoke(this, new SceneChangedEventArgs(region));
    }

    private sealed class DeferScope : IDisposable
    {
        private CanvasScene? scene;

        public DeferScope(CanvasScene scene)
        {
            this.scene = scene;
        }

        public void Dispose()
        {
            // Clearing the field makes a second Dispose a no-op, so the depth is never decremented
            // twice.
            if (scene is { } owner)
            {
                scene = null;
                owner.EndDefer();
            }
        }
    }
}
