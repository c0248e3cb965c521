/*
 * Converts a room's finish data between the domain RoomFinish record and its persisted DTO form,
 * and checks the loaded values. ToDto flattens every length to a millimetre decimal and every
 * outline point to a PointDto, passing tiling layouts through TilingMapping. Apply does the
 * reverse onto an existing RoomFinish with a with-copy, so any property the DTO does not carry
 * keeps its current value. Wallpaper, lower height and wall sections are checked before the copy
 * is built. Floor and ceiling zones are checked on the built result. Every failed check throws
 * ProjectFileException with ProjectFileError.Corrupted.
 */
using System.Runtime.InteropServices;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Wallpaper dimensions stored as millimetre decimals; Shift holds the domain's PatternShift.
/// </summary>
internal sealed record WallpaperDto(
    decimal Width,
    decimal RollLength,
    decimal Repeat,
    decimal Shift,
    decimal Trim);

internal static class WallFinishMapping
{
    /// <summary>
    /// Arguments are positional, so their order must match the WallFinishDto constructor that Apply
    /// reads back; ceiling zones are written without a tiling layout.
    /// </summary>
    public static WallFinishDto ToDto(RoomFinish finish) => new(
        finish.LowerWalls,
        finish.LowerWallHeight.Millimetres,
        finish.WallSections.Select(section => new WallSectionDto(
            section.Id,
            section.Wall.Value,
            section.Side,
            section.Finish,
            section.Start.Millimetres,
            section.End.Millimetres,
            section.Bottom.Millimetres,
            section.Top.Millimetres,
            TilingMapping.ToDto(section.Tiles))).ToList(),
        new WallpaperDto(
            finish.Wallpaper.Width.Millimetres,
            finish.Wallpaper.RollLength.Millimetres,
            finish.Wallpaper.Repeat.Millimetres,
            finish.Wallpaper.PatternShift.Millimetres,
            finish.Wallpaper.Trim.Millimetres),
        TilingMapping.ToDto(finish.FloorLayout),
        TilingMapping.ToDto(finish.WallTiles),
        finish.FloorZones.Select(zone => new FloorZoneDto(
            zone.Id,
            zone.Name,
            zone.Finish,
            zone.Outline.Select(point => new PointDto(point.X, point.Y)).ToList(),
            TilingMapping.ToDto(zone.Layout))).ToList(),
        finish.WithFloorJointProfile,
        finish.CeilingZones.Select(zone => new CeilingZoneDto(
            zone.Id,
            zone.Name,
            zone.Finish,
            zone.Height.Millimetres,
            zone.EdgeFinish,
            zone.Outline.Select(point => new PointDto(point.X, point.Y)).ToList())).ToList());

    /// <summary>
    /// A null DTO returns the incoming finish unchanged rather than resetting its wall, floor and
    /// ceiling data.
    /// </summary>
    public static RoomFinish Apply(RoomFinish finish, WallFinishDto? dto)
    {
        if (dto is null)
        {
            return finish;
        }

        var wallpaper = new WallpaperSettings(
            Length.Mm(dto.Wallpaper.Width),
            Length.Mm(dto.Wallpaper.RollLength),
            Length.Mm(dto.Wallpaper.Repeat),
            Length.Mm(dto.Wallpaper.Shift),
            Length.Mm(dto.Wallpaper.Trim));
        // Rejects duplicate section Ids, negative lower height and any section with an empty or
        // inverted span; for example Start 500 with End 500 fails because End must exceed Start.
        // Side must also be a defined enum value. Zone lists are not checked here.
        if (!wallpaper.IsValid ||
            dto.LowerHeight < 0 ||
            dto.Sections.GroupBy(section => section.Id).Any(group => group.Count() > 1) ||
            dto.Sections.Any(section =>
                section.Start < 0 ||
                section.End <= section.Start ||
                section.Bottom < 0 ||
                section.Top <= section.Bottom ||
                !Enum.IsDefined(section.Side) ||
                string.IsNullOrWhiteSpace(section.Finish)))
        {
            throw new ProjectFileException(
                ProjectFileError.Corrupted,
                "Wall finish parameters are invalid.");
        }

        // Each ToArray result is referenced nowhere else, so AsImmutableArray can wrap it without
        // copying and the array stays unchanged. Zone lists that are null or empty become empty
        // arrays. Sections is read without a null test, as the checks above have already
        // enumerated it.
        var result = finish with
        {
            LowerWalls = dto.LowerFinish,
            LowerWallHeight = Length.Mm(dto.LowerHeight),
            Wallpaper = wallpaper,
            CeilingZones = dto.CeilingZones is { Count: > 0 }
                ? ImmutableCollectionsMarshal.AsImmutableArray(dto.CeilingZones.Select(zone => new CeilingZone(
                    zone.Id,
                    zone.Name,
                    zone.Finish,
                    Length.Mm(zone.Height),
                    zone.EdgeFinish,
                    [.. zone.Outline.Select(point => PlanPoint.Mm(point.X, point.Y))])).ToArray())
                : [],
            FloorLayout = TilingMapping.FromDto(dto.FloorLayout),
            WithFloorJointProfile = dto.WithFloorJointProfile,
            FloorZones = dto.FloorZones is { Count: > 0 }
                ? ImmutableCollectionsMarshal.AsImmutableArray(dto.FloorZones.Select(zone => new FloorFinishZone(
                    zone.Id,
                    zone.Name,
                    zone.Finish,
                    [.. zone.Outline.Select(point => PlanPoint.Mm(point.X, point.Y))])
                {
                    Layout = TilingMapping.FromDto(zone.Layout),
                }).ToArray())
                : [],
            WallTiles = TilingMapping.FromDto(dto.WallTiles),
            WallSections = dto.Sections.Count == 0
                ? []
                : ImmutableCollectionsMarshal.AsImmutableArray(dto.Sections.Select(section => new WallFinishSection(
                    section.Id,
                    new WallId(section.Wall),
                    section.Side,
                    section.Finish,
                    Length.Mm(section.Start),
                    Length.Mm(section.End),
                    Length.Mm(section.Bottom),
                    Length.Mm(section.Top))
                {
                    Tiles = TilingMapping.FromDto(section.Tiles),
                }).ToArray()),
        };
        // The zone checks run only after construction because they need PlanPoint outlines and the
        // polygon built from them; when one throws, the result is discarded.
        ValidateFloorZones(result);
        ValidateCeilingZones(result);
        return result;
    }

