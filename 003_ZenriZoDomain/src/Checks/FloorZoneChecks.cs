/*
 * Checks each room's floor zones against the finish catalog and the laid-out finish regions,
 * placing every problem at the room's label point.
 */
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Checks;

public static class FloorZoneChecks
{
    public static IEnumerable<Problem> Run(PlanVariant plan, Catalog catalog)
    {
        var detected = RoomDetection.Detect(plan.Walls, PlanView.ToBe);
        foreach (var room in plan.Rooms.Values.Where(room => !room.Finish.FloorZones.IsEmpty))
        {
            var outline = RoomDetection.OutlineOf(room, detected);
            // Rooms whose outline wall detection cannot find are skipped without any problem.
            if (outline is null)
            {
                continue;
            }
            var regions = FloorFinishLayout.OfRoom(room, outline, catalog);
            foreach (var zone in room.Finish.FloorZones)
            {
                var entry = catalog.Finish(zone.Finish);
                // A finish missing from the catalog or not meant for floors warns; an unused zone
                // also gets a notice, so one zone may report twice.
                if (entry is null || entry.Surface != FinishSurface.Floor)
                {
                    yield return new Problem(ProblemKind.FloorZoneUnknownFinish, Severity.Warning, room.Id, outline.LabelPoint);
                }
                if (!regions.Any(region => region.Zone?.Id == zone.Id))
                {
                    yield return new Problem(ProblemKind.FloorZoneEmpty, Severity.Notice, room.Id, outline.LabelPoint);
                }
            }
        }
    }
}
