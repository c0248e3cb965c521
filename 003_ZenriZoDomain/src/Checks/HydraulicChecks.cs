/*
 * Turns a plan variant's hydraulic data into problems in three passes: service routes with
 * hydraulics, floor heating zones in rooms, then hydraulic paths. Routes and zones go through the
 * shared Evaluate helper, which maps one evaluation to zero or more problems. Paths are handled
 * inline because their evaluation holds a list of issues and its own pressure flag. Results are
 * yielded lazily, so no calculation runs until the sequence is enumerated.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

public static class HydraulicChecks
{
    public static IEnumerable<Problem> Run(PlanVariant plan)
    {
        foreach (var route in plan.Services.Routes.Where(route => route.Hydraulics != null))
        {
            var evaluation = HydraulicCalculation.Of(plan, route);
            // The problem is placed at the route's first point, so each route with hydraulics
            // needs at least one point here.
            foreach (var problem in Evaluate(evaluation, route.Id, route.Points[0].PlanPoint, route.Name)) yield return problem;
        }

        foreach (var room in plan.Rooms.Values)
        {
            // Rooms with no climate data or no floor heating give an empty set and add nothing.
            var zones = room.Climate?.FloorHeating ?? System.Collections.Immutable.ImmutableArray<FloorHeatingZone>.Empty;
            foreach (var zone in zones.Where(zone => zone.Hydraulics != null))
            {
                var evaluation = HydraulicCalculation.Of(zone);
                foreach (var problem in Evaluate(evaluation, room.Id, room.Seed.ToVec2(), zone.Name)) yield return problem;
            }
        }

        foreach (var path in plan.Services.HydraulicPaths)
        {
            var evaluation = HydraulicCalculation.Of(plan, path);
            // The path's location is the first plan route whose id the path lists; with no match
            // it falls back to the default Vec2.
            var route = plan.Services.Routes.FirstOrDefault(route => path.Routes.Contains(route.Id));
            var location = route?.Points[0].PlanPoint ?? default;
            foreach (var issue in evaluation.Issues) yield return new Problem(ProblemKind.HydraulicUnavailable, Severity.Warning, path.Id, location) { AccessName = path.Name, HydraulicIssue = issue };
            if (evaluation.PressureInsufficient) yield return new Problem(ProblemKind.HydraulicPressure, Severity.Warning, path.Id, location) { AccessName = path.Name };
        }
    }

    /// <summary>
    /// An unavailable issue and result problems can both come from one evaluation; with no result
    /// only the issue, if any, is reported.
    /// </summary>
    private static IEnumerable<Problem> Evaluate(HydraulicEvaluation evaluation, object id, Vec2 location, string name)
    {
        if (evaluation.Issue is { } unavailable)
        {
            yield return new Problem(ProblemKind.HydraulicUnavailable, Severity.Warning, id, location) { AccessName = name, HydraulicIssue = unavailable };
        }
        var result = evaluation.Result;
        if (result == null) yield break;
        if (result.Regime == HydraulicRegime.Transitional) yield return Problem(ProblemKind.HydraulicTransition, Severity.Notice);
        if (!result.Design.HasCriteria) yield return Problem(ProblemKind.HydraulicCriteriaMissing, Severity.Notice);
        // Pressure can only be checked with both available and required outlet pressure, so a
        // notice is raised when exactly one is set; with neither set, no notice comes from this
        // line.
        if (result.Design.AvailablePressureKPa.HasValue != result.Design.RequiredOutletPressureKPa.HasValue) yield return Problem(ProblemKind.HydraulicPressureNotChecked, Severity.Notice);
        if (result.VelocityExceeded) yield return Problem(ProblemKind.HydraulicVelocity, Severity.Warning);
        if (result.LossExceeded) yield return Problem(ProblemKind.HydraulicLoss, Severity.Warning);
        if (result.PressureInsufficient) yield return Problem(ProblemKind.HydraulicPressure, Severity.Warning);

        // Local helper captures id, location and name so each result check stays one line.
        Problem Problem(ProblemKind kind, Severity severity) => new(kind, severity, id, location) { AccessName = name };
    }
}
