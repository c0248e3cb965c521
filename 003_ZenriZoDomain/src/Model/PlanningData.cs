namespace ZenriZo.Domain.Model;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Units;

/// <summary>
/// A cable run belonging to a circuit, drawn as a polyline on the plan.
/// By default it is taken to lie both in conduit and in a chase.
/// </summary>
public sealed record CableRoute(
    CableRouteId Id,
    CircuitId Circuit,
    ImmutableArray<PlanPoint> Points)
{
    /// <summary>
    /// Installation is kept separately from the two flags below; nothing here keeps them in step.
    /// </summary>
    public CableRouteInstallation Installation { get; init; }

    /// <summary>The height at which the route runs.</summary>
    public Length Elevation { get; init; }
    /// <summary>The stored height of each end of the run. An end attached to a
    /// fixture takes that fixture's height instead.</summary>
    public Length StartElevation { get; init; }
    public Length EndElevation { get; init; }

    /// <summary>An end can be tied to a fixture, and the start also to a panel;
    /// the resolved geometry then follows them.</summary>
    public FixtureId? StartFixture { get; init; }
    public FixtureId? EndFixture { get; init; }
    public PlanObjectId? StartPanel { get; init; }

    public decimal ReservePercent { get; init; }
    /// <summary>
    /// Both default to true, so a route built without setting them counts as lying in conduit and
    /// in a chase.
    /// </summary>
    public bool InConduit { get; init; } = true;
    public bool InChase { get; init; } = true;

    /// <summary>
    /// The route's vertices with each attached end moved to where its fixture
    /// or panel is in the given plan.
    /// </summary>
    public ImmutableArray<PlanPoint> ResolvedPoints(PlanVariant plan)
    {
        // With fewer than two vertices there is no separate start and end to move, so the points
        // are returned as stored.
        if (Points.Length < 2) return Points;
        var result = Points;
        // A fixture wins over a panel when both are set; a panel is only used for the start, and
        // an id missing from the plan leaves the stored vertex in place.
        if (StartFixture is { } s && plan.Fixtures.TryGetValue(s, out var sf))
            result = result.SetItem(0, sf.Position);
        else if (StartPanel is { } sp && plan.Objects.TryGetValue(sp, out var so))
            result = result.SetItem(0, so.Position);
        if (EndFixture is { } e && plan.Fixtures.TryGetValue(e, out var ef))
            result = result.SetItem(result.Length - 1, ef.Position);
        return result;
    }

    /// <summary>
    /// The route with its start detached from its panel, the start vertex left where the panel
    /// put it in the given plan.
    /// </summary>
    public CableRoute WithoutPanel(PlanVariant before) =>
        this with { StartPanel = null, Points = Points.SetItem(0, ResolvedPoints(before)[0]) };

    /// <summary>The run's length in plan, summed over its segments.</summary>
    public decimal HorizontalMetres(PlanVariant plan)
    {
        var points = ResolvedPoints(plan);
        // A route with fewer than two points gives Range(1, 0), so the sum is zero rather than an
        // error.
        return Enumerable.Range(1, Math.Max(0, points.Length - 1)).Sum(
            index => points[index - 1].DistanceTo(points[index]).In(LengthUnit.Metre));
    }

    /// <summary>The whole run, including the vertical lead between the route's
    /// height and each end.</summary>
    public decimal LengthMetres(PlanVariant plan)
    {
        // Both end heights are resolved against the same plan as the horizontal part, so a moved
        // fixture changes the vertical leads as well as the polyline.
        var start = ResolvedStartElevation(plan);
        var end = ResolvedEndElevation(plan);
        return HorizontalMetres(plan)
               // The vertical lead at each end; Abs because an end may lie
               // above or below the route.
               + Math.Abs((Elevation - start).In(LengthUnit.Metre))
               + Math.Abs((Elevation - end).In(LengthUnit.Metre));
    }

    /// <summary>An end attached to a fixture takes its height from that fixture;
    /// otherwise the stored height is used.</summary>
    public Length ResolvedStartElevation(PlanVariant plan) =>
        StartFixture is { } s && plan.Fixtures.TryGetValue(s, out var f) ? f.Elevation : StartElevation;

    /// <summary>
    /// Only the end's fixture is consulted; the end has no panel property, so its stored height is
    /// used otherwise.
    /// </summary>
    public Length ResolvedEndElevation(PlanVariant plan) =>
        EndFixture is { } e && plan.Fixtures.TryGetValue(e, out var f) ? f.Elevation : EndElevation;

    /// <summary>
    /// The reserve scales the whole run, vertical leads included; for example 12 m with 10 percent
    /// gives 12 × 1.1 = 13.2 m. Zero adds nothing, and a negative percent would shorten the
    /// purchase.
    /// </summary>
    public decimal PurchaseMetres(PlanVariant plan) =>
        LengthMetres(plan) * (1m + ReservePercent / 100m);
}

/// <summary>
/// What is computed for a circuit: its points, load, current and cable.
/// </summary>
public sealed record CircuitLine(
    ElectricalCircuit Circuit,
    int Points,
    decimal PowerWatts,
    decimal CurrentAmps,
    decimal CableMetres,
    decimal PurchaseMetres)
{
    /// <summary>True when the circuit's current exceeds its breaker rating.</summary>
    public bool Overloaded => Circuit.BreakerAmps > 0 && CurrentAmps > Circuit.BreakerAmps;

    /// <summary>Modules taken by the circuit's breaker and protection.</summary>
    public int Modules => Circuit.BreakerModules + Circuit.ProtectionModules;
}
