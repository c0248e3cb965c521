/*
 * Checks a To-Be plan for access conflicts between furniture, doors, walls and passages. Run
 * builds the wall geometry once. It turns each included fixture into a footprint polygon, each
 * fixture opening into an access zone with a height band, and each visible hinged door into a
 * swing sector. It then yields warnings for blocked or clashing zones, for door swings that hit
 * fixtures, and for passages that Measure reports as blocked. Measure can also be called alone. It
 * builds the geometry itself when none is passed.
 */
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

using Geometry = NetTopologySuite.Geometries.Geometry;

/// <summary>
/// AvailableWidth is null when no obstacle lies in the passage's height band. Blocked covers both
/// lack of width and lack of headroom, and HeightBlocked is true only for the headroom case.
/// </summary>
public sealed record PassageClearance(
    Passage Passage,
    double? AvailableWidth,
    bool Blocked,
    bool HeightBlocked);

/// <summary>Required passage gaps and door leaves against the finished To-Be furniture.</summary>
public static class FurnitureAccessChecks
{
    /// <summary>
    /// The result is lazy. Nothing is computed until it is enumerated, and Measure runs only once
    /// the first three loops are done.
    /// </summary>
    public static IEnumerable<Problem> Run(PlanVariant plan, FixtureCatalog catalog, Length ceiling)
    {
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, ceiling);
        var fixtures = Bodies(plan, catalog).ToArray();

        // Hinged doors projected to 2D; their leaves make swing sectors.
        var doors = DoorSwings(plan, geometry).ToArray();

        // Each fixture can have several openings, so a fixture contributes one zone per opening.
        // Each zone carries its own height band.
        var zones = fixtures.SelectMany(entry => entry.Item1.Openings.Select(opening =>
        {
            var (bottom, top) = FurnitureAccessGeometry.Height(entry.Item1, opening, ceiling);
            return (entry.Item1, opening,
                FurnitureAccessGeometry.Polygon(FurnitureAccessGeometry.Opening(entry.Item1, opening)),
                bottom, top);
        })).ToArray();

        foreach (var zone in zones)
        {
            // Only the fixture's own footprint is excluded, by comparing Ids. Walls are taken only
            // within the zone's height band, so a wall segment above or below the opening does not
            // block it.
            if (fixtures.Any(other => other.Item1.Id != zone.Item1.Id
                    && FurnitureAccessGeometry.OverlapHeight(zone.bottom, zone.top, other.Item1)
                    && Intersects(zone.Item3, other.Item2))
                || FurnitureAccessGeometry.Walls(plan, geometry, zone.bottom, zone.top)
                    .Any(wall => Intersects(zone.Item3, wall)))
            {
                yield return new Problem(ProblemKind.FixtureOpeningBlocked, Severity.Warning,
                    zone.Item1.Id, zone.Item1.Position.ToVec2())
                { AccessName = zone.opening.Name, AccessId = zone.opening.Id };
            }

            // Height bands must overlap strictly: a zone ending at 900 and another starting at 900
            // do not conflict. Zones of the same fixture never conflict with each other.
            if (zones.Any(other => other.Item1.Id != zone.Item1.Id
                    && zone.bottom < other.top && other.bottom < zone.top
                    && Intersects(zone.Item3, other.Item3))
                || doors.Any(door => zone.bottom < door.Item5 && door.Item4 < zone.top
                    && Intersects(zone.Item3, door.Item3)))
            {
                yield return new Problem(ProblemKind.FixtureOpeningsConflict, Severity.Warning,
                    zone.Item1.Id, zone.Item1.Position.ToVec2())
                { AccessName = zone.opening.Name, AccessId = zone.opening.Id };
            }
        }

