/*
 * Defines an immutable envelope element record and a check that each of its values lies within set
 * bounds.
 */
using System;

namespace ZenriZo.Domain.Model;

/// <param name="Transmittance">Gensidig varmemodstand i <c>(W/m²)/K</c>.</param>
/// <param name="DirectionFactor"><c>b</c>, dimensionsløs.</param>
/// <param name="Source">Hjemmelsskitse eller alternativt afledt kilde.</param>
public sealed record EnvelopeElement(
    Guid Id,
    string Name,
    EnvelopeKind Kind,
    Guid? Wall,
    decimal Area,
    decimal Transmittance,
    decimal DirectionFactor,
    decimal? AdjacentTemperature,
    string Source)
{
    /// <summary>Forbeholdt sol-udvidelse.</summary>
    public decimal SolarFactor { get; init; } = 1m;

    /// <summary>
    /// Only checks ranges: Wall is never checked, and Area may be zero while Transmittance must be
    /// above zero. A null Source fails but an empty one passes, and a null AdjacentTemperature is
    /// allowed. For example, a DirectionFactor of 0.05 makes the element invalid.
    /// </summary>
    public bool IsValid =>
        Id != Guid.Empty &&
        Name is { Length: > 0 and <= 200 } &&
        Enum.IsDefined(Kind) &&
        Area is >= 0m and <= 1000000m &&
        Transmittance is > 0m and <= 30m &&
        DirectionFactor is >= 0.1m and <= 3m &&
        SolarFactor is >= 0m and <= 3m &&
        AdjacentTemperature is null or (>= -100m and <= 100m) &&
        Source is { Length: <= 2000 };
}
