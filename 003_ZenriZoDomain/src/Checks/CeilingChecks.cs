using NetTopologySuite.Geometries;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// Ceiling plausibility checks for rooms that have ceiling zones drawn:
///
/// CeilingUnknownFinish  -- the zone's finish or its EdgeFinish is not a
///                          ceiling finish in the catalog
/// CeilingEmptyZone      -- a zone that no region of the room's ceiling
///                          layout is assigned to
/// CeilingAboveSurvey    -- a finished region lies higher than the lowest
///                          height mark inside it (or the room's surveyed
///                          ceiling height), or higher than a wall face it
///                          runs along
/// CeilingFixtureCollision -- a floor-standing fixture reaches above a
///                          finished region it overlaps
/// CeilingBelowOpening   -- a through-opening reaches above a finished
///                          region running along its wall
///
/// The rooms are selected the same way the takeoff selects them, so the
/// checks and the measure always speak about the same set of zones.
/// </summary>
public static class CeilingChecks
{
    public static IEnumerable<Problem> Run(
        PlanVariant plan, Catalog catalog, FixtureCatalog fixtures, Length ceiling)
    {
        // Rooms are detected in the to-be view, so walls that are only visible in other views do
        // not shape the outlines.
        var detected = RoomDetection.Detect(plan.Walls, PlanView.ToBe);

        // the same condition as the takeoff
        foreach (var room in plan.Rooms.Values.Where(r => !r.Finish.CeilingZones.IsEmpty))
        {
            var outline = RoomDetection.OutlineOf(room, detected);
            if (outline == null) continue; // the orphan check has the finding already

            // The layout is built once per room and shared by the zone, region and wall checks
            // below.
            var layout = CeilingFinishLayout.OfRoom(plan, room, outline, ceiling, catalog);
            var surveyCeiling = Measures.HeightOf(plan, outline, room, ceiling);

            foreach (var zone in room.Finish.CeilingZones)
            {
                var finish = catalog.Finish(zone.Finish);
                var edgeFinish = catalog.Finish(zone.EdgeFinish);
                // A zone is reported once, even if both its finish and its edge finish are wrong.
                if (finish == null || finish.Surface != FinishSurface.Ceiling
                    || edgeFinish == null || edgeFinish.Surface != FinishSurface.Ceiling)
                {
                    yield return new Problem(ProblemKind.CeilingUnknownFinish,
                        Severity.Warning, room.Id, outline.LabelPoint);
                }

                // a zone that no region of the layout belongs to has been
                // drawn, but covers nothing
                if (layout.Regions.All(r => r.Zone?.Id != zone.Id))
                {
                    yield return new Problem(ProblemKind.CeilingEmptyZone,
                        Severity.Notice, room.Id, outline.LabelPoint);
                }
            }

            foreach (var region in layout.Regions.Where(r => r.Zone != null))
            {
                // LOWEST height mark INSIDE the region; if none is there,
                // the room's surveyed ceiling height applies
                var lowest = plan.HeightMarks.Values
                    .Where(m => m.CeilingHeight.HasValue
                        && region.Shape.Covers(
                            new GeometryFactory().CreatePoint(
                                new Coordinate((double)m.Position.X, (double)m.Position.Y))))
                    .Select(m => m.CeilingHeight!.Value)
                    .DefaultIfEmpty(surveyCeiling).Min();
                // Only a region strictly higher than the limit is flagged; a region exactly at the
                // lowest mark passes.
                if (region.Height > lowest)
                {
                    yield return new Problem(ProblemKind.CeilingAboveSurvey,
                        Severity.Error, room.Id, outline.LabelPoint);
                }

                // a floor standing element whose plan footprint overlaps this
                // region rises higher than the region there. Actual overlap
                // instead of bounding box.
                foreach (var fixture in plan.Fixtures.Values.Where(
                    f => fixtures.Type(f.Type)?.Discipline is FixtureDiscipline.Plumbing
                        or FixtureDiscipline.Heating
                        or FixtureDiscipline.Ventilation
                        or FixtureDiscipline.Furniture))
                {
                    // A fixture whose top is at or below the region's height cannot collide, so
                    // the footprint is never built for it.
                    if (fixture.Elevation + fixture.Height <= region.Height) continue;
                    var footprint = fixture.Corners(fixtures.Type(fixture.Type))
                        .Select(corner => new Coordinate(corner.X, corner.Y)).ToArray();
                    // The first corner is appended to close the ring, which a polygon requires.
                    var polygon = new GeometryFactory().CreatePolygon(
                        footprint.Concat([footprint[0]]).ToArray());
                    // An overlap of up to one square plan unit is ignored, so footprints that only
                    // touch the region along an edge are not reported.
                    if (polygon.Intersection(region.Shape).Area > 1d)
                    {
                        yield return new Problem(ProblemKind.CeilingFixtureConflict,
                            Severity.Error, fixture.Id, fixture.Position.ToVec2());
                    }
                }
            }

            // wall by wall: each face of this room gets the spans of the
            // finished regions running along it
            var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, surveyCeiling);
            foreach (var (wall, face) in RoomFaces.Of(plan.Walls, geometry, outline))
            {
                // Spans of regions without a zone are dropped, so only drawn finishes are compared
                // with the wall and its openings.
                var spans = layout.WallSpans(face).Where(span => span.Region.Zone != null).ToArray();

                // the wall is lower there than the ceiling is high
                if (spans.Any(span => span.Region.Height.ToDouble() > Math.Min(
                    face.Height.ToDouble() + (face.EndHeight - face.Height).ToDouble() * span.From / face.Length.ToDouble(),
                    face.Height.ToDouble() + (face.EndHeight - face.Height).ToDouble() * span.To / face.Length.ToDouble())))
                {
                    yield return new Problem(ProblemKind.CeilingAboveSurvey,
                        Severity.Error, room.Id, outline.LabelPoint);
                }

                // a through-opening on this wall that reaches above a finished
                // region running along the same stretch of the face
                foreach (var opening in plan.Walls.OpeningsIn(wall.Id)
                    .Where(o => o.Status.IsVisibleIn(PlanView.ToBe) && o.GoesThrough))
                {
                    // The opening's offsets are measured along the wall path and are rescaled to
                    // the face length, so they compare with the span positions, which run along
                    // the face. Example: a 4 m path, a 3.8 m face, and an opening from 1 m to 2 m
                    // give 0.95 m to 1.9 m on the face.
                    var from = opening.Start.ToDouble() * face.Length.ToDouble()
                        / plan.Walls.PathOf(wall.Id).Length;
                    var to = opening.End.ToDouble() * face.Length.ToDouble()
                        / plan.Walls.PathOf(wall.Id).Length;
                    // The span and the opening must overlap with a length above zero; if they only
                    // touch at an end, nothing is reported.
                    if (spans.Any(span => span.From < to && span.To > from
                        && span.Region.Height < opening.SillHeight + opening.Height))
                    {
                        yield return new Problem(ProblemKind.CeilingOpeningConflict,
                            Severity.Error, opening.Id,
                            plan.Walls.PathOf(wall.Id).PointAt(
                                opening.CenterOffset.ToDouble(), 0));
                    }
                }
            }
        }
    }
}
