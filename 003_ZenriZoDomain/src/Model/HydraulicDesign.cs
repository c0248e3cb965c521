/*
 * Holds the inputs for a pipe friction-loss calculation as an immutable record: flow, bore,
 * roughness, fluid density and viscosity, a minor-loss coefficient, a fixed extra loss and a
 * required source note. Optional criteria, candidate bores and circuit layout are set through init
 * properties, and IsValid checks every value against fixed ranges.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace ZenriZo.Domain.Model;

public sealed partial record HydraulicDesign(
    decimal FlowLitresPerMinute,
    decimal InnerDiameterMillimetres,
    decimal RoughnessMillimetres,
    decimal Density,
    decimal KinematicViscosity,
    decimal MinorLossCoefficient,
    decimal ExtraLossKPa,
    string Source)
{
    /// <summary>
    /// Null means the limit is not set; each nullable limit passes IsValid when null and otherwise
    /// must fall in its range.
    /// </summary>
    public decimal? MaximumVelocity { get; init; }
    public decimal? MaximumLossKPa { get; init; }
    public decimal? AvailablePressureKPa { get; init; }
    public decimal? RequiredOutletPressureKPa { get; init; }
    public string CriteriaSource { get; init; } = "";
    /// <summary>
    /// Defaults to Empty so the IsDefault check in IsValid passes; entries must lie between 1 and
    /// 3000 and be distinct, so {25, 25} fails.
    /// </summary>
    public ImmutableArray<decimal> CandidateDiameters { get; init; } = ImmutableArray<decimal>.Empty;
    public decimal? CircuitLengthMetres { get; init; }
    public int ParallelCircuits { get; init; } = 1;

    /// <summary>
    /// Roughness must stay under a tenth of the bore, so a 20 mm bore allows less than 2 mm.
    /// </summary>
    [JsonIgnore]
    public bool IsValid => FlowLitresPerMinute >= .000001m
        && FlowLitresPerMinute <= 100_000m
        && InnerDiameterMillimetres >= 1m
        && InnerDiameterMillimetres <= 3000m
        && RoughnessMillimetres >= 0m
        && RoughnessMillimetres <= 100m
        && RoughnessMillimetres < InnerDiameterMillimetres / 10m
        && Density >= 1m
        && Density <= 20000m
        && KinematicViscosity >= .001m
        && KinematicViscosity <= 100000m
        && MinorLossCoefficient >= 0m
        && MinorLossCoefficient <= 100000m
        && ExtraLossKPa >= 0m
        && ExtraLossKPa <= 1_000_000m
        && !string.IsNullOrWhiteSpace(Source)
        && Source.Length <= 2000
        && MaximumVelocity is null or > 0m and <= 1000m
        && MaximumLossKPa is null or > 0m and <= 1_000_000m
        && AvailablePressureKPa is null or >= 0m and <= 1_000_000m
        && RequiredOutletPressureKPa is null or >= 0m and <= 1_000_000m
        && CriteriaSource is not null
        && CriteriaSource.Length <= 2000
        && (!HasCriteria || !string.IsNullOrWhiteSpace(CriteriaSource))
        && !CandidateDiameters.IsDefault
        && CandidateDiameters.Length <= 128
        && CandidateDiameters.All(value => value >= 1m && value <= 3000m)
        && CandidateDiameters.Distinct().Count() == CandidateDiameters.Length
        && CircuitLengthMetres is null or > 0m and <= 10_000m
        && ParallelCircuits is >= 1 and <= 100;
}
