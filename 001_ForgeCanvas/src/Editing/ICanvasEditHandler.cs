using ForgeCanvas.Scene;
using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>
/// Application-pluggable direct editing contract. The default implementation
/// (<see cref="DirectEditHandler"/>) edits items in place and records each
/// operation in the command history; an application may substitute its own
/// handler.
/// </summary>
public interface ICanvasEditHandler
{
    /// <summary>Moves a set of items by a translation.</summary>
    void MoveItems(IReadOnlyCollection<CanvasItem> items, Vector offset, EditPhase phase);

    /// <summary>Moves a grip of an item to a position.</summary>
    void MoveGrip(CanvasItem item, Grip grip, Point position, EditPhase phase);

    /// <summary>Deletes a set of items from their layer.</summary>
    void DeleteItems(IReadOnlyCollection<CanvasItem> items);

    /// <summary>Removes the point corresponding to a vertex grip (optional operation).</summary>
    void RemoveVertex(CanvasItem item, Grip grip) { }
}
