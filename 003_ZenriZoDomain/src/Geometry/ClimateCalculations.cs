/*
 * Immutable positional records carry climate results: one per floor heating zone, and one per room
 * that nests those zone results.
 */
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// Geometry is fully qualified because, inside ZenriZo.Domain.Geometry, the bare name resolves to
/// this namespace.
/// </summary>
public sealed record FloorHeatingResult(FloorHeatingZone Zone, NetTopologySuite.Geometries.Geometry Shape, decimal SquareMetres, decimal Watts, decimal? Metres, decimal? Spacing);

/// <summary>
/// Record equality compares the list members by reference, not by content.
/// </summary>
public sealed record ClimateResult(
    Room Room,
    decimal Area,
    decimal Volume,
    IReadOnlyList<EnvelopeLoss> Envelope,
    decimal VentilationLoss,
    decimal? HeatingWatts,
    decimal? SectionOutput,
    decimal? Sections,
    decimal? CoolingWatts,
    decimal? Airflow,
    IReadOnlyList<FloorHeatingResult> FloorHeating,
    IReadOnlyList<string> Missing);
