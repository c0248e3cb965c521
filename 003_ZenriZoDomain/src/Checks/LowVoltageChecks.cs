/*
 * Picks out the plan's low-voltage consumers through the catalog, then lazily yields problems in a
 * fixed order: consumers on no circuit, consumers no cable route touches, then, for each
 * low-voltage line, consumers the line's graph walk misses and routes longer than 90 m. As an
 * iterator, nothing runs until enumerated.
 */
using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// Checks of the low-voltage plan (doorbell, security, antenna): consumers without
/// a circuit, unconnected ones, unreachable ones and too long lines.
/// </summary>
public static class LowVoltageChecks
{
    public static IEnumerable<Problem> Run(PlanVariant plan, FixtureCatalog catalog)
    {
        ElectricalPlan electrical = plan.Electrical;
        // A fixture whose type the catalog cannot resolve gets a null discipline and is left out.
        Fixture[] consumers = plan.Fixtures.Values
            .Where(fixture => catalog.Type(fixture.Type)?.Discipline
                == FixtureDiscipline.LowVoltage)
            .ToArray();
        // With no low-voltage consumers, the per-line checks below are skipped too, even if lines
        // exist.
        if (consumers.Length == 0)
            yield break;

        // A consumer on any circuit counts as powered, whatever that circuit's kind.
        HashSet<FixtureId> powered = electrical.Circuits
            .SelectMany(circuit => circuit.Consumers)
            .ToHashSet();
        foreach (Fixture fixture in consumers.Where(f => !powered.Contains(f.Id)))
            yield return new Problem(
                    ProblemKind.ConsumerWithoutCircuit, Severity.Error, fixture, fixture.Position);

        // A route end that is null is dropped by OfType, so a route can connect just one fixture.
        HashSet<FixtureId> connected = electrical.CableRoutes
            .SelectMany(route => new FixtureId?[] { route.StartFixture, route.EndFixture })
            .OfType<FixtureId>()
            .ToHashSet();
        foreach (Fixture fixture in consumers.Where(f => !connected.Contains(f.Id)))
            yield return new Problem(
                    ProblemKind.UnconnectedConsumer, Severity.Error, fixture, fixture.Position);

        foreach (LowVoltageLineSummary line in electrical.LowVoltageLines)
        {
            object element = line;
            // Anchors line-level problems at the line's first consumer, or at the default Vec2
            // when it has none.
            Vec2 where = line.Consumers
                .Select(id => plan.Fixtures[id])
                .FirstOrDefault()?.Position ?? default;

            // Defaults the element to the line and the position to the anchor, and stamps the
            // line's name and id on every problem.
            Problem Of(ProblemKind kind, Severity severity, object? about = null,
                Vec2? at = null) => new(kind, severity, about ?? element, at ?? where)
            {
                CircuitName = line.Name, Circuit = line.Id
            };

            HashSet<FixtureId> reached = electrical.Graph()
                .CircuitDepth(line.Id, false)
                .Keys
                .ToHashSet();
            foreach (Fixture fixture in consumers.Where(fixture =>
                line.Consumers.Contains(fixture.Id) && !reached.Contains(fixture.Id)))
                yield return Of(
                        ProblemKind.ConsumerUnreachable, Severity.Error, fixture, fixture.Position);

            // The limit is strict: a route of exactly 90 m passes, while 90.1 m yields a warning
            // anchored at the line.
            foreach (CableRoute route in
                electrical.CableRoutes
                    .Where(route => route.Circuit == line.Id)
                    .Where(route => route.LengthMetres(plan) > 90m))
            {
                yield return Of(ProblemKind.LowVoltageLineTooLong, Severity.Warning, route);
            }
        }
    }
}
