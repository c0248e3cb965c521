using System.IO.Compression;
using System.Text.Json.Serialization;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// Quantity and each material Amount are held as unparsed strings. LayerLimits may be omitted and
/// then stays null.
/// </summary>
internal sealed record WorkDto(
    string Code,
    string Name,
    string Unit,
    Stage Stage,
    WorkScope Scope,
    string Quantity,
    List<RoomType> RoomTypes,
    List<MaterialUseDto> Materials,
    LayerLimits? LayerLimits = null);

internal sealed record MaterialUseDto(
    string Material,
    string Amount,
    string Source,
    bool? Cut = null);

/// <summary>A door, joined to the wall that carries it and the two rooms
/// it connects.</summary>
public sealed record PlanDoor(
    Opening Opening,
    Wall Wall,
    Room? Left,
    Room? Right)
{
    public (Vec2, Vec2)? LeftFront { get; init; }
    public (Vec2, Vec2)? RightFront { get; init; }

    /// <summary>The operable panel stands on the hinge side.</summary>
    public Room? SwingSide => Opening.SwingsLeft ? Left ?? Right : Right ?? Left;
    /// <summary>
    /// Each side falls back to the other room when its own is null, so a door with only one room
    /// returns that room from both SwingSide and FarSide. Both are null only when Left and Right
    /// are null.
    /// </summary>
    public Room? FarSide => Opening.SwingsLeft ? Right ?? Left : Left ?? Right;
}