        foreach (var door in doors)
        {
            // Any fixture whose height band overlaps the door leaf and whose footprint cuts the
            // swing sector raises one warning per door, whichever fixture it is.
            if (fixtures.Any(other =>
                    FurnitureAccessGeometry.OverlapHeight(door.Item4, door.Item5, other.Item1)
                    && Intersects(door.Item3, other.Item2)))
            {
                yield return new Problem(ProblemKind.DoorFurnitureBlocked, Severity.Warning,
                    door.Item1, door.Item2);
            }
        }

        // The geometry already built is passed on so that Measure does not rebuild it.
        foreach (var result in Measure(plan, catalog, ceiling, geometry).Where(result => result.Blocked))
        {
            yield return new Problem(
                result.HeightBlocked ? ProblemKind.PassageHeightBlocked : ProblemKind.PassageBlocked,
                Severity.Warning, result.Passage.Id, result.Passage.Start.ToVec2())
            {
                AccessName = result.Passage.Name,
                AvailableWidth = result.AvailableWidth,
                RequiredWidth = result.Passage.Width,
            };
        }
    }

    /// <summary>
    /// For each passage, the available width is twice the smallest distance from any obstacle to
    /// the passage axis. An obstacle 400 from the axis gives 800, which blocks a passage that needs
    /// 900. An obstacle lying across the axis has distance 0, so the passage is blocked.
    /// </summary>
    public static IReadOnlyList<PassageClearance> Measure(
        PlanVariant plan, FixtureCatalog catalog, Length ceiling, PlanGeometry? geometry = null)
    {
        geometry ??= WallGeometry.Build(plan.Walls, PlanView.ToBe, ceiling);
        var fixtures = Bodies(plan, catalog).ToArray();
        var outlines = RoomDetection.Detect(plan.Walls, PlanView.ToBe);

        // Rooms whose outline is not detected add no ceiling regions. Their corridors are then
        // only judged against the general ceiling height.
        var regions = plan.Rooms.Values.SelectMany(room =>
        {
            var outline = RoomDetection.OutlineOf(room, outlines);
            return outline is null
                ? (IReadOnlyList<CeilingRegion>)[]
                : CeilingFinishLayout.OfRoom(plan, room, outline, ceiling).Regions;
        }).ToArray();

        var results = new List<PassageClearance>();
        foreach (var passage in plan.Passages)
        {
            // Obstacles are fixture footprints and wall segments that reach into the band from the
            // floor up to the passage height.
            var obstacles = fixtures
                .Where(entry => FurnitureAccessGeometry.OverlapHeight(0m, passage.Height, entry.Item1))
                .Select(entry => entry.Item2)
                .Concat(FurnitureAccessGeometry.Walls(plan, geometry, 0m, passage.Height));

            // With IncludeOpenings set, fixture access zones and door swings in the same band also
            // count as obstacles.
            if (passage.IncludeOpenings)
            {
                obstacles = obstacles
                    .Concat(fixtures.SelectMany(entry => entry.Item1.Openings
                        .Where(opening =>
                        {
                            var (bottom, top) = FurnitureAccessGeometry.Height(entry.Item1, opening, ceiling);
                            return bottom < passage.Height && top > 0m;
                        })
                        .Select(opening => FurnitureAccessGeometry.Polygon(
                            FurnitureAccessGeometry.Opening(entry.Item1, opening)))))
                    .Concat(DoorSwings(plan, geometry)
                        .Where(door => door.Item4 < passage.Height && door.Item5 > 0m)
                        .Select(door => door.Item3));
            }

            var list = obstacles.ToList();
            var axis = FurnitureAccessGeometry.Axis(passage);
            double? available = list.Count == 0 ? null : 2 * list.Min(obstacle => obstacle.Distance(axis));

            var corridor = FurnitureAccessGeometry.Polygon(FurnitureAccessGeometry.Corridor(passage));
            // A ceiling region lower than the passage height blocks headroom only where it
            // actually overlaps the corridor by more than one square unit.
            var headroom = regions
                .Where(region => region.Height.Millimetres < passage.Height
                    && Intersects(corridor, region.Shape))
                .ToArray();
            var headroomBlocked = headroom.Length > 0;
            // When the general ceiling is too low, any part of the corridor not covered by a
            // ceiling region falls back to that ceiling height. A leftover area above one square
            // unit therefore blocks the passage.
            if (ceiling.Millimetres < passage.Height)
            {
                var canopy = regions.Aggregate(corridor, (remaining, region) => remaining.Difference(region.Shape));
                headroomBlocked |= canopy.Area > 1;
            }

            results.Add(new PassageClearance(passage, available,
                // Strictly below: a butt at exactly the minimum is the passable case.
                headroomBlocked || (available is { } width && width + 0.000001 < (double)passage.Width),
                headroomBlocked));
        }

        return results;
    }

    /// <summary>
    /// A fixture whose type is not in the catalog has a null discipline and is still included.
    /// Fixtures of disciplines outside the listed ones are left out of every check.
    /// </summary>
    public static IEnumerable<(Fixture, Geometry)> Bodies(PlanVariant plan, FixtureCatalog catalog) =>
        plan.Fixtures.Values
            .Where(fixture => catalog.Type(fixture.Type)?.Discipline is null or
                FixtureDiscipline.Furniture or FixtureDiscipline.Appliance
                    or FixtureDiscipline.Plumbing or FixtureDiscipline.Other)
            .Select(fixture => (fixture, FurnitureAccessGeometry.Polygon(fixture.Corners(catalog.Type(fixture.Type)))));

    /// <summary>
    /// The envelope test skips the costly intersection when the boxes are apart. The area threshold
    /// makes edge contact and slivers of one square unit or less count as no overlap.
    /// </summary>
    private static bool Intersects(Geometry one, Geometry other) =>
        one.EnvelopeInternal.Intersects(other.EnvelopeInternal) && one.Intersection(other).Area > 1;

    /// <summary>Hinged doors projected onto the To-Be plan, with their height band.</summary>
    public static IEnumerable<(OpeningId Id, Vec2 Hinge, Geometry Body, decimal Bottom, decimal Top)> DoorSwings(
        PlanVariant plan, PlanGeometry geometry)
    {
        foreach (var opening in plan.Walls.Openings.Values.Where(opening =>
            opening.Kind == OpeningKind.Door && opening.Status.IsVisibleIn(PlanView.ToBe)))
        {
            // Doors with no gap in the built wall geometry are skipped, not reported.
            if (!geometry.Openings.TryGetValue(opening.Id, out var gap))
            {
                continue;
            }

            // The hinge and free corners sit at opposite ends of the gap on the same face: the
            // left face for left-swinging doors and the right face otherwise. HingeAtEnd chooses
            // which end holds the hinge.
            var hinge = opening.HingeAtEnd
                ? opening.SwingsLeft ? gap.LeftEnd : gap.RightEnd
                : opening.SwingsLeft ? gap.LeftStart : gap.RightStart;
            var free = opening.HingeAtEnd
                ? opening.SwingsLeft ? gap.LeftStart : gap.RightStart
                : opening.SwingsLeft ? gap.LeftEnd : gap.RightEnd;
            var into = opening.SwingsLeft ? gap.Direction.LeftNormal() : -gap.Direction.LeftNormal();

            // Signed area decides which side the quarter opens towards.
            var travel = free - hinge;
            // The sector starts along the leaf direction from hinge to free corner. It sweeps a
            // quarter turn towards the swing side, counter-clockwise when the cross product is
            // non-negative and clockwise otherwise.
            var start = Vec2.Cross(travel, into) >= 0 ? Math.PI / 2 : -Math.PI / 2;

            // The sector radius is the door width. The height band runs from the sill to the sill
            // plus the door height.
            yield return (opening.Id, hinge,
                FurnitureAccessGeometry.Polygon(FurnitureAccessGeometry.Sector(
                    hinge, opening.Width.ToDouble(), travel.Angle(), start)),
                opening.SillHeight.Millimetres, opening.SillHeight.Millimetres + opening.Height.Millimetres);
        }
    }
}
