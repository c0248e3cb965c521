/*
 * Computes steady pipe-flow losses for a service route, a water floor-heating circuit or a chain
 * of routes. Each entry point checks its input and reduces it to a length and an elevation change.
 * Calculate turns those into velocity, Reynolds number, friction factor and losses. Failures come
 * back as a HydraulicIssue with a null result, not as an exception. Suggest reruns Calculate for
 * each candidate diameter, and the path overload evaluates routes in order while checking how each
 * one joins the next.
 */
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>Steady-pipe-flow calculator. Method: DOE-HDBK-1012/3-92;
/// EPA EPANET 2.2, Darcy–Weisbach, Swamee–Jain and Dunlop friction-factor
/// blend.</summary>
public static class HydraulicCalculation
{
    /// <summary>
    /// Reynolds numbers at or below 2000 use the laminar law and those at or above 4000 use the
    /// turbulent formula, with a blend in between; the same bounds pick the reported regime.
    /// </summary>
    private const double LaminarLimit = 2000, TurbulentLimit = 4000;
    private const decimal Gravity = 9.80665m;
    public const string MethodSource =
        "DOE-HDBK-1012/3-92; EPA EPANET 2.2 (2020), Darcy–Weisbach / Swamee–Jain / Dunlop";

    public static bool Supports(ServiceSystem system) => system is
        ServiceSystem.ColdWater or ServiceSystem.HotWater
        or ServiceSystem.HeatingSupply or ServiceSystem.HeatingReturn;

    /// <summary>One service route. An anchor that does not resolve, or a system
    /// the model does not cover, is an issue rather than a thrown exception.</summary>
    public static HydraulicEvaluation Of(PlanVariant plan, ServiceRoute route)
    {
        if (!route.IsValid) return new(null, HydraulicIssue.InvalidData);
        if (!Supports(route.System)) return new(null, HydraulicIssue.UnsupportedSystem);
        if (route.Start is not null && route.Start.Resolve(plan) is null
            || route.End is not null && route.End.Resolve(plan) is null)
            return new(null, HydraulicIssue.MissingAnchor);
        // Length is the sum of straight-segment distances divided by 1000, turning millimetre
        // coordinates into metres. Elevation is end Z minus start Z, so intermediate heights have
        // no effect.
        var points = route.ResolvedPoints(plan);
        var length = Enumerable.Range(1, points.Length - 1)
            .Sum(index => points[index - 1].DistanceTo(points[index])) / 1000m;
        return Calculate(length, (points[^1].Z - points[0].Z) / 1000m, route.Hydraulics);
    }

    /// <summary>A floor-heating circuit; length must be entered explicitly.</summary>
    public static HydraulicEvaluation Of(FloorHeatingZone zone)
    {
        if (!zone.IsValid) return new(null, HydraulicIssue.InvalidData);
        if (zone.Kind != FloorHeatingKind.Water)
            return new(null, HydraulicIssue.UnsupportedSystem);
        if (zone.Hydraulics is null) return new(null, HydraulicIssue.MissingData);
        if (zone.Hydraulics.CircuitLengthMetres is not decimal length)
            return new(null, HydraulicIssue.MissingCircuitLength);
        // A circuit has no geometry, so its elevation change is zero.
        return Calculate(length, 0, zone.Hydraulics);
    }

    public static HydraulicEvaluation Calculate(decimal length, decimal elevation,
        HydraulicDesign? design)
    {
        if (design is null) return new(null, HydraulicIssue.MissingData);
        if (!design.IsValid || length is <= 0 or > 1_000_000_000m
            || elevation is < -1_000_000m or > 1_000_000m)
            return new(null, HydraulicIssue.InvalidData);
        // For example, 20 mm gives d = 0.02 m and area ≈ 3.14e-4 m². At 12 L/min the flow is
        // 0.0002 m³/s, so velocity ≈ 0.64 m/s. With viscosity 1, which becomes 1e-6, Reynolds ≈
        // 12700, which is turbulent.
        var d = (double)design.InnerDiameterMillimetres / 1000;
        var a = Math.PI * d * d / 4;
        var velocity = (double)design.FlowLitresPerMinute / 60000 / a;
        var reynolds = velocity * d / ((double)design.KinematicViscosity / 1_000_000);
        var roughness = (double)design.RoughnessMillimetres / (double)design.InnerDiameterMillimetres;
        var friction = Friction(reynolds, roughness);
        // Dynamic pressure ρv²/2 is divided by 1000. Pipe loss is f·L/d times it and local loss is
        // K times it. The elevation head is reported but left out of the total.
        var pressure = (double)design.Density * velocity * velocity / 2000;
        var lossValue = friction * (double)length / d * pressure;
        var localValue = (double)design.MinorLossCoefficient * pressure;
        var headValue = design.Density * Gravity * elevation / 1000m;
        return new(new(length, elevation, design, (decimal)velocity, (decimal)reynolds,
            (decimal)friction, reynolds <= LaminarLimit ? HydraulicRegime.Laminar
                : reynolds >= TurbulentLimit ? HydraulicRegime.Turbulent : HydraulicRegime.Transitional,
            (decimal)lossValue, (decimal)localValue, headValue,
            (decimal)lossValue + (decimal)localValue + design.ExtraLossKPa));
    }

