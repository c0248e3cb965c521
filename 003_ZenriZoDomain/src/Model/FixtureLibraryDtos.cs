/*
 * Internal records describing fixture types and their optional outline polygons, where every
 * trailing optional field defaults to null when omitted.
 */
using System.Collections.Generic;

namespace ZenriZo.Domain.Model;

internal sealed record FixtureTypeDto(
    string Code,
    string Name,
    FixtureDiscipline Discipline,
    FixtureSymbol Symbol,
    decimal Width,
    decimal Depth,
    decimal Height,
    decimal Elevation,
    List<string> Remplanner,
    string? EstimateAs = null,
    List<FixtureOutlinePointDto>? Outline = null,
    decimal? PowerWatts = null,
    decimal? LuminousFlux = null,
    bool? AccentLight = null,
    string? Group = null);

/// <summary>
/// One outline vertex, given as decimal X and Y coordinates.
/// </summary>
internal sealed record FixtureOutlinePointDto(decimal X, decimal Y);
