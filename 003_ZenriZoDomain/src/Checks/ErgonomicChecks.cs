/*
 * Turns the enabled spatial rules and kitchen work triangles of a plan variant into problems,
 * lazily, as the caller enumerates. ErgonomicGeometry supplies each rule's measurement and each
 * triangle's centres and legs; this class only compares them with the limits and anchors each
 * problem at a point, falling back to the origin when none exists. One rule or triangle can yield
 * several problems.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

public static class ErgonomicChecks
{
    public static IEnumerable<Problem> Run(
        PlanVariant plan,
        FixtureCatalog catalog,
        Length ceiling)
    {
        foreach (var rule in plan.CheckSettings.SpatialRules.Where(rule => rule.Enabled))
        {
            var measured = ErgonomicGeometry.Measure(plan, rule, catalog);
            var where = plan.Fixtures.TryGetValue(rule.First, out var fixture)
                ? fixture.Position.ToVec2()
                : new Vec2(0, 0);
            // A missing measurement and a blank Source share one notice, and a rule with a blank
            // Source is still range-checked below, so it may also get a warning.
            if (measured is null || string.IsNullOrWhiteSpace(rule.Source))
            {
                yield return Problem(ProblemKind.SpatialRuleIncomplete, Severity.Notice, rule, where);
            }
            if (measured is { } drop
                && ((rule.Minimum is { } minimum && drop < minimum)
                    || (rule.Maximum is { } maximum && drop > maximum)))
            {
                // The limits and reading travel in the drop and width fields: RequiredDrop holds
                // the minimum, RequiredWidth the maximum, and AvailableDrop the measured value.
                yield return Problem(ProblemKind.SpatialRuleOutside, Severity.Warning, rule, where)
                    with { RequiredDrop = rule.Minimum, RequiredWidth = rule.Maximum, AvailableDrop = drop };
            }
        }

        foreach (var kitchen in plan.CheckSettings.Kitchens.Where(kitchen => kitchen.Enabled))
        {
            var result = ErgonomicGeometry.Kitchen(plan, kitchen, catalog, ceiling);
            var where = result.Centres.FirstOrDefault()?.Front ?? new Vec2(0, 0);
            // Without exactly three centres no legs can be judged, so the triangle stops here with
            // a single notice.
            if (result.Centres.Count != 3)
            {
                yield return Problem(ProblemKind.KitchenIncomplete, Severity.Notice, kitchen, where);
                continue;
            }
            // A zero limit counts as unset: it raises this notice, and the guards below then skip
            // that limit's test instead of failing every leg.
            if (string.IsNullOrWhiteSpace(kitchen.Source) || kitchen.MinimumLeg == 0 || kitchen.MaximumLeg == 0 || kitchen.MaximumPerimeter == 0)
            {
                yield return Problem(ProblemKind.KitchenCriteriaMissing, Severity.Notice, kitchen, where);
            }
            foreach (var leg in result.Legs)
            {
                // Limits and legs compare in millimetres; with MinimumLeg 1200 and MaximumLeg
                // 2700, a 2900 leg warns. The same leg can also warn as obstructed, giving two
                // warnings.
                if ((kitchen.MinimumLeg > 0 && leg.Millimetres < kitchen.MinimumLeg)
                    || (kitchen.MaximumLeg > 0 && leg.Millimetres > kitchen.MaximumLeg))
                {
                    yield return Problem(ProblemKind.KitchenLegOutside, Severity.Warning, kitchen, where)
                        with { Element = leg.From.Fixture.Id };
                }
                if (leg.Intrusion > kitchen.AllowedIntrusion || leg.CrossesWall)
                {
                    yield return Problem(ProblemKind.KitchenObstructed, Severity.Warning, kitchen, where)
                        with { Element = leg.From.Fixture.Id };
                }
            }
            if (kitchen.MaximumPerimeter > 0 && result.Perimeter > kitchen.MaximumPerimeter)
            {
                yield return Problem(ProblemKind.KitchenPerimeterOutside, Severity.Warning, kitchen, where);
            }
            if (result.PassageThrough)
            {
                yield return Problem(ProblemKind.KitchenPassageThrough, Severity.Notice, kitchen, where);
            }
        }
    }

    private static Problem Problem(
        ProblemKind kind,
        Severity severity,
        SpatialRule rule,
        Vec2 point)
        => new(kind, severity, rule.First, point) { AccessId = rule.Id, AccessName = rule.Name };

    private static Problem Problem(
        ProblemKind kind,
        Severity severity,
        KitchenWorkTriangle kitchen,
        Vec2 point)
        => new(kind, severity, kitchen.Id, point) { AccessId = kitchen.Id, AccessName = kitchen.Name };
}
