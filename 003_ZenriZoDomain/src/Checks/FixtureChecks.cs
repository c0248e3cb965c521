/*
 * Finds fixture bodies that overlap in plan and height, and fixtures whose service zone a wall or
 * another body enters. Outlines become NetTopologySuite polygons indexed once in an STR tree, so
 * each fixture queries only neighbours whose envelopes touch its own. Results stream lazily: one
 * problem per overlapping pair, at most one blocked-service problem per fixture.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// The fixtures placed in a variant: bodies that overlap, and service
/// zones a wall or another fixture stands in. Fixtures attached to one
/// another, or to the same host, are exempt.
/// </summary>
public static class FixtureChecks
{
    private static readonly GeometryFactory Factory = new();

    public static IEnumerable<Problem> Run(
        PlanVariant plan,
        FixtureCatalog catalog,
        Length? ceiling = null)
    {
        // Without a ceiling, 2700 mm is used both for the wall geometry and as the top of the band
        // of a fixture that has no height.
        var height = ceiling ?? Length.Mm(2700);
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, height);
        // Only the four listed disciplines have bodies; a fixture whose type is missing from the
        // catalog gets none and is never checked.
        var bodies = plan.Fixtures.Values
            .Where(fixture => catalog.Type(fixture.Type)?.Discipline is
                FixtureDiscipline.Furniture
                or FixtureDiscipline.Appliance
                or FixtureDiscipline.Plumbing
                or FixtureDiscipline.Heating)
            .Select(fixture => (fixture, geometry: Polygon(fixture.Corners(catalog.Type(fixture.Type)))))
            .ToDictionary(entry => entry.fixture.Id, entry => entry);
        var tree = new STRtree<FixtureId>();
        foreach (var (id, entry) in bodies)
        {
            tree.Insert(entry.geometry.EnvelopeInternal, id);
        }
        // The tree must be built after every insert and before the first query.
        tree.Build();

        foreach (var (id, entry) in bodies)
        {
            // Keeping only larger ids tests each pair once and skips the fixture itself; the
            // problem goes to the smaller id. The shared area must exceed 100 square units, so
            // touching edges do not count.
            foreach (var other in tree.Query(entry.geometry.EnvelopeInternal)
                .Where(other => other.Value.CompareTo(id.Value) > 0))
            {
                var rival = bodies[other];
                if (Independent(entry.fixture, rival.fixture)
                    && OverlapHeight(entry.fixture, rival.fixture)
                    && entry.geometry.Intersection(rival.geometry).Area > 100)
                {
                    yield return new Problem(ProblemKind.FixturesOverlap, Severity.Warning, id, entry.fixture.Position.ToVec2());
                }
            }
            if (!entry.fixture.ServiceDepth.IsPositive)
            {
                continue;
            }
            var zone = Polygon(entry.fixture.ServiceZone());
            var bottom = entry.fixture.Elevation.Millimetres;
            // Service band example: elevation 300 with no height and a 2700 ceiling gives 300 to
            // 3000.
            var top = bottom + (entry.fixture.Height.IsPositive
                ? entry.fixture.Height.Millimetres
                : height.Millimetres);
            // Any wall in the band covering more than one square unit of the zone blocks it;
            // rivals are then checked in both id directions, stopping at the first hit.
            var blocked = FurnitureAccessGeometry.Walls(plan, geometry, bottom, top)
                .Any(wall => zone.Intersection(wall).Area > 1);
            foreach (var other in tree.Query(zone.EnvelopeInternal).Where(other => other != id))
            {
                var rival = bodies[other];
                if (Independent(entry.fixture, rival.fixture)
                    && OverlapHeight(entry.fixture, rival.fixture)
                    && zone.Intersection(rival.geometry).Area > 100)
                {
                    blocked = true;
                    break;
                }
            }
            if (blocked)
            {
                yield return new Problem(ProblemKind.FixtureServiceBlocked, Severity.Warning, id, entry.fixture.Position.ToVec2());
            }
        }
    }

    /// <summary>
    /// Exempt when either is attached to the other, or both hang on the same non-null host.
    /// </summary>
    private static bool Independent(Fixture one, Fixture other)
        => one.AttachedTo != other.Id && other.AttachedTo != one.Id
            && (one.AttachedTo is null || one.AttachedTo != other.AttachedTo);

    // Two bodies crowd each other only where their height bands
    // overlap; a body without a height counts at every height.
    private static bool OverlapHeight(Fixture one, Fixture other)
        => !one.Height.IsPositive || !other.Height.IsPositive
            || (one.Elevation < other.Elevation + other.Height
                && other.Elevation < one.Elevation + one.Height);

    /// <summary>
    /// Repeats the first point to close the ring, as NetTopologySuite requires; an empty list fails
    /// at points[0].
    /// </summary>
    private static Polygon Polygon(IReadOnlyList<Vec2> points)
        => Factory.CreatePolygon(points.Append(points[0])
            .Select(point => new Coordinate(point.X, point.Y)).ToArray());
}
