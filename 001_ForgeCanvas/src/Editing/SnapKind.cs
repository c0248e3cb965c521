namespace ForgeCanvas.Editing;

/// <summary>What a snapped point was found on.</summary>
public enum SnapKind
{
    None,
    Endpoint,
    Midpoint,
    Center,
    Node,
    Intersection,
    Perpendicular,
    Nearest,
    Grid,
    Ortho,
    Polar,
}

/// <summary>The snaps <see cref="SnapEngine"/> looks for.</summary>
[Flags]
public enum SnapModes
{
    Endpoint = 1,
    Intersection = 2,
    Midpoint = 4,
    Center = 8,
    Perpendicular = 16,
    Nearest = 32,
    Grid = 64,

    /// <summary>Every snap to an item's geometry.</summary>
    Objects = Endpoint | Intersection | Midpoint | Center | Perpendicular | Nearest,
}
