using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Window finish that belongs to the opening: whether a sill board is fitted under the window and
/// whether it gets a drip edge. Both are on by default.
/// </summary>
public sealed record WindowFinish(bool SillBoard, bool Drip)
{
    /// <summary>
    /// Default finish for a new window: sill board fitted with a drip edge. Shared static instance,
    /// so a change here changes every window that takes the default.
    /// </summary>
    public static readonly WindowFinish Typical = new(true, true);
}

/// <summary>
/// Door casing: which sides get trim, and the depth of the door frame the trim lands on.
/// </summary>
public sealed record DoorFinish(DoorTrimSides Trim, Length FrameDepth)
{
    /// <summary>
    /// Default door casing: trim on both sides over a 70 mm frame. For a 100 mm wall,
    /// ExtensionWidth gives 30 mm; for walls up to 70 mm thick it gives zero.
    /// </summary>
    public static readonly DoorFinish Typical = new(DoorTrimSides.Both, Length.Mm(70m));

    /// <summary>
    /// Jamb extension width: wall thickness minus the frame depth, never less than zero.
    /// </summary>
    public Length ExtensionWidth(Length wallThickness) =>
        Length.Max(Length.Zero, wallThickness - FrameDepth);
}
