/*
 * Reports lighting problems for a plan variant using room outlines detected from its walls. Each
 * room with lighting settings yields a not-checked notice when no outline matches it or the
 * calculation is incomplete, and otherwise a warning when its average lux is below target. General
 * lighting fixtures of the lighting discipline then get a notice when their position lies inside
 * no detected outline.
 */
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

public static class LightingChecks
{
    public static IEnumerable<Problem> Run(PlanVariant plan, FixtureCatalog catalog, Length ceiling, Catalog finishes)
    {
        // Outlines are detected once from the to-be walls and shared by the room loop and the
        // fixture loop.
        var outlines = RoomDetection.Detect(plan.Walls, PlanView.ToBe);
        foreach (var room in plan.Rooms.Values.Where(room => room.Lighting != null))
        {
            var outline = RoomDetection.OutlineOf(room, outlines);
            if (outline == null) { yield return Problem(ProblemKind.LightingNotChecked, Severity.Notice); continue; }
            var evaluation = LightingCalculation.Of(plan, room, outline, catalog, ceiling, finishes);
            if (!evaluation.IsComplete) { yield return Problem(ProblemKind.LightingNotChecked, Severity.Notice); continue; }
            // Average lux equal to the target passes.
            if (evaluation.AverageLux < evaluation.TargetLux) yield return Problem(ProblemKind.LightingBelowTarget, Severity.Warning);

            Problem Problem(ProblemKind kind, Severity severity) => new(kind, severity, room.Id, room.Seed.ToVec2());
        }
        // Fixtures whose type is missing from the catalog are skipped, since the null discipline
        // never equals Lighting.
        foreach (var light in plan.Fixtures.Values.Where(fixture => fixture.IncludedInGeneralLighting && catalog.Type(fixture.Type)?.Discipline == FixtureDiscipline.Lighting))
            if (!outlines.Any(outline => outline.Contains(light.Position.ToVec2())))
                yield return new Problem(ProblemKind.LightingOutsideRoom, Severity.Notice, light.Id, light.Position.ToVec2());
    }
}
