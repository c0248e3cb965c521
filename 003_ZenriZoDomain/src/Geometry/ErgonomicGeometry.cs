using NetTopologySuite.Geometries;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

/// The three work centres of a kitchen, the legs between their fronts, and whether a
/// passage runs through the triangle.
public sealed record KitchenResult(KitchenWorkTriangle Kitchen, IReadOnlyList<WorkCentre> Centres,
    IReadOnlyList<KitchenLeg> Legs, bool PassageThrough)
{
    public decimal Perimeter => Legs.Sum(leg => leg.Millimetres);
}

/// Distances and clashes are computed once, here, and consumed by the validator, the
/// placement and the kitchen metrics. This owns the vocabulary and the directions so they
/// cannot drift.
public static class ErgonomicGeometry
{
    private static readonly GeometryFactory Factory = new();

    /// The front is the rotation, not an axis. Once furniture turns for walking space,
    /// a centre or front measured on world X/Y no longer follows the object.
    public static Vec2 Front(Fixture fixture)
    {
        // Rotation is in degrees; the front sits half the depth from the position along the
        // rotated Y axis.
        var radians = fixture.Rotation * Math.PI / 180;

        // At rotation 0 the front is position + (0, depth/2); at 90 it is position + (-depth/2,
        // 0), matching the corners' normal.
        return fixture.Position.ToVec2() + new Vec2(-Math.Sin(radians), Math.Cos(radians)) *
            fixture.Depth.ToDouble() / 2;
    }

    public static decimal? Measure(PlanVariant plan, SpatialRule rule, FixtureCatalog catalog)
    {
        // Without the first fixture nothing can be measured, so every measure yields null.
        if (!plan.Fixtures.TryGetValue(rule.First, out var first))
        {
            return null;
        }

        // A missing or unknown second key leaves second null, which sends every two-fixture
        // measure to null.
        var second = rule.Second is { } key && plan.Fixtures.TryGetValue(key, out var other)
            ? other : null;

        return rule.Measure switch
        {
            SpatialMeasure.CentreDistance when second is not null => (decimal)Vec2.Distance(first.Position.ToVec2(), second.Position.ToVec2()),
            SpatialMeasure.FrontDistance when second is not null => (decimal)Vec2.Distance(Front(first), Front(second)),
            // The same polygons the validator tests.
            SpatialMeasure.PlanClearance when second is not null =>
                (decimal)FurnitureAccessGeometry.Polygon(first.Corners(catalog.Type(first.Type)))
                    .Distance(FurnitureAccessGeometry.Polygon(second.Corners(catalog.Type(second.Type)))),
            SpatialMeasure.VerticalClearance when second is not null && first.Height.IsPositive && second.Height.IsPositive =>
                Math.Max(0, Math.Max(first.Elevation.Millimetres - second.Elevation.Millimetres - second.Height.Millimetres,
                    second.Elevation.Millimetres - first.Elevation.Millimetres - first.Height.Millimetres)),
            SpatialMeasure.MountingHeight => first.Elevation.Millimetres,
            SpatialMeasure.Width => first.Width.Millimetres,
            SpatialMeasure.Depth => first.Depth.Millimetres,
            SpatialMeasure.Height when first.Height.IsPositive => first.Height.Millimetres,
            // A named source's draw, or nothing. Zero would read as a source nobody blamed.
            SpatialMeasure.Power when first.PowerWatts > 0 => first.PowerWatts,
            _ => null
        };
    }

    public static KitchenResult Kitchen(PlanVariant plan, KitchenWorkTriangle kitchen,
        FixtureCatalog catalog, Length ceiling)
    {
        var centres = new[] { kitchen.Refrigerator, kitchen.Sink, kitchen.Cooktop }
            .OfType<FixtureId>()
            .Where(plan.Fixtures.ContainsKey)
            .Select(id => new WorkCentre(plan.Fixtures[id], Front(plan.Fixtures[id]))).ToArray();

        // Fewer than three centres present yields no legs and no passage, so Perimeter is zero.
        if (centres.Length != 3)
        {
            return new KitchenResult(kitchen, centres, Array.Empty<KitchenLeg>(), false);
        }

        var building = WallGeometry.Build(plan.Walls, PlanView.ToBe, ceiling);
        // Only wall parts within the floor-to-clear-height band can block a leg.
        var walls = FurnitureAccessGeometry.Walls(plan, building, 0m, kitchen.ClearHeight).ToArray();

        // A work centre and whatever it is attached to, followed up the chain, belong to
        // the triangle and are never obstacles on its legs.
        var owners = centres.Select(centre => centre.Fixture.Id).ToHashSet();

        foreach (var centre in centres)
        {
            var seen = new HashSet<FixtureId>();
            var current = centre.Fixture.AttachedTo;

            // The seen set stops a cycle in the attachment chain; a missing support ends the walk.
            while (current is { } id && seen.Add(id) && plan.Fixtures.TryGetValue(id, out var support))
            {
                owners.Add(id);
                current = support.AttachedTo;
            }
        }

        // Only fixtures reaching into the band from the floor to the clear height obstruct a leg.
        var obstacles = plan.Fixtures.Values
            .Where(fixture => !owners.Contains(fixture.Id) && FurnitureAccessGeometry.OverlapHeight(0m, kitchen.ClearHeight, fixture))
            .Select(fixture => FurnitureAccessGeometry.Polygon(fixture.Corners(catalog.Type(fixture.Type)))).ToList();

        // Plan objects obstruct a leg too. Beams and electrical panels are left out.
        obstacles.AddRange(plan.Objects.Values
            .Where(item => item.Status.IsVisibleIn(PlanView.ToBe)
                && item.Kind != PlanObjectKind.Beam && item.Kind != PlanObjectKind.ElectricalPanel)
            .Select(item => FurnitureAccessGeometry.Polygon(item.Corners())));

        var legs = centres.Select((centre, index) =>
        {
            // Legs run refrigerator to sink, sink to cooktop, and cooktop back to refrigerator.
            var next = centres[(index + 1) % centres.Length];
            var line = Line(centre.Front, next.Front);
            var metres = (decimal)line.Length;
            // Blocked is the longest single overlap with one obstacle, not the sum over obstacles;
            // zero when there are none.
            var blocked = (decimal)(obstacles.Select(obstacle => line.Intersection(obstacle).Length).DefaultIfEmpty(0).Max());
            // Touches of 1 mm or less, such as a front resting on a wall face, do not count as
            // hitting a wall.
            var wall = walls.Any(wall => line.Intersection(wall).Length > 1);

            return new KitchenLeg(centre, next, metres, blocked, wall);
        }).ToArray();

        // A passage whose axis crosses the area between the three fronts runs through
        // the triangle.
        var area = FurnitureAccessGeometry.Polygon(centres.Select(centre => centre.Front).ToArray());

        // A degenerate triangle of 1 mm² or less, with collinear fronts, never reports a passage.
        var passage = area.Area > 1 && plan.Passages.Any(passage => FurnitureAccessGeometry.Axis(passage).Intersection(area).Length > 1);

        return new KitchenResult(kitchen, centres, legs, passage);
    }

