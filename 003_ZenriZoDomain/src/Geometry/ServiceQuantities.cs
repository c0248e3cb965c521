/*
 * Sums the length of service routes marked as in chase, divided by 1000, so that stretches shared
 * by routes count once. Each route's resolved points become consecutive segments, split three
 * ways: level runs are unioned in plan per elevation, purely vertical runs have their elevation
 * ranges merged per plan location, and sloped runs are added one by one at full distance.
 */
using System.Collections.Immutable;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

public static class ServiceQuantities
{
    public static decimal ChaseMetres(PlanVariant plan)
    {
        var factory = new GeometryFactory();
        var routeSegments = plan.Services.Routes
            .Where(route => route.InChase)
            .SelectMany(route =>
            {
                // A route with one point yields no segments, but with none Range gets a count of
                // -1 and throws.
                var points = route.ResolvedPoints(plan);
                return Enumerable.Range(1, points.Length - 1)
                    .Select(index => (A: points[index - 1], B: points[index]));
            })
            .ToArray();

        decimal total = 0m;
        foreach (var elevation in routeSegments.Where(segment => segment.A.Z == segment.B.Z).GroupBy(segment => segment.A.Z))
        {
            var lines = elevation
                .Where(segment => segment.A.PlanPoint != segment.B.PlanPoint)
                .Select(segment => factory.CreateLineString([
                    new Coordinate((double)segment.A.X, (double)segment.A.Y),
                    new Coordinate((double)segment.B.X, (double)segment.B.Y)]))
                .ToArray();
            if (lines.Length > 0)
            {
                // The union dissolves overlapping and collinear lines, so two routes sharing a run
                // at one height add its length once.
                total += (decimal)UnaryUnionOp.Union(lines).Length / 1000m;
            }
        }

        // Vertical-only transitions form a vertical line at a plan location. Merge their
        // elevation ranges per location and count duplicate ranges once.
        total += routeSegments
            .Where(segment => segment.A.PlanPoint == segment.B.PlanPoint)
            .GroupBy(segment => segment.A.PlanPoint)
            .Sum(group =>
            {
                var ranges = group
                    .Select(segment => (Min: Math.Min(segment.A.Z, segment.B.Z), Max: Math.Max(segment.A.Z, segment.B.Z)))
                    .OrderBy(segment => segment.Min)
                    .ToArray();
                decimal covered = 0m;
                decimal currentEnd = ranges[0].Min;
                foreach (var range in ranges)
                {
                    // Only the part above the highest end so far counts: ranges 0–3000, 2000–5000
                    // and 6000–7000 add 3000, 2000 and 1000, giving 6000.
                    covered += Math.Max(0m, range.Max - Math.Max(currentEnd, range.Min));
                    currentEnd = Math.Max(currentEnd, range.Max);
                }

                return covered / 1000m;
            });

        return total + routeSegments
            .Where(segment => segment.A.Z != segment.B.Z && segment.A.PlanPoint != segment.B.PlanPoint)
            .Sum(segment => segment.A.DistanceTo(segment.B)) / 1000m;
    }
}
