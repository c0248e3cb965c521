using System.Text.Json.Serialization;

using ZenriZo.Domain.Geometry;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Optional members default to null or false, so records written before those fields existed still
/// deserialize.
/// </summary>
internal sealed record WallFinishDto(
	string LowerFinish,
	decimal LowerHeight,
	List<WallSectionDto> Sections,
	WallpaperDto Wallpaper,
	TilingDto? FloorLayout = null,
	TilingDto? WallTiles = null,
	List<FloorZoneDto>? FloorZones = null,
	bool WithFloorJointProfile = false,
	List<CeilingZoneDto>? CeilingZones = null);

/// <summary>
/// A ceiling covering area, inverse to
/// <see cref="FloorZoneDto"/> — exactly as the model half is
/// inverse to <c>FloorZone</c>. The covering inset and the
/// plan height are not persisted: they live once, on the room.
/// </summary>
internal sealed record CeilingZoneDto(
	Guid Id,
	string Name,
	string Finish,
	decimal Height,
	string EdgeFinish,
	List<PointDto> Outline);

/// <summary>
/// A null layout means the zone carries no covering layout of its own.
/// </summary>
internal sealed record FloorZoneDto(
	Guid Id,
	string Name,
	string Finish,
	List<PointDto> Outline,
	TilingDto? Layout);

/// <summary>
/// Start, End, Bottom and Top are stored as decimals.
/// </summary>
internal sealed record WallSectionDto(
	Guid Id,
	Guid Wall,
	WallSide Side,
	string Finish,
	decimal Start,
	decimal End,
	decimal Bottom,
	decimal Top,
	TilingDto? Tiles = null);
