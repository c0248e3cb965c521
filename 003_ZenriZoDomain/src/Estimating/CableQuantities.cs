using System;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using ZenriZo.Domain.Units;
using DomainCableRoute = ZenriZo.Domain.Model.CableRoute;
using DomainPlanVariant = ZenriZo.Domain.Model.PlanVariant;
using PlanPoint = ZenriZo.Domain.Units.PlanPoint;
using Length = ZenriZo.Domain.Units.Length;

namespace ZenriZo.Domain.Estimating;

using Geometry = NetTopologySuite.Geometries.Geometry;

/// <summary>Deterministic cable quantities.</summary>
public static class CableQuantities
{
    /// <summary>
    /// Total chase length after overlap compaction. Horizontal chase routes on one elevation are
    /// unioned so shared or repeated corridor path is counted once; vertical drops at one plan point
    /// are unioned along the height so a shared riser is counted once too.
    /// </summary>
    public static decimal ChaseMetres(DomainPlanVariant plan)
    {
        var chase = plan.Electrical.Routes.Values.Where(route => route.InChase).ToArray();
        var factory = new GeometryFactory();
        // Routes are grouped by elevation so that only runs at the same height merge. Crossing
        // runs at different heights each count in full.
        var horizontal = chase.GroupBy(route => route.Elevation).Sum(group => UnionLength(
            group
                .Select(route => route.ResolvedPoints(plan))
                .Where(points => points.Length >= 2)
                .Select(points => (Geometry)factory.CreateLineString(
                    points.Select(point => new Coordinate((double)point.X, (double)point.Y)).ToArray()))));
        // Each route end drops from the route's elevation to its fixture's height, or to the route's
        // own end elevation when the fixture cannot be found.
        var vertical = chase
            .SelectMany(route =>
            {
                var points = route.ResolvedPoints(plan);
                if (points.Length < 2)
                {
                    // A route without a drawable path contributes no risers either.
                    return Array.Empty<(PlanPoint Point, decimal From, decimal To)>();
                }
                var startHeight = route.StartFixture is { } startId && plan.Fixtures.TryGetValue(startId, out var start)
                    ? start.Elevation
                    : route.StartElevation;
                var endHeight = route.EndFixture is { } endId && plan.Fixtures.TryGetValue(endId, out var end)
                    ? end.Elevation
                    : route.EndElevation;
                return new (PlanPoint Point, decimal From, decimal To)[]
                {
                    (points[0], startHeight.Millimetres, route.Elevation.Millimetres),
                    (points[^1], endHeight.Millimetres, route.Elevation.Millimetres),
                };
            })
            .GroupBy(drop => drop.Point)
            .Sum(group => UnionLength(
                group
                    .Where(drop => drop.From != drop.To)
                    .Select(drop => (Geometry)factory.CreateLineString(new[]
                    {
                        new Coordinate((double)drop.From, 0d),
                        new Coordinate((double)drop.To, 0d),
                    }))));
        return Length.FromComputed(horizontal + vertical).In(LengthUnit.Metre);
    }

    private static double UnionLength(System.Collections.Generic.IEnumerable<Geometry> lines)
    {
        // Zero-length pieces are dropped and an empty set returns zero, so the union never runs on
        // nothing.
        var geometries = lines.Where(line => line.Length > 0).ToArray();
        return geometries.Length == 0 ? 0 : UnaryUnionOp.Union(geometries).Length;
    }
}
