/*
 * Holds an electrical plan as immutable dictionaries of circuits, low-voltage lines, cable routes
 * and lighting links. Every edit returns a new plan made with a record `with` copy and leaves the
 * original untouched. Circuits and low-voltage lines share the CircuitId key type, and a route
 * counts as low-voltage only when its Circuit key is found in LowVoltageLines. The assign methods
 * move fixtures so that the chosen group gains them and the other circuits and lines lose them.
 * The remove methods cascade, dropping or unlinking the routes, consumers and links that point at
 * what was removed.
 */
using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

public sealed record ElectricalPlan
{
    public ImmutableDictionary<CircuitId, ElectricalCircuit> Circuits
    {
        get; init;
    } = ImmutableDictionary<CircuitId, ElectricalCircuit>.Empty;
    public ImmutableDictionary<CableRouteId, CableRoute> Routes
    {
        get; init;
    } = ImmutableDictionary<CableRouteId, CableRoute>.Empty;
    public ImmutableDictionary<FixtureId, ImmutableHashSet<FixtureId>> LightingLinks
    {
        get; init;
    } = ImmutableDictionary<FixtureId, ImmutableHashSet<FixtureId>>.Empty;
    public ImmutableDictionary<CircuitId, LowVoltageLine> LowVoltageLines
    {
        get; init;
    } = ImmutableDictionary<CircuitId, LowVoltageLine>.Empty;
    /// <summary>
    /// A route whose Circuit key is not a low-voltage line counts as power, even if that key is
    /// also missing from Circuits.
    /// </summary>
    public IEnumerable<CableRoute> PowerRoutes => Routes.Values.Where(route => !LowVoltageLines.ContainsKey(route.Circuit));
    public IEnumerable<CableRoute> LowVoltageRoutes => Routes.Values.Where(route =>
        LowVoltageLines.ContainsKey(route.Circuit));

    /// <summary>
    /// Adds the fixtures to one low-voltage line and removes them from every other line and every
    /// circuit. An unknown line throws ArgumentException, and an empty fixture list returns this
    /// same plan. Example: fixture F on circuit C, assigned to line L, ends up only in L's
    /// consumers.
    /// </summary>
    public ElectricalPlan AssignLowVoltage(CircuitId line, IEnumerable<FixtureId> fixtures)
    {
        if (!LowVoltageLines.ContainsKey(line))
        {
            throw new ArgumentException("The low-voltage line does not exist.", nameof(line));
        }

        var assigned = fixtures.ToImmutableHashSet();
        if (assigned.Count == 0)
        {
            return this;
        }

        return this with
        {
            LowVoltageLines = LowVoltageLines.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value with
                {
                    Consumers = pair.Key == line
                        ? pair.Value.Consumers.Union(assigned)
                        : pair.Value.Consumers.Except(assigned)
                }),
            Circuits = Circuits.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value with
                { Consumers = pair.Value.Consumers.Except(assigned) })
        };
    }

    /// <summary>
    /// Drops the line together with every route whose Circuit equals it, so its fixtures become
    /// unassigned; an unknown id leaves the contents unchanged.
    /// </summary>
    public ElectricalPlan RemoveLowVoltageLine(CircuitId line)
    {
        return this with
        {
            LowVoltageLines = LowVoltageLines.Remove(line),
            Routes = Routes.RemoveRange(
                Routes.Values
                    .Where(route => route.Circuit == line)
                    .Select(route => route.Id))
        };
    }

    /// <summary>
    /// Works like AssignLowVoltage for power circuits: the target circuit gains the fixtures, and
    /// all other circuits and every low-voltage line lose them.
    /// </summary>
    public ElectricalPlan Assign(CircuitId circuit, IEnumerable<FixtureId> fixtures)
    {
        if (!Circuits.ContainsKey(circuit))
        {
            throw new ArgumentException("The electrical circuit does not exist.", nameof(circuit));
        }

        var assigned = fixtures.ToImmutableHashSet();
        if (assigned.Count == 0)
        {
            return this;
        }

        return this with
        {
            Circuits = Circuits.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value with
                {
                    Consumers = pair.Key == circuit
                        ? pair.Value.Consumers.Union(assigned)
                        : pair.Value.Consumers.Except(assigned)
                }),
            LowVoltageLines = LowVoltageLines.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value with
                { Consumers = pair.Value.Consumers.Except(assigned) })
        };
    }

    /// <summary>
    /// Uses the same cascade as RemoveLowVoltageLine, applied to a power circuit and its routes.
    /// </summary>
    public ElectricalPlan RemoveCircuit(CircuitId circuit)
    {
        return this with
        {
            Circuits = Circuits.Remove(circuit),
            Routes = Routes.RemoveRange(
                Routes.Values
                    .Where(route => route.Circuit == circuit)
                    .Select(route => route.Id))
        };
    }

    /// <summary>
    /// Strips the fixtures from all consumer sets and deletes any route that starts or ends at one.
    /// It also drops their own lighting-link entries and takes them out of the link sets of the
    /// fixtures that remain.
    /// </summary>
    public ElectricalPlan RemoveFixtures(IEnumerable<FixtureId> fixtures)
    {
        var removed = fixtures.ToHashSet();
        return this with
        {
            Circuits = Circuits.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value with
                {
                    Consumers = pair.Value.Consumers.Except(removed)
                }),
            LowVoltageLines = LowVoltageLines.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value with
                {
                    Consumers = pair.Value.Consumers.Except(removed)
                }),
            Routes = Routes.RemoveRange(
                Routes.Values
                    .Where(route =>
                        route.StartFixture is { } start && removed.Contains(start) ||
                        route.EndFixture is { } end && removed.Contains(end))
                    .Select(route => route.Id)),
            LightingLinks = LightingLinks.Where(pair => !removed.Contains(pair.Key))
                .ToImmutableDictionary(
                    pair => pair.Key,
                    pair => pair.Value.Except(removed))
        };
    }

    /// <summary>
    /// Unlinks panels without deleting circuits or lines, which stay with Panel set to null. A
    /// route whose start panel was removed is rebuilt through WithoutPanel with the variant from
    /// before the removal.
    /// </summary>
    public ElectricalPlan RemovePanels(
        PlanVariant before,
        IEnumerable<PlanObjectId> panels)
    {
        var removed = panels.ToHashSet();
        return this with
        {
            Circuits = Circuits.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value.Panel is { } panel && removed.Contains(panel)
                    ? pair.Value with { Panel = null }
                    : pair.Value),
            LowVoltageLines = LowVoltageLines.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value.Panel is { } panel && removed.Contains(panel)
                    ? pair.Value with { Panel = null }
                    : pair.Value),
            Routes = Routes.ToImmutableDictionary(
                pair => pair.Key,
                pair => pair.Value.StartPanel is { } panel && removed.Contains(panel)
                    ? pair.Value.WithoutPanel(before)
                    : pair.Value)
        };
    }
}
