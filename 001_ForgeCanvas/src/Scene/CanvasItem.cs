using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;

namespace ForgeCanvas.Scene;

/// <summary>
/// Base class for everything that lives on the canvas. A scene knows nothing
/// about concrete shapes: every primitive is an item with bounds, drawing,
/// hit testing and an optional state that grips may change. Subclasses must
/// call <see cref="NotifyChanged"/> after every change so that the scene and the
/// view can update the affected region.
/// </summary>
public abstract class CanvasItem
{
    /// <summary>Items smaller than this many device pixels are skipped while drawing.</summary>
    private const double SmallestVisiblePixels = 0.5;

    /// <summary>
    /// Visibility is tracked here so that only a real change raises a repaint.
    /// </summary>
    private bool isVisible = true;

    /// <summary>World-space area covered by the item, exact or conservative.</summary>
    public abstract Aabb Bounds { get; }

    /// <summary>Layer the item belongs to. Set from the outside when it is added.</summary>
    public CanvasLayer? Layer { get; internal set; }

    /// <summary>An invisible item is skipped by rendering and hit testing.</summary>
    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (isVisible != value)
            {
                isVisible = value;
                NotifyChanged();
            }
        }
    }

    /// <summary>If not selectable the item is rendered but never picked by clicks.</summary>
    public bool IsSelectable { get; set; } = true;

    /// <summary>Lets an application tag items with arbitrary data.</summary>
    public object? Tag { get; set; }

    /// <summary>Position inside the layer; larger means drawn on top.</summary>
    internal long Order { get; set; }

    /// <summary>Handle in the scene's spatial index; owned by the scene.</summary>
    internal int IndexHandle { get; set; } = -1;

    public abstract void Render(RenderContext context);

    /// <summary>False when the item would occupy less than half a pixel.</summary>
    public virtual bool IsWorthDrawing(RenderContext context)
    {
        // Size is the larger side of the bounds, so a long thin line is not dropped just because
        // it has zero width.
        if (context.IsPrint)
        {
            // A print always renders everything; culling is a screen optimisation.
            return true;
        }

        var size = Math.Max(Bounds.Width, Bounds.Height);
        // A zero-size item, such as a point, is always drawn so it does not disappear at any zoom.
        return size == 0 || context.OnScreen(size) >= SmallestVisiblePixels;
    }

    /// <summary>Picking at <paramref name="world"/>; <paramref name="tolerance"/> is in world units.</summary>
    public virtual bool HitTest(Point world, double tolerance)
    {
        // A conservative default: the bounding box. Shapes with a precise outline
        // override this with segment or interior tests.
        return Bounds.Inflate(tolerance).Contains(world);
    }

    /// <summary>Drag-selection rule: the whole item lies inside the rectangle.</summary>
    public virtual bool IsInside(Aabb area) => area.Contains(Bounds);

    /// <summary>Crossing-selection rule: the item enters the rectangle at all.</summary>
    public virtual bool Crosses(Aabb area) => Bounds.Overlaps(area);

    /// <summary>
    /// No grips by default, so the item cannot be reshaped by dragging.
    /// </summary>
    public virtual IEnumerable<Grip> GetGrips() => [];

    public virtual void CollectSnapTargets(SnapTargets targets)
    {
    }

    /// <summary>Draws the selection highlight. Override for a precise outline.</summary>
    public virtual void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        context.Canvas.DrawRect(SceneRenderer.ToSkRect(Bounds), context.Stroke(highlight));
    }

    /// <summary>
    /// Nothing happens until the item is on a layer that is on a scene; changes before that are
    /// picked up when the scene indexes the item.
    /// </summary>
    protected void NotifyChanged()
    {
        // Callers must change the state before calling this, because the scene reads the new
        // Bounds here.
        Layer?.Scene?.OnItemChanged(this);
    }
}
