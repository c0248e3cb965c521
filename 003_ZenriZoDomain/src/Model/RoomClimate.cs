/*
 * Holds one room's heating, cooling and ventilation inputs as an immutable record whose init-only
 * properties start from fixed defaults, such as 20 inside, -20 outside, and 75 supply with 65
 * return. IsValid is the single check over all of them. It combines numeric range limits,
 * text-length caps, and per-item checks of the envelope and floor-heating collections into one
 * boolean.
 */
#nullable enable

using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

public sealed record RoomClimate
{
    public bool HeatingEnabled { get; init; }

    public bool CoolingEnabled { get; init; }

    public bool VentilationEnabled { get; init; }

    /// <summary>
    /// IsValid accepts -30 to 60 here and -100 to 80 for the outside value, so both defaults pass.
    /// </summary>
    public decimal InsideTemperature { get; init; } = 20m;

    public decimal OutsideTemperature { get; init; } = -20m;

    public decimal AirChanges { get; init; }

    public decimal AirDensity { get; init; } = 1.2m;

    public decimal AirHeatCapacity { get; init; } = 1005m;

    /// <summary>
    /// Treated as a percentage: IsValid limits it to 0 through 100, as it does
    /// CoolingReservePercent.
    /// </summary>
    public decimal HeatingReservePercent { get; init; }

    public string HeatingSource { get; init; } = "";

    /// <summary>
    /// Starts as an empty, non-default array, but a caller can still assign default; IsValid
    /// rejects that before reading Length.
    /// </summary>
    public ImmutableArray<EnvelopeElement> Envelope { get; init; } = [];

    public decimal SupplyTemperature { get; init; } = 75m;

    public decimal ReturnTemperature { get; init; } = 65m;

    public decimal RatedDelta { get; init; } = 50m;

    /// <summary>
    /// Zero passes IsValid as its own case; any other value must lie between 1 and 10000, so 0.5
    /// fails.
    /// </summary>
    public decimal SectionWatts { get; init; }

    public decimal Exponent { get; init; } = 1.3m;

    /// <summary>
    /// Enum.IsDefined in IsValid rejects any integer cast to this enum that names no member.
    /// </summary>
    public RadiatorDeltaMethod DeltaMethod { get; init; } =
        RadiatorDeltaMethod.Logarithmic;

    public string RadiatorSource { get; init; } = "";

    public decimal CoolingWattsPerSquareMetre { get; init; }

    public decimal SolarIrradiance { get; init; }

    public decimal GlazingSolarTransmittance { get; init; }

    public int People { get; init; }

    public decimal WattsPerPerson { get; init; }

    public decimal EquipmentWatts { get; init; }

    public decimal CoolingReservePercent { get; init; }

    public decimal SelectedCoolingWatts { get; init; }

    public string CoolingSource { get; init; } = "";

    public decimal RequiredAirChanges { get; init; }

    public decimal AirflowPerSquareMetre { get; init; }

    public decimal AirflowPerPerson { get; init; }

    public decimal MinimumAirflow { get; init; }

    public decimal SelectedAirflow { get; init; }

    public string VentilationSource { get; init; } = "";

    public ImmutableArray<FloorHeatingZone> FloorHeating { get; init; } = [];

    /// <summary>
    /// Clauses are joined by &amp;&amp;, so evaluation stops at the first failure. That keeps each
    /// IsDefault test ahead of Length, All and Select, which throw on a default ImmutableArray, and
    /// each null test ahead of Length or element.IsValid. Strings need null tests because nullable
    /// annotations do not stop null at runtime. Duplicate ids fail: three envelope elements sharing
    /// one Id give a Distinct count of 1, not 3.
    /// </summary>
    public bool IsValid =>
        InsideTemperature is >= -30m and <= 60m
        && OutsideTemperature is >= -100m and <= 80m
        && AirChanges is >= 0m and <= 100m
        && AirDensity is >= 0.1m and <= 5m
        && AirHeatCapacity is >= 100m and <= 10000m
        && HeatingReservePercent is >= 0m and <= 100m
        && HeatingSource is not null && HeatingSource.Length <= 2000
        && !Envelope.IsDefault
        && Envelope.Length <= 256
        && Envelope.All(static element => element is not null && element.IsValid)
        && Envelope.Select(static element => element.Id).Distinct().Count()
            == Envelope.Length
        && SupplyTemperature is >= -30m and <= 150m
        && ReturnTemperature is >= -30m and <= 150m
        && RatedDelta is > 0m and <= 150m
        && (SectionWatts == 0m
            || SectionWatts is >= 1m and <= 10000m)
        && Exponent is >= 0.1m and <= 3m
        && Enum.IsDefined(DeltaMethod)
        && RadiatorSource is not null && RadiatorSource.Length <= 2000
        && CoolingWattsPerSquareMetre is >= 0m and <= 5000m
        && SolarIrradiance is >= 0m and <= 2000m
        && GlazingSolarTransmittance is >= 0m and <= 1m
        && People is >= 0 and <= 10000
        && WattsPerPerson is >= 0m and <= 1000m
        && EquipmentWatts is >= 0m and <= 1000000000m
        && CoolingReservePercent is >= 0m and <= 100m
        && SelectedCoolingWatts is >= 0m and <= 1000000000m
        && CoolingSource is not null && CoolingSource.Length <= 2000
        && AirflowPerSquareMetre is >= 0m and <= 1000m
        && RequiredAirChanges is >= 0m and <= 100m
        && AirflowPerPerson is >= 0m and <= 10000m
        && MinimumAirflow is >= 0m and <= 1000000m
        && SelectedAirflow is >= 0m and <= 1000000m
        && VentilationSource is not null && VentilationSource.Length <= 2000
        && !FloorHeating.IsDefault
        && FloorHeating.Length <= 512
        && FloorHeating.All(static zone => zone is not null && zone.IsValid)
        && FloorHeating.Select(static zone => zone.Id).Distinct().Count()
            == FloorHeating.Length;
}
