using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>A hole in a wall: door or window. Offset and size along the ordering line.</summary>
public sealed record Opening(
    OpeningId Id,
    WallId Wall,
    OpeningKind Kind,
    /// <summary>Distance from the wall's base-line start to the opening center.</summary>
    Length CenterOffset,
    Length Width,
    /// <summary>Opening height.</summary>
    Length Height,
    Length SillHeight,
    ElementStatus Status,
    /// <summary>Door: hinge at the opening's far end (right) instead of the near end (left).</summary>
    bool HingeAtEnd = false,
    /// <summary>Door: the leaf swings to the left (in + direction of the wall).</summary>
    bool SwingsLeft = false,
    /// <summary>Niche depth (toward +depth); 0 for a normal opening through.</summary>
    Length NicheDepth = default,
    /// <summary>Niche opens towards the left (in + direction) instead of the right.</summary>
    bool NicheOnLeft = false)
{
    /// <summary>Whether the opening goes through the wall (niches do not).</summary>
    public bool GoesThrough => Kind != OpeningKind.Niche;

    /// <summary>Window frame build-up: jambs/sill as base-wall/plaster splits.</summary>
    public WindowFinish Window { get; init; } = WindowFinish.Typical;

    /// <summary>Door leaves with jamb, decorative trim and optional gap to the wall.</summary>
    public DoorFinish Door { get; init; } = DoorFinish.Typical;

    /// <summary>
    /// Near edge of the opening along the wall, measured from the base-line start; e.g. center 1200
    /// and width 900 give start 750. Together with End it spans exactly Width, so the opening is
    /// assumed to sit symmetrically about CenterOffset.
    /// </summary>
    public Length Start => CenterOffset - Width / 2;
    /// <summary>
    /// Far edge along the wall; with center 1200 and width 900 this is 1650. HingeAtEnd refers to
    /// this end, while the default hinge sits at Start.
    /// </summary>
    public Length End => CenterOffset + Width / 2;
}
