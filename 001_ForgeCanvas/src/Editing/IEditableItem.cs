using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>An item the direct edits can move, reshape by its grips and put back to a captured state.</summary>
public interface IEditableItem
{
    /// <summary>An opaque snapshot that <see cref="RestoreState"/> accepts.</summary>
    object CaptureState();

    void RestoreState(object state);

    void MoveBy(Vector offset);

    void MoveGrip(Grip grip, Point position);
}
