/*
 * Validates room climate data read from a project file. Read passes null through and otherwise
 * calls Validate, which checks the climate's own IsValid flag and then turns each floor heating
 * outline into a NetTopologySuite polygon; any failure raises a corrupted-file error.
 */
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Model;
namespace ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Geometry;

internal static class ClimateMapping
{
    public static RoomClimate? Read(RoomClimate? climate)
    {
        if (climate is not null) Validate(climate);
        return climate;
    }
    public static void Validate(RoomClimate climate)
    {
        if (!climate.IsValid) throw new ProjectFileException(
            ProjectFileError.Corrupted, "Climate design parameters are invalid.");
        foreach (var zone in climate.FloorHeating)
        {
            Polygon polygon = RoughLayout.Polygon(zone.Outline);
            // An outline that is not a valid polygon, such as a self-intersecting one, or that has
            // an area under one square unit is rejected.
            if (!polygon.IsValid || polygon.Area < 1.0)
                throw new ProjectFileException(ProjectFileError.Corrupted,
                    "Floor heating outline is invalid.");
        }
    }
}
