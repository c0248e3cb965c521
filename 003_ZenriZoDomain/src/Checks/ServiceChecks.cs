/*
 * Checks each service route and component of a plan variant for soft problems. OfRoute walks the
 * route's resolved points in pairs, flagging collapsed segments and, on gravity lines, uphill or
 * under-sloped ones. It then adds route-wide checks for the slope criterion, run length and sewer
 * drain target. Run calls OfRoute for every route, turns each issue into a Problem, and then adds
 * a warning for each inaccessible component of certain kinds.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// Мягкие замечания сетей. Разомкнутый путь, подъём самотёчной линии и
/// документированный уклон становятся <see cref="Problem" />.
/// </summary>
public static class ServiceChecks
{
    public static IReadOnlyList<ServiceIssue> OfRoute(PlanVariant plan, ServiceRoute route)
    {
        var issues = new List<ServiceIssue>();
        // If either anchor is absent or does not resolve, one anchor issue is added with no
        // segment. Checking then goes on, so segment problems are still reported.
        if (route.Start?.Resolve(plan) is null || route.End?.Resolve(plan) is null)
            issues.Add(new ServiceIssue(ProblemKind.ServiceMissingAnchor, null, null, null));

        var points = route.ResolvedPoints(plan);
        for (var i = 1; i < points.Length; i++)
        {
            var from = points[i - 1];
            var to = points[i];
            // Run is the plan-distance length that the required drop is based on. The collapse
            // test below uses DistanceTo instead.
            var run = (decimal)Vec2.Distance(from.PlanPoint, to.PlanPoint);
            // A segment shorter than 1 is reported as collapsed and skips the slope tests.
            if (from.DistanceTo(to) < 1m)
            {
                issues.Add(new ServiceIssue(ProblemKind.ServiceCollapsed, i, null, null));
            }
            else if (route.IsGravity)
            {
                // Worked example: run 2 with MinimumSlope 0.02 requires a drop of 0.04. An
                // available drop of 0.035 plus the 0.001 tolerance gives 0.036, which is below
                // 0.04, so a slope issue records required 0.04 and available 0.035.
                var available = from.Z - to.Z;
                // A negative drop means the line rises. It is recorded as required 0 against that
                // negative value, and the slope test only runs when the drop is zero or more.
                if (available < 0m)
                    issues.Add(new ServiceIssue(ProblemKind.ServiceUphill, i, 0m, available));
                else if (run > 0m && route.MinimumSlope > 0m
                                  && available + 0.001m < run * route.MinimumSlope)
                    issues.Add(new ServiceIssue(
                        ProblemKind.ServiceSlope, i, run * route.MinimumSlope, available));
            }
        }

        if (route.IsGravity)
        {
            // A gravity route needs both a positive minimum slope and a non-blank criterion
            // source. Run gives this issue Notice severity, and every other issue here gets
            // Warning.
            if (route.MinimumSlope <= 0m || string.IsNullOrWhiteSpace(route.CriterionSource))
                issues.Add(new ServiceIssue(ProblemKind.ServiceCriterionMissing, null, null, null));

            // The length limit only applies when a positive maximum is set.
            if (route.MaximumRunMetres > 0m && route.HorizontalMetres(plan) > route.MaximumRunMetres)
                issues.Add(new ServiceIssue(ProblemKind.ServiceLongRun, null, null, null));

            // A sewer route must end on a component, not a fixture, and that component must be a
            // sewer riser, tee or inspection. A null end, a fixture end, an unmatched id, or any
            // other kind or system adds a no-drain-target issue.
            if (route.System == ServiceSystem.Sewer
                && (route.End is not { IsFixture: false }
                    || plan.Services.Components.FirstOrDefault(
                        component => component.Id.Value == route.End.Element) is not
                    {
                        Kind: ServiceComponentKind.Riser
                            or ServiceComponentKind.Tee
                            or ServiceComponentKind.Inspection,
                        System: ServiceSystem.Sewer,
                    }))
            {
                issues.Add(new ServiceIssue(ProblemKind.ServiceNoDrainTarget, null, null, null));
            }
        }

        return issues;
    }

    /// <summary>
    /// The method is lazy, so problems are produced only as the caller enumerates them. Each issue
    /// is placed at resolved point index Segment, which is the segment's end point, or at point 0
    /// when Segment is null.
    /// </summary>
    public static IEnumerable<Problem> Run(PlanVariant plan)
    {
        foreach (var route in plan.Services.Routes)
            foreach (var issue in OfRoute(plan, route))
                yield return new Problem(
                    issue.Kind,
                    issue.Kind == ProblemKind.ServiceCriterionMissing ? Severity.Notice : Severity.Warning,
                    route.Id,
                    route.ResolvedPoints(plan)[Math.Min(issue.Segment ?? 0, route.Points.Length - 1)].PlanPoint)
                {
                    AccessName = route.Name,
                    ServiceSegment = issue.Segment,
                    RequiredDrop = issue.RequiredDrop,
                    AvailableDrop = issue.AvailableDrop,
                };

        // Only collector, valve, filter, meter and inspection components that are marked not
        // accessible are reported.
        foreach (var component in plan.Services.Components.Where(component =>
                     !component.Accessible && component.Kind
                         is ZenriZo.Domain.Model.ServiceComponentKind.Collector
                         or ZenriZo.Domain.Model.ServiceComponentKind.Valve
                         or ZenriZo.Domain.Model.ServiceComponentKind.Filter
                         or ZenriZo.Domain.Model.ServiceComponentKind.Meter
                         or ZenriZo.Domain.Model.ServiceComponentKind.Inspection))
            yield return new Problem(
                ProblemKind.ServiceInaccessible,
                Severity.Warning,
                component.Id,
                component.Position.PlanPoint)
            {
                AccessName = component.Name,
            };
    }
}
