using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>
/// The point a snap resolver settled on, alongside the <see cref="SnapKind"/> that produced
/// it and, optionally, the point it was tracked from.
/// </summary>
public readonly record struct SnapResult(
    Point Point,
    SnapKind Kind,
    Point? TrackingFrom = null)
{
    /// <summary><see langword="true"/> when <see cref="Kind"/> is anything but
    /// <see cref="SnapKind.None"/>.</summary>
    public bool IsSnapped => Kind != SnapKind.None;
}
