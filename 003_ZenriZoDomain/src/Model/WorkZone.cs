using System.Collections.Immutable;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A slice of one wall face in wall-local coordinates. Start and End run along the wall, and Bottom
/// and Top measure height.
/// </summary>
public sealed record WallZoneFace(
    WallId Wall,
    Geometry.WallSide Side,
    Length Start,
    Length End,
    Length Bottom,
    Length Top);

/// <summary>
/// A finishable zone of the home: a wall face slice measured in wall-local
/// run/height coordinates, or (when <see cref="Face"/> is null) a plan region
/// given directly as an outline in project millimetres.
/// </summary>
public sealed record WorkZone(
    Guid Id,
    string Name,
    WorkZoneKind Kind,
    FinishSurface Surface,
    string Code,
    ImmutableArray<PlanPoint> Outline)
{
    /// <summary>
    /// When this is null the zone is a plan region, and Outline alone gives its shape in project
    /// millimetres.
    /// </summary>
    public WallZoneFace? Face { get; init; }

    /// <summary>Wall thickness of a layer zone; null for plan regions.</summary>
    public Length? Thickness { get; init; }

    /// <summary>
    /// For layer zones: the vertical extent of the layer's wall plan polygon,
    /// which covers hosted openings. The take-off subtracts doors and windows
    /// only below this point; above it they are open head-height waste.
    /// </summary>
    public Length WallUpturn { get; init; }
}