    /// <summary>Smallest catalogue diameter meeting every entered constraint.</summary>
    public static decimal? Suggest(decimal length, decimal elevation, HydraulicDesign design)
    {
        if (!design.IsValid || (design.MaximumVelocity is null && design.MaximumLossKPa is null
            && (design.AvailablePressureKPa is null || design.RequiredOutletPressureKPa is null)))
            return null;
        // Candidates are tried from smallest to largest, so the first one that passes is the
        // smallest that fits. Candidates whose Calculate result is null are skipped.
        foreach (var candidate in design.CandidateDiameters.Order())
        {
            var result = Calculate(length, elevation,
                design with { InnerDiameterMillimetres = candidate }).Result;
            if (result is not null && !result.VelocityExceeded && !result.LossExceeded
                && !result.PressureInsufficient) return candidate;
        }
        return null;
    }

    /// <summary>A parallel branch or tree represented as a path; missing and
    /// mixed-system data are explicit issues.</summary>
    public static HydraulicPathResult Of(PlanVariant plan, HydraulicPath path)
    {
        if (!path.IsValid) return new(path, [HydraulicIssue.InvalidData], []);
        var routes = new Dictionary<ServiceRouteId, ServiceRoute>();
        // A null route or a repeated id in the plan makes the whole path invalid, before any route
        // is evaluated.
        foreach (var route in plan.Services.Routes)
            if (route is null || !routes.TryAdd(route.Id, route))
                return new(path, [HydraulicIssue.InvalidData], []);
        var issues = new List<HydraulicIssue>();
        var results = new List<HydraulicResult>();
        ServiceRoute? previous = null;
        foreach (var id in path.Routes)
        {
            if (routes.GetValueOrDefault(id) is not { } route)
            {
                issues.Add(HydraulicIssue.MissingRoute);
                // Clearing previous skips the connection and system checks for the route after a
                // gap.
                previous = null;
                continue;
            }
            if (previous is not null)
            {
                var from = previous.ResolvedPoints(plan)[^1];
                // The connection check compares where the previous route ends with where this one
                // starts.
                if (from.DistanceTo(route.ResolvedPoints(plan)[0]) > path.ConnectionToleranceMillimetres)
                    issues.Add(HydraulicIssue.DisconnectedPath);
                // Heating supply and return may follow each other; any other change of system
                // is flagged.
                if (previous.System != route.System
                    && !(previous.System is ServiceSystem.HeatingSupply
                         or ServiceSystem.HeatingReturn
                         && route.System is ServiceSystem.HeatingSupply
                         or ServiceSystem.HeatingReturn))
                    issues.Add(HydraulicIssue.MixedSystems);
            }
            var evaluation = Of(plan, route);
            if (evaluation.Issue is { } issue) issues.Add(issue);
            if (evaluation.Result is { } result)
            {
                // Each result's density is compared with the first successful result's density,
                // not with its neighbour's.
                if (results.Count > 0 && results[0].Design.Density != result.Design.Density)
                    issues.Add(HydraulicIssue.MixedDensity);
                results.Add(result);
            }
            previous = route;
        }
        // Issues are deduplicated, so repeated problems appear once. Results keep path order but
        // omit routes that failed.
        return new(path, issues.Distinct().ToArray(), results);
    }

    private static double Friction(double reynolds, double roughness)
    {
        double SwameeJain(double value) => 0.25 /
            Math.Pow(Math.Log10(roughness / 3.7 + 5.74 / Math.Pow(value, 0.9)), 2);
        if (reynolds <= LaminarLimit) return 64 / reynolds;
        if (reynolds >= TurbulentLimit) return SwameeJain(reynolds);
        // EPANET 2.2's Dunlop blend, including its continuity-preserving
        // quadratic derivative interpolation across the transition region.
        const double blend = 2000.0, slope = -0.0000160;
        var turbulent = SwameeJain(TurbulentLimit);
        var denominator = roughness / 3.7 + 5.74 / Math.Pow(TurbulentLimit, 0.9);
        var logDenominator = Math.Log10(denominator);
        // This is the chain-rule derivative of the Swamee–Jain value with respect to Reynolds
        // number at 4000, where 5.166 is 5.74 × 0.9.
        var derivative = -0.5 * (-5.166 / Math.Pow(TurbulentLimit, 1.9))
            / (Math.Log(10) * denominator * logDenominator * logDenominator * logDenominator);
        var x = (reynolds - LaminarLimit) / blend;
        var x2 = x * x; var x3 = x2 * x;
        // A cubic Hermite curve over x from 0 to 1. At x = 0 it gives 0.032, which is 64/2000,
        // with slope -64/2000². At x = 1 it gives the turbulent value and its derivative. Both
        // slopes are multiplied by blend because x is scaled by it, so friction stays continuous
        // in value and slope at both limits.
        return (2 * x3 - 3 * x2 + 1) * 0.032 + (x3 - 2 * x2 + x) * blend * slope
             + (-2 * x3 + 3 * x2) * turbulent + (x3 - x2) * blend * derivative;
    }
}
