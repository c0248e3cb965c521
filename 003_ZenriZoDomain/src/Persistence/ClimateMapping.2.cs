/*
 * Checks a decoded room climate and throws a corruption error when its parameters are invalid or
 * when any floor heating zone has a bad outline.
 */
namespace ZenriZo.Domain.Persistence;

using NetTopologySuite.Geometries;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

// Mappings for the room climate; an absent climate decodes as is.
internal static class ClimateMapping
{
	public static RoomClimate Read(RoomClimate climate)
	{
		if (climate is not null)
			Validate(climate);
		return climate;
	}

	public static void Validate(RoomClimate climate)
	{
		if (!climate.IsValid)
			throw new ProjectFileException(ProjectFileError.Corrupted, "Climate design parameters are invalid.");
		foreach (var zone in climate.FloorHeating)
		{
			var polygon = RoughLayout.Polygon(zone.Outline);
			// NetTopologySuite's IsValid rejects malformed rings such as self-intersecting ones,
			// and the area check also rejects outlines smaller than 1.0 square units.
			if (!polygon.IsValid || polygon.Area < 1.0)
				throw new ProjectFileException(ProjectFileError.Corrupted, "Floor heating outline is invalid.");
		}
	}
}
