/*
 * Records a floor-heating zone as a named polygon outline with optional electrical and hydraulic
 * parameters, and `IsValid` checks every field against fixed bounds.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

public sealed record FloorHeatingZone(Guid Id, string Name, FloorHeatingKind Kind,
    ImmutableArray<PlanPoint> Outline)
{
    public HydraulicDesign? Hydraulics { get; init; }
    public decimal WattsPerSquareMetre { get; init; }
    public decimal RatedElectricalWatts { get; init; }
    public decimal WattsPerMetre { get; init; }
    public decimal SpacingMillimetres { get; init; }
    public decimal LeadsMetres { get; init; }
    public decimal ReservePercent { get; init; }
    public Guid? Thermostat { get; init; }
    public Guid? Sensor { get; init; }
    public string Source { get; init; } = "";

    /// <summary>
    /// The outline needs 3 to 512 points within ±1,000,000,000. `WattsPerMetre` and
    /// `SpacingMillimetres` accept either 0 or their range, so a value of 0.05 W/m fails. Null
    /// `Hydraulics` passes because `?.IsValid` then yields null, which is not false.
    /// </summary>
    public bool IsValid => Id != Guid.Empty && Name is { Length: > 0 and <= 200 }
        && Enum.IsDefined(Kind) && !Outline.IsDefault && Outline.Length is >= 3 and <= 512
        && Outline.All(point => point.X >= -1_000_000_000m && point.X <= 1_000_000_000m
            && point.Y >= -1_000_000_000m && point.Y <= 1_000_000_000m)
        && WattsPerSquareMetre is >= 0 and <= 2000 && WattsPerMetre is 0 or >= .1m and <= 1000
        && SpacingMillimetres is 0 or >= 1 and <= 1000 && LeadsMetres is >= 0 and <= 1000
        && ReservePercent is >= 0 and <= 100
        && RatedElectricalWatts is >= 0 and <= 1_000_000
        && Source is not null and { Length: <= 2000 } && Hydraulics?.IsValid != false;
}