    public static void ValidateFloorZones(RoomFinish finish)
    {
        // Caps the count at 2000 zones and requires zone Ids to be unique.
        if (finish.FloorZones.Length > 2000 ||
            finish.FloorZones.GroupBy(zone => zone.Id).Any(group => group.Count() > 1))
        {
            throw new ProjectFileException(
                ProjectFileError.Corrupted,
                "Floor finish zones are duplicated or exceed supported bounds.");
        }

        foreach (var zone in finish.FloorZones)
        {
            // The conditions short-circuit, so a two-point outline is rejected on its count before
            // RoughLayout.Polygon is built. A null Layout passes. The polygon must be valid and
            // have positive area. Each coordinate must lie within plus or minus 1,000,000,000.
            if (string.IsNullOrWhiteSpace(zone.Name) ||
                string.IsNullOrWhiteSpace(zone.Finish) ||
                zone.Outline.Length is < 3 or > 10000 ||
                zone.Outline.Any(point => Math.Abs(point.X) > 1_000_000_000m ||
                                          Math.Abs(point.Y) > 1_000_000_000m) ||
                zone.Layout is { } floorLayout && !floorLayout.IsValid ||
                !RoughLayout.Polygon(zone.Outline).IsValid ||
                RoughLayout.Polygon(zone.Outline).Area <= 0)
            {
                throw new ProjectFileException(
                    ProjectFileError.Corrupted,
                    "Floor finish zone parameters are invalid.");
            }
        }
    }

    public static void ValidateCeilingZones(RoomFinish finish)
    {
        // Every rule sits in one condition, so the message does not say which zone failed. Height
        // must be positive and at most 100,000 mm: 2500 passes, while 0 or 100,001 fails. Up to
        // 256 zones are allowed, and each needs a name, a finish and an edge finish.
        if (finish.CeilingZones.Length > 256 ||
            finish.CeilingZones.GroupBy(zone => zone.Id).Any(group => group.Count() > 1) ||
            finish.CeilingZones.Any(zone =>
                !zone.Height.IsPositive || zone.Height.Millimetres > 100_000 ||
                string.IsNullOrWhiteSpace(zone.Name) ||
                string.IsNullOrWhiteSpace(zone.Finish) ||
                string.IsNullOrWhiteSpace(zone.EdgeFinish) ||
                zone.Outline.Length is < 3 or > 10000 ||
                zone.Outline.Any(point => Math.Abs(point.X) > 1_000_000_000m ||
                                          Math.Abs(point.Y) > 1_000_000_000m) ||
                !RoughLayout.Polygon(zone.Outline).IsValid ||
                RoughLayout.Polygon(zone.Outline).Area <= 0))
        {
            throw new ProjectFileException(
                ProjectFileError.Corrupted,
                "Ceiling zone parameters are invalid or exceed supported bounds.");
        }
    }
}