    private static LineString Line(Vec2 first, Vec2 second) => Factory.CreateLineString(
        [new Coordinate(first.X, first.Y), new Coordinate(second.X, second.Y)]);
}

/// One part of a room's floor with its own finish and tiling layout.
public sealed record FloorFinishRegion(FloorFinishZone? Zone, string Finish, NetTopologySuite.Geometries.Geometry Shape, TilingSettings Layout)
{
    /// <summary>
    /// Shape is in millimetres, so 1,000,000 mm² make 1 m².
    /// </summary>
    public decimal SquareMetres => (decimal)Shape.Area / 1_000_000m;
}

public static class FloorFinishLayout
{
    /// The finish at a point: the last zone that covers it, else the room's floor
    /// finish from the catalog.
    public static string? At(Room room, Vec2 point, Estimating.Catalog catalog)
    {
        var factory = new GeometryFactory();
        var coordinate = new Coordinate(point.X, point.Y);

        // LastOrDefault makes the latest zone win where zones overlap; a point on a zone's edge
        // counts as covered.
        return room.Finish.FloorZones.LastOrDefault(zone =>
            RoughLayout.Polygon(zone.Outline).Covers(factory.CreatePoint(coordinate)))?.Finish
            ?? catalog.FinishOf(room, FinishSurface.Floor)?.Code;
    }

    /// Where two different finishes meet, one joint per pair of regions that share a boundary.
    /// Derives from the regions; stored nowhere.
    public static IReadOnlyList<NetTopologySuite.Geometries.Geometry> Joints(IReadOnlyList<FloorFinishRegion> regions)
    {
        var joints = new List<NetTopologySuite.Geometries.Geometry>();

        for (var first = 0; first < regions.Count; first++)
        {
            for (var second = first + 1; second < regions.Count; second++)
            {
                // Regions with the same finish need no joint even when they touch.
                if (regions[first].Finish == regions[second].Finish)
                {
                    continue;
                }

                // Boundaries that only meet at a point have zero length and are skipped by the
                // threshold below.
                var shared = regions[first].Shape.Boundary.Intersection(regions[second].Shape.Boundary);

                if (shared.Length > 0.01)
                {
                    joints.Add(shared);
                }
            }
        }

        return joints;
    }

    /// The room's floor split by its zones in order: the room's own material and
    /// layout everywhere no zone has claimed yet, each zone's own over what it draws. Later
    /// zones win where they overlap, the order the document already draws them in.
    public static IReadOnlyList<FloorFinishRegion> OfRoom(Room room, DetectedRoom outline, Estimating.Catalog catalog)
    {
        var footprint = SurfaceLayout.Footprint(outline);

        // The base region starts as the whole footprint; its finish may be null when the catalog
        // has no floor finish.
        var regions = new List<FloorFinishRegion>
        {
            new(null, catalog.FinishOf(room, FinishSurface.Floor)?.Code, footprint, room.Finish.FloorLayout)
        };

        foreach (var zone in room.Finish.FloorZones)
        {
            // Clipping to the footprint keeps a zone from claiming floor outside the room.
            var patch = RoughLayout.Polygon(zone.Outline).Intersection(footprint);

            // Every earlier region, zones included, loses the new patch, so later zones overwrite
            // earlier ones.
            regions = regions
                .Select(region => region with { Shape = region.Shape.Difference(patch) })
                .Where(region => region.Shape.Area > 0.01)
                .ToList();

            if (patch.Area > 0.01)
            {
                regions.Add(new FloorFinishRegion(zone, zone.Finish, patch, zone.Layout));
            }
        }

        return regions;
    }
}
