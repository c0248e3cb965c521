/*
 * Record shapes written to a project file: a manifest carrying format, schema version and writer,
 * plus the project body.
 */
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

internal sealed record ManifestDto(string Format, int SchemaVersion, string WrittenBy);

/// <summary>
/// Only Name, Settings and Floors are required; every other section defaults to null when absent.
/// </summary>
internal sealed record ProjectDto(
    string Name,
    SettingsDto Settings,
    List<FloorDto> Floors,
    CatalogDto? Catalog = null,
    EstimateDto? Estimate = null,
    AlbumDto? Album = null,
    CardDto? Card = null,
    List<CustomSheetDto>? CustomSheets = null,
    FixtureCatalogDto? FixtureTypes = null,
    List<string>? FavoriteFixtures = null,
    RenovationControl? Control = null,
    List<ProjectRevision>? Revisions = null,
    List<ColorSwatch>? ColorSwatches = null);

/// <summary>
/// Year built, floor, storeys and notes are optional.
/// </summary>
internal sealed record CardDto(
    string Address,
    HouseType HouseType,
    int? YearBuilt,
    int? Floor,
    int? Storeys,
    string? Notes);
