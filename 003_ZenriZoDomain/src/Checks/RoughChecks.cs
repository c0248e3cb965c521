/*
 * Checks each room's rough-construction setup against the layout calculated for it. Room outlines
 * are detected once from the to-be walls. Each room is matched to its outline, and RoughLayout.Of
 * then computes its zones and quantities. Every problem points at the room and is shown at the
 * outline's label point. A room that has rough settings but no matching outline is skipped without
 * any problem.
 */
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// Prüft Rohbaukonfigurationen gegen ihren eigenen berechneten Zustand.
/// </summary>
public static class RoughChecks
{
    public static IEnumerable<Problem> Run(PlanVariant plan, Length ceiling, Catalog catalog)
    {
        IReadOnlyList<DetectedRoom> outlines = RoomDetection.Detect(plan.Walls, PlanView.ToBe);

        // A room is checked if it has a configured rough setup, screed to level, or at least one
        // zone.
        foreach (Room room in plan.Rooms.Values.Where(room =>
            room.Rough.IsConfigured || room.Rough.ScreedToLevel || room.Rough.Zones.Length > 0))
        {
            DetectedRoom? outline = RoomDetection.OutlineOf(room, outlines);
            if (outline is null)
            {
                continue;
            }

            RoughLayout layout = RoughLayout.Of(plan, room, outline, ceiling, catalog);
            Vec2 where = outline.LabelPoint;

            // Zones whose Kind is the default value are ignored. One zone can yield both an
            // unknown-work warning and a wall or empty-zone problem.
            foreach (WorkZone zone in room.Rough.Zones.Where(zone => zone.Kind != default))
            {
                if (!catalog.Works.Any(work => work.Code == zone.Code))
                {
                    yield return new Problem(ProblemKind.RoughUnknownWork, Severity.Warning, room.Id, where);
                }

                WallZoneFace? face = zone.Face;
                // A zone tied to a wall that no longer exists is reported as missing. Only
                // otherwise is it tested for being empty, meaning the layout resolved nothing for
                // it.
                if (face is not null && !plan.Walls.Walls.ContainsKey(face.Wall))
                {
                    yield return new Problem(ProblemKind.RoughMissingWall, Severity.Warning, room.Id, where);
                }
                else if (!layout.Zones.Any(resolved => resolved.Zone.Id == zone.Id))
                {
                    yield return new Problem(ProblemKind.RoughEmptyZone, Severity.Notice, room.Id, where);
                }
            }

            if (layout.Quantities.Any(quantity => quantity.InsufficientHeight))
            {
                yield return new Problem(ProblemKind.RoughInsufficientHeight, Severity.Error, room.Id, where);
            }

            // With screed to level, a floor that is not a single plane is reported as an
            // assumption.
            if (room.Rough.ScreedToLevel && !layout.FloorLevels.IsPlane)
            {
                yield return new Problem(ProblemKind.RoughFloorAssumed, Severity.Notice, room.Id, where);
            }

            if (layout.Quantities.Any(quantity => quantity.Kind == WorkZoneKind.Plaster && quantity.Basis == RoughBasis.Assumed))
            {
                yield return new Problem(ProblemKind.RoughWallAssumed, Severity.Notice, room.Id, where);
            }

            if (room.Rough.CheckProductLimits)
            {
                HashSet<string> warned = [];
                // Quantities with zero area are skipped. A quantity is skipped when its work code
                // has no limits, or when its minimum and maximum thickness lie within the limits.
                // The under-tile minimum is compared only when both the quantity and the limits
                // give a value. Because warned.Add runs only for out-of-limit quantities, each
                // code warns at most once per room and reports the first offending quantity. For
                // example, limits of 20 to 50 and a quantity of 10 to 40 give one warning.
                foreach (RoughQuantity quantity in layout.Quantities.Where(quantity => quantity.Area > 0))
                {
                    LayerLimits? limits = catalog.Works.FirstOrDefault(work => work.Code == quantity.Code)?.LayerLimits;
                    if (limits is null
                        || (quantity.MinimumThickness >= limits.Minimum
                            && quantity.MaximumThickness <= limits.Maximum
                            && (quantity.UnderTileMinimum is not decimal tileMinimum
                                || limits.UnderTileMinimum is not decimal limitTileMinimum
                                || tileMinimum >= limitTileMinimum))
                        || !warned.Add(quantity.Code))
                    {
                        continue;
                    }

                    yield return new Problem(ProblemKind.RoughLayerOutsideProductLimits, Severity.Warning, room.Id, where)
                    {
                        LayerLimits = limits,
                        LayerMinimum = quantity.MinimumThickness,
                        LayerMaximum = quantity.MaximumThickness,
                    };
                }
            }
        }
    }
}
