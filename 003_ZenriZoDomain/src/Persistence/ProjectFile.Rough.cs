/*
 * Converts rough-layer settings and their work zones between the domain model and a flat DTO form,
 * where lengths are plain millimetre numbers and points are coordinate pairs. It also rejects data
 * read back that breaks the model's rules. ToDto flattens each length and each zone's face and
 * outline. FromDto rebuilds the model field by field and passes the result through Validate before
 * returning it. Validate throws ProjectFileException with ProjectFileError.Corrupted at the first
 * rule that fails.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Maps the rough layer settings and their work zones to and from the project file
/// and checks that what was read is usable.
/// </summary>
internal static class WorkZoneMapping
{
    /// <summary>
    /// A zone without a face or a thickness writes null for it, and FromDto turns that null back
    /// into a missing value.
    /// </summary>
    public static RoughDto ToDto(RoughSettings settings) =>
        new(settings.MinimumPlasterLayer.Millimetres, settings.AssumedPlasterLayer.Millimetres,
            settings.ScreedToLevel, settings.ScreedThickness.Millimetres,
            settings.FinishedFloorLevel.Millimetres, settings.CoveringThickness.Millimetres,
            settings.AdditionalLayers.Millimetres, settings.AssumedBaseLevel.Millimetres,
            [.. settings.Zones.Select(zone => new WorkZoneDto(
                zone.Id,
                zone.Name,
                zone.Kind,
                zone.Surface,
                zone.Code,
                [.. zone.Outline.Select(point => new PointDto(point.X, point.Y))],
                zone.Face is { } face
                    ? new WallZoneDto(face.Wall.Value, face.Side, face.Start.Millimetres,
                        face.End.Millimetres, face.Bottom.Millimetres, face.Top.Millimetres)
                    : null,
                zone.Thickness is { } thickness ? thickness.Millimetres : null,
                zone.WallUpturn.Millimetres))],
            settings.BeaconPitch.Millimetres,
            settings.WithBeacons, settings.PlasterMesh, settings.CheckProductLimits,
            settings.IsConfigured);

    public static RoughSettings FromDto(RoughDto? dto)
    {
        if (dto is null)
        {
            // A missing rough section gives default settings, which are returned without
            // validation.
            return new RoughSettings();
        }

        var settings = new RoughSettings
        {
            MinimumPlasterLayer = Length.Mm(dto.MinimumPlasterLayer),
            AssumedPlasterLayer = Length.Mm(dto.AssumedPlasterLayer),
            ScreedToLevel = dto.ScreedToLevel,
            ScreedThickness = Length.Mm(dto.ScreedThickness),
            FinishedFloorLevel = Length.Mm(dto.FinishedFloorLevel),
            CoveringThickness = Length.Mm(dto.CoveringThickness),
            AdditionalLayers = Length.Mm(dto.AdditionalLayers),
            AssumedBaseLevel = Length.Mm(dto.AssumedBaseLevel),
            BeaconPitch = Length.Mm(dto.BeaconPitch),
            WithBeacons = dto.WithBeacons,
            PlasterMesh = dto.PlasterMesh,
            CheckProductLimits = dto.CheckProductLimits,
            IsConfigured = dto.IsConfigured,
        };
        settings = settings with { Zones = dto.Zones.Count == 0
            ? ImmutableArray<WorkZone>.Empty
            : [.. dto.Zones.Select(zone =>
            {
                // The constructor takes only identity, kind, surface, code and outline, so face,
                // thickness and upturn are applied afterwards with with-expressions.
                var parsed = new WorkZone(zone.Id, zone.Name, zone.Kind, zone.Surface, zone.Code,
                    [.. zone.Outline.Select(point => PlanPoint.Mm(point.X, point.Y))]);
                parsed = parsed with { Face = zone.Face is { } face
                    ? new WallZoneFace(new WallId(face.Wall), face.Side, Length.Mm(face.Start),
                        Length.Mm(face.End), Length.Mm(face.Bottom), Length.Mm(face.Top))
                    : null };
                parsed = parsed with { Thickness = zone.Thickness is { } thickness ? Length.Mm(thickness) : null };
                parsed = parsed with { WallUpturn = Length.Mm(zone.WallUpturn) };

                return parsed;
            })] };

        // Validation runs on the fully built model, so its checks compare parsed Length values
        // rather than raw numbers.
        Validate(settings);
        return settings;
    }

    public static void Validate(RoughSettings settings)
    {
        // Layers and screed thickness must be strictly positive, while covering and additional
        // layers may be zero but not negative. Beacon pitch must be at least 100 mm, so 99 mm
        // fails. There may be no more than 2000 zones, and no two zones may share an id.
        if (!settings.MinimumPlasterLayer.IsPositive || !settings.AssumedPlasterLayer.IsPositive ||
            !settings.ScreedThickness.IsPositive || settings.BeaconPitch < Length.Mm(100) ||
            settings.CoveringThickness < Length.Zero || settings.AdditionalLayers < Length.Zero ||
            settings.Zones.Length > 2000 || settings.Zones
                .GroupBy(zone => zone.Id).Any(group => group.Count() > 1))
        {
            throw new ProjectFileException(ProjectFileError.Corrupted, "Rough layer parameters are invalid.");
        }

        foreach (var zone in settings.Zones)
        {
            // Because && binds tighter than ||, the last clause means that a screed or
            // leveling-compound zone is invalid on any surface other than the floor.
            var invalidShape = !Enum.IsDefined(zone.Kind) ||
                zone.Surface is not (FinishSurface.Floor or FinishSurface.Walls or FinishSurface.Ceiling) ||
                string.IsNullOrWhiteSpace(zone.Code) || string.IsNullOrWhiteSpace(zone.Name) ||
                zone.Thickness is { } thickness && !thickness.IsPositive ||
                zone.WallUpturn < Length.Zero ||
                zone.Kind is WorkZoneKind.Screed or WorkZoneKind.LevelingCompound &&
                zone.Surface is not FinishSurface.Floor;
            if (invalidShape)
            {
                throw new ProjectFileException(ProjectFileError.Corrupted, "Work zone parameters are invalid.");
            }

            // Plaster on a floor is rejected here as out of bounds. An outline may have at most
            // 10,000 points, and each coordinate must lie within ±1,000,000,000.
            if (zone.Kind is WorkZoneKind.Plaster && zone.Surface is FinishSurface.Floor ||
                zone.Outline.Length > 10_000 || zone.Outline.Any(point =>
                    Math.Abs(point.X) > 1_000_000_000m || Math.Abs(point.Y) > 1_000_000_000m))
            {
                throw new ProjectFileException(ProjectFileError.Corrupted, "Work zone geometry is outside supported bounds.");
            }

            if (zone.Surface == FinishSurface.Walls)
            {
                // A wall zone is a rectangle on one side of a wall, so it needs a face with a
                // defined side, a non-negative start and bottom, and an end and top strictly above
                // them. For example, a start of 500 with an end of 500 fails.
                if (zone.Face is not { } face || !Enum.IsDefined(face.Side) ||
                    face.Start < Length.Zero || face.End <= face.Start ||
                    face.Bottom < Length.Zero || face.Top <= face.Bottom)
                {
                    throw new ProjectFileException(ProjectFileError.Corrupted, "Wall zone bounds are invalid.");
                }

                // Wall zones skip the polygon check below, so their outline is not required to
                // form an area.
                continue;
            }

            // Floor and ceiling zones need at least three points forming a valid polygon with
            // positive area.
            if (zone.Outline.Length < 3 || !RoughLayout.Polygon(zone.Outline).IsValid ||
                RoughLayout.Polygon(zone.Outline).Area <= 0)
            {
                throw new ProjectFileException(ProjectFileError.Corrupted, "Work zone outline is invalid.");
            }
        }
    }
}
