using System;
using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// Voltage drop, capacity and fault current for one circuit's cables. Pure: no I/O.
/// </summary>
public sealed record CableCalculation(
    decimal LoadAmps,
    decimal? CapacityAmps,
    decimal? VoltageDropPercent,
    decimal? MinimumFaultAmps,
    decimal? SuggestedSection,
    bool HasRouteLength)
{
    /// <summary>Whether the load of every consumer on the circuit is known.</summary>
    public bool LoadIsKnown { get; init; }

    /// <summary>The length the calculation used, when one is known.</summary>
    public decimal? CalculationLengthMetres { get; init; }

    /// <summary>Whether the chosen cable's capacity covers the breaker that protects it.</summary>
    public bool CapacityPassed(ElectricalCircuit circuit)
        => LoadIsKnown
            && CapacityAmps is decimal capacity
            && circuit.BreakerAmps > 0m
            && LoadAmps <= circuit.BreakerAmps
            && circuit.BreakerAmps <= capacity;

    /// <summary>
    /// The calculation for one plan variant's circuit. The design's stated length is used when it
    /// has one; otherwise the lengths of the circuit's routes are summed.
    /// </summary>
    public static CableCalculation Of(PlanVariant plan, ElectricalCircuit circuit, CircuitLine? line = null)
    {
        // When no line is passed, the schedule must hold exactly one line for this circuit; Single
        // throws on none or on duplicates.
        line ??= ElectricalSchedule.Of(plan).Single(line => line.Circuit.Id == circuit.Id);
        var design = circuit.Design;
        // A missing or invalid design still reports the load current, but every cable figure is
        // left null.
        if (design is null || !design.IsValid)
        {
            return new(line.CurrentAmps, null, null, null, null, HasRouteLength: false);
        }
        var reference = CableDesignReference.BuiltIn;
        // A three-phase circuit with fewer than three loaded conductors gets no capacity, and it
        // also gets no suggested section.
        decimal? capacity = circuit.Phases == 3 && design.LoadedConductors < 3
            ? null
            : reference.Ampacity(design);
        var routes = plan.Electrical.Routes.Values.Where(route => route.Circuit == circuit.Id).ToArray();
        decimal? length = design.DesignLengthMetres
            ?? (routes.Length == 0 ? (decimal?)null : routes.Sum(route => route.LengthMetres(plan)));
        var fixtures = circuit.Consumers
            .Where(plan.Fixtures.ContainsKey)
            .Select(id => plan.Fixtures[id])
            .ToArray();
        // The load counts as known only when every consumer resolves to a fixture with a known
        // load, and an empty consumer list counts as unknown.
        var knownLoad = fixtures.Length > 0
            && fixtures.Length == circuit.Consumers.Count
            && fixtures.All(fixture => ElectricalSchedule.LoadIsKnown(plan, fixture));
        // The combined power factor is real load over apparent load. For example, 1000 W at 1.0
        // plus 1000 W at 0.5 gives 2000 / 3000, about 0.67.
        var totalApparent = fixtures.Sum(fixture => ElectricalSchedule.LoadOf(plan, fixture) / fixture.PowerFactor);
        var cos = totalApparent > 0m
            ? fixtures.Sum(fixture => ElectricalSchedule.LoadOf(plan, fixture)) / totalApparent
            : 1m;
        var sine = (decimal)Math.Sqrt((double)Math.Max(0m, 1m - cos * cos));
        // Three-phase voltage is measured line to line; a single-phase design quotes the phase voltage.
        var phaseVoltage = circuit.Phases == 3
            ? circuit.Voltage / (decimal)Math.Sqrt(3)
            : circuit.Voltage;
        // Drop % = upstream % + k·I·L·(R/S·cos + X·sin) / 1000 / U · 100, with k = 2 on single phase and √3 on three phase.
        decimal? Drop(decimal section)
        {
            // The divisor turns conductor resistance per kilometre into a value per metre of
            // route.
            const decimal MetresPerKilometre = 1000m;
            const decimal Percent = 100m;
            var factor = circuit.Phases == 3 ? (decimal)Math.Sqrt(3) : 2m;
            decimal? dropVolts = length is decimal measured && knownLoad
                ? factor * line.CurrentAmps
                    * (reference.CopperResistance / section * cos + reference.Reactance * sine)
                    * measured
                    / MetresPerKilometre
                : null;
            // The upstream drop is added to this cable's own drop, so the result is the drop at
            // the far end.
            return dropVolts is decimal volts
                ? design.UpstreamDropPercent + volts / circuit.Voltage * Percent
                : null;
        }
        // Sections are tried in table order, so the first match is the smallest only if the table
        // is sorted ascending.
        var suggested = reference.Capacity.Select(row => row.Section)
            .FirstOrDefault(section => knownLoad
                && circuit.BreakerAmps > 0m
                && (circuit.Phases != 3 || design.LoadedConductors >= 3)
                && reference.Ampacity(design with { Section = section }) is decimal value
                && value >= Math.Max(line.CurrentAmps, circuit.BreakerAmps)
                && (Drop(section) is not decimal drop || drop <= design.MaximumDropPercent));
        return new CableCalculation(
            line.CurrentAmps,
            capacity,
            Drop(design.Section),
            design.LoopImpedanceOhms > 0m
                ? phaseVoltage * design.FaultVoltageFactor / design.LoopImpedanceOhms
                : null,
            suggested > 0m ? suggested : null,
            HasRouteLength: length is not null)
        {
            LoadIsKnown = knownLoad,
            CalculationLengthMetres = length,
        };
    }
}
