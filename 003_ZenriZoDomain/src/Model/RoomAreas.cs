using System.Collections.Generic;
using System.Collections.Immutable;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Area and volume helpers for rooms.
/// </summary>
public static class RoomAreas
{
	/// <summary>
	/// Share of the enclosed floor area counted in the room's total surface.
	/// Rooms not listed count in full; balconies and loggias only partially.
	/// </summary>
	public static readonly ImmutableDictionary<RoomType, decimal> TotalAreaFactors =
		ImmutableDictionary.CreateRange(new[]
		{
			KeyValuePair.Create(RoomType.Balcony, 0.3m),
			KeyValuePair.Create(RoomType.Loggia, 0.5m),
		});

	/// <summary>
	/// True only for living rooms and bedrooms; every other type, outdoor ones included, is not
	/// living space.
	/// </summary>
	public static bool IsLiving(RoomType type)
		=> type is RoomType.Living or RoomType.Bedroom;

	/// <summary>
	/// Balconies and loggias are exactly the types given a reduced factor in TotalAreaFactors.
	/// </summary>
	public static bool IsOutdoor(RoomType type)
		=> type is RoomType.Balcony or RoomType.Loggia;

	/// <summary>
	/// Types absent from TotalAreaFactors count in full, so 20 m^2 of loggia adds 10 m^2 and 20 m^2
	/// of balcony adds 6 m^2.
	/// </summary>
	public static decimal TotalAreaFactor(RoomType type)
		=> TotalAreaFactors.GetValueOrDefault(type, 1m);

	/// <summary>
	/// Air volume of <paramref name="area"/> at the room's ceiling height (its
	/// own, else <paramref name="floorCeiling"/>), in m^3.
	/// </summary>
	public static decimal VolumeCubicMetres(Area area, Room? room, Length floorCeiling)
		=> area.SquareMetres
			* (room?.CeilingHeight ?? floorCeiling).In(LengthUnit.Metre);
}
