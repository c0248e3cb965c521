/*
 * Converts the electrical plan to and from its saved records. ToDto flattens each dictionary into
 * a list sorted by id, with consumer and light ids sorted too, so the same plan always writes in
 * the same order. FromDto checks every circuit and route through the IsInvalid overloads before
 * building anything, then rebuilds the dictionaries keyed by the saved ids and wraps millimetre
 * numbers back into Length and PlanPoint values. A null record yields an empty plan.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Mapping between the electrical plan and its saved form.
/// </summary>
internal static class ElectricalMapping
{
    /// <summary>
    /// Sorting by the raw Guid value replaces the dictionaries' unspecified enumeration order; the
    /// fields written here mirror the initialisers in FromDto, so a field added on one side must be
    /// added on the other to survive a save and reload.
    /// </summary>
    public static ElectricalDto ToDto(ElectricalPlan plan) =>
        new(
            plan.Circuits.Values.OrderBy(circuit => circuit.Id.Value)
                .Select(circuit => new CircuitDto(
                    circuit.Id.Value,
                    circuit.Name,
                    circuit.Consumers.Select(id => id.Value).Order().ToList(),
                    circuit.Panel?.Value,
                    circuit.Cable,
                    circuit.Voltage,
                    circuit.Phases,
                    circuit.DemandFactor,
                    circuit.BreakerAmps,
                    circuit.BreakerModules,
                    circuit.RcdMilliamps,
                    circuit.ProtectionModules,
                    circuit.Design,
                    circuit.Safety))
                .ToList(),
            plan.Routes.Values.OrderBy(route => route.Id.Value)
                .Select(route => new CableRouteDto(
                    route.Id.Value,
                    route.Circuit.Value,
                    route.Points.Select(point => new RoutePointDto(point.X, point.Y)).ToList(),
                    route.Elevation.Millimetres,
                    route.StartElevation.Millimetres,
                    route.EndElevation.Millimetres,
                    route.StartFixture?.Value,
                    route.EndFixture?.Value,
                    route.StartPanel?.Value,
                    route.ReservePercent,
                    route.InConduit,
                    route.InChase,
                    route.Installation))
                .ToList(),
            plan.LightingLinks.OrderBy(pair => pair.Key.Value)
                .Select(pair => new LightingLinkDto(
                    pair.Key.Value,
                    pair.Value.Select(id => id.Value).Order().ToList()))
                .ToList(),
            plan.LowVoltageLines.Values.OrderBy(line => line.Id.Value)
                .Select(line => new LowVoltageLineDto(
                    line.Id.Value,
                    line.Name,
                    line.System,
                    line.Consumers.Select(id => id.Value).Order().ToList(),
                    line.Panel?.Value,
                    line.Cable))
                .ToList());

    public static ElectricalPlan FromDto(ElectricalDto? dto)
    {
        // A missing electrical section loads as an empty plan rather than an error.
        if (dto is null)
            return new ElectricalPlan();

        // Validation runs before any dictionary is built, so a bad circuit or route fails with a
        // corrupted-file error; lighting links and low-voltage lines are not put through these
        // checks.
        if (dto.Circuits.Any(IsInvalid) || dto.Routes.Any(IsInvalid))
            throw new ProjectFileException(
                ProjectFileError.Corrupted,
                "The electrical plan has invalid parameters.");

        // Ids are not checked for repeats here: ToImmutableDictionary throws ArgumentException
        // when a repeated key maps to a different value, while the consumer and light sets
        // collapse repeated fixture ids into one.
        return new ElectricalPlan
        {
            Circuits = dto.Circuits.ToImmutableDictionary(
                circuit => new CircuitId(circuit.Id),
                circuit => new ElectricalCircuit(
                    new CircuitId(circuit.Id),
                    circuit.Name)
                {
                    Consumers = ImmutableHashSet.Create(
                        circuit.Consumers.Select(id => new FixtureId(id)).ToArray()),
                    Panel = circuit.Panel is null
                        ? null
                        : new PlanObjectId(circuit.Panel.Value),
                    Cable = circuit.Cable,
                    Design = circuit.Design,
                    Safety = circuit.Safety,
                    Voltage = circuit.Voltage,
                    Phases = circuit.Phases,
                    DemandFactor = circuit.DemandFactor,
                    BreakerAmps = circuit.BreakerAmps,
                    BreakerModules = circuit.BreakerModules,
                    RcdMilliamps = circuit.RcdMilliamps,
                    ProtectionModules = circuit.ProtectionModules,
                }),
            Routes = dto.Routes.ToImmutableDictionary(
                route => new CableRouteId(route.Id),
                route => new CableRoute(
                    new CableRouteId(route.Id),
                    new CircuitId(route.Circuit),
                    ImmutableCollectionsMarshal.AsImmutableArray(
                        route.Points.Select(point => PlanPoint.Mm(point.X, point.Y))
                            .ToArray()))
                {
                    // Elevations are saved as plain millimetre numbers and wrapped back into
                    // Length here; the route's points were likewise read as millimetres through
                    // PlanPoint.Mm, and AsImmutableArray wraps that freshly built array without
                    // copying it.
                    Elevation = Length.Mm(route.Elevation),
                    StartElevation = Length.Mm(route.StartElevation),
                    EndElevation = Length.Mm(route.EndElevation),
                    StartFixture = route.StartFixture is null
                        ? null
                        : new FixtureId(route.StartFixture.Value),
                    EndFixture = route.EndFixture is null
                        ? null
                        : new FixtureId(route.EndFixture.Value),
                    StartPanel = route.StartPanel is null
                        ? null
                        : new PlanObjectId(route.StartPanel.Value),
                    ReservePercent = route.ReservePercent,
                    InConduit = route.InConduit,
                    InChase = route.InChase,
                    Installation = route.Installation,
                }),
            LightingLinks = dto.Links.ToImmutableDictionary(
                link => new FixtureId(link.Switch),
                link => link.Lights.Select(id => new FixtureId(id))
                    .ToImmutableHashSet()),
            LowVoltageLines = (dto.LowVoltageLines ?? []).ToImmutableDictionary(
                line => new CircuitId(line.Id),
                line => new LowVoltageLine(new CircuitId(line.Id), line.Name, line.System)
                {
                    Consumers = line.Consumers.Select(id => new FixtureId(id)).ToImmutableHashSet(),
                    Panel = line.Panel is null ? null : new PlanObjectId(line.Panel.Value),
                    Cable = line.Cable,
                }),
        };
    }

    /// <summary>
    /// A circuit needs a non-blank name, a positive voltage, one or three phases and a demand
    /// factor above 0 and at most 1: 0.8 passes, while 0 or 1.2 fail. Breaker and RCD ratings may
    /// be zero but not negative, at least one breaker module is required, and a null Design or
    /// Safety counts as valid because the property pattern only matches a non-null object.
    /// </summary>
    private static bool IsInvalid(CircuitDto circuit) =>
        string.IsNullOrWhiteSpace(circuit.Name)
        || circuit.Voltage <= 0m
        || circuit.Phases is not (1 or 3)
        || circuit.DemandFactor is <= 0m or > 1m
        || circuit.BreakerAmps < 0m
        || circuit.BreakerModules < 1
        || circuit.ProtectionModules < 0
        || circuit.RcdMilliamps < 0m
        || circuit.Design is { IsValid: false }
        || circuit.Safety is { IsValid: false };

    /// <summary>
    /// A route needs at least two points to form a segment; elevations and the reserve percentage
    /// may be zero but not negative, and a null Installation passes.
    /// </summary>
    private static bool IsInvalid(CableRouteDto route) =>
        route.Points.Count < 2
        || route.Elevation < 0m
        || route.StartElevation < 0m
        || route.EndElevation < 0m
        || route.ReservePercent < 0m
        || route.Installation is { IsValid: false };
}
