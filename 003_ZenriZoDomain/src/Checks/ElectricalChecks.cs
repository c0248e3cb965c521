/*
 * Checks a plan's electrical design and yields problems in three passes. The first pass finds
 * fixtures missing from every circuit or lacking a known load. The second runs per-circuit checks
 * over each ElectricalSchedule line. The third finds routes that point at no circuit. A circuit
 * with a design is sized by CableCalculation, and that result feeds FaultVerification. Together
 * these give the cable, drop, fault-current and breaking-capacity checks. A plan with no circuits
 * yields nothing, not even route problems.
 */
namespace ZenriZo.Domain.Checks;

using System.Globalization;
using System.Text.RegularExpressions;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

public static class ElectricalChecks
{
    /// <summary>
    /// Uses the built-in fixture catalog.
    /// </summary>
    public static IEnumerable<Problem> Run(PlanVariant plan)
        => Run(plan, FixtureCatalog.BuiltIn());

    public static IEnumerable<Problem> Run(PlanVariant plan, FixtureCatalog catalog)
    {
        if (plan.Electrical.Circuits.Count == 0)
            yield break;
        // Collects the id of every fixture fed by any circuit, so membership tests below need no
        // search through the circuits.
        var consumers = plan.Electrical.Circuits.Values
            .SelectMany(circuit => circuit.Consumers).ToHashSet();
        foreach (var fixture in plan.Fixtures.Values)
        {
            var discipline = catalog.Type(fixture.Type)?.Discipline;
            // Only appliance, electrics and communications fixtures are checked, and switches are
            // not treated as consumers. Types unknown to the catalog are skipped.
            if (discipline is not (FixtureDiscipline.Appliance or FixtureDiscipline.Electrics
                or FixtureDiscipline.Communications) ||
                catalog.Type(fixture.Type)!.Symbol == FixtureSymbol.Switch) continue;
            if (!consumers.Contains(fixture.Id))
            {
                yield return new Problem(ProblemKind.ElectricalWithoutCircuit, Severity.Warning,
                    fixture.Id, fixture.Position.ToVec2());
                continue;
            }
            // A fixture that is on a circuit but has no known load gets only a notice.
            if (ElectricalSchedule.LoadIsKnown(plan, fixture)) continue;
            yield return new Problem(ProblemKind.ElectricalWithoutPower, Severity.Notice,
                fixture.Id, fixture.Position.ToVec2());
        }
        foreach (var line in ElectricalSchedule.Of(plan))
        {
            // Problems for a circuit are attached to its first consumer that exists in the plan.
            // When there is none, the default id is used and the point falls back to the origin.
            var element = line.Circuit.Consumers.FirstOrDefault(plan.Fixtures.ContainsKey);
            var point = plan.Fixtures.TryGetValue(element, out var fixture)
                ? fixture.Position.ToVec2() : new Vec2(0, 0);
            // Attaches the circuit name. The overload, protection and panel problems are built
            // without it.
            Problem P(ProblemKind kind, Severity severity) => new(kind, severity, element, point)
            { CircuitName = line.Circuit.Name };
            if (line.Overloaded)
                yield return new Problem(ProblemKind.ElectricalOverload, Severity.Error, element, point);
            var design = line.Circuit.Design;
            if (design is null)
            {
                yield return P(ProblemKind.ElectricalDesignMissing, Severity.Notice);
            }
            else
            {
                // The fault check takes the cable result, so the cable is calculated first.
                var cable = CableCalculation.Of(plan, line.Circuit, line);
                var fault = FaultVerification.Of(plan, line.Circuit, cable);
                // A missing fact is a notice, a declared breach is an error.
                if (fault.DisconnectionPassed is null)
                    yield return P(ProblemKind.ElectricalDisconnectionUnknown, Severity.Notice);
                else if (fault.DisconnectionPassed == false)
                    yield return P(ProblemKind.ElectricalDisconnectionExceeded, Severity.Error);
                if (fault.ThermalPassed is null)
                    yield return P(ProblemKind.ElectricalThermalUnknown, Severity.Notice);
                else if (fault.ThermalPassed == false)
                    yield return P(ProblemKind.ElectricalThermalExceeded, Severity.Error);
                // A "Cu N x S" label must state the same section as the
                // declared design. Scanned within 256 characters and
                // 100 ms, without backtracking.
                var text = line.Circuit.Cable;
                // A label such as "Cu 3 x 2,5" yields "2,5", and the comma becomes a point before
                // parsing, giving 2.5. A null cable text, or one longer than 256 characters, is
                // matched against the empty string and so yields no mismatch.
                var labelled = Regex.Match(text is null || text.Length > 256 ? "" : text,
                    @"\d+\s*[xх×]\s*(\d+(?:[.,]\d+)?)", RegexOptions.IgnoreCase |
                    RegexOptions.CultureInvariant | RegexOptions.NonBacktracking,
                    TimeSpan.FromMilliseconds(100));
                if (labelled.Success && decimal.TryParse(labelled.Groups[1].Value.Replace(',', '.'),
                    NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var stated) &&
                    stated != design.Section)
                    yield return P(ProblemKind.ElectricalCableLabelMismatch, Severity.Warning);
                var capacity = cable.CapacityAmps;
                // Without a capacity the design cannot be sized. With one, a 20 A breaker or a 20
                // A load on a cable carrying 16 A is an error.
                if (capacity is not { } carried)
                    yield return P(ProblemKind.ElectricalDesignUnsupported, Severity.Warning);
                else if (line.Circuit.BreakerAmps > carried || line.CurrentAmps > carried)
                    yield return P(ProblemKind.ElectricalCableUndersized, Severity.Error);
                if (cable.VoltageDropPercent is not { } drop)
                    yield return P(ProblemKind.ElectricalDropNotChecked, Severity.Notice);
                else if (drop > design.MaximumDropPercent)
                    yield return P(ProblemKind.ElectricalVoltageDrop, Severity.Warning);
                // With a 16 A breaker and a multiplier of 5, the minimum fault current must reach
                // 80 A, so 70 A is an error. A zero breaker skips this check.
                if (cable.MinimumFaultAmps is { } faultAmps &&
                    line.Circuit.BreakerAmps > decimal.Zero &&
                    faultAmps < line.Circuit.BreakerAmps * design.MagneticTripMultiplier)
                    yield return P(ProblemKind.ElectricalFaultTrip, Severity.Error);
                // Breaking capacity is compared only when both values are declared as positive.
                if (design.ShortCircuitAmps > decimal.Zero && design.BreakingCapacityAmps > decimal.Zero &&
                    design.ShortCircuitAmps > design.BreakingCapacityAmps)
                    yield return P(ProblemKind.ElectricalBreakingCapacity, Severity.Error);
                // This notice can appear alongside the breaking-capacity error when only the fault
                // current is unknown.
                if (cable.MinimumFaultAmps is null || design.ShortCircuitAmps == decimal.Zero ||
                    design.BreakingCapacityAmps == decimal.Zero)
                    yield return P(ProblemKind.ElectricalFaultNotChecked, Severity.Notice);
            }
            // Runs for every circuit, whether or not it has a design.
            if (line.Circuit.BreakerAmps == decimal.Zero || string.IsNullOrWhiteSpace(line.Circuit.Cable))
                yield return new Problem(ProblemKind.ElectricalIncompleteProtection, Severity.Warning,
                    element, point);
            // The panel id must name a plan object that is actually an electrical panel.
            if (line.Circuit.Panel is not { } panel ||
                !plan.Objects.TryGetValue(panel, out var panelObject) ||
                panelObject.Kind != PlanObjectKind.ElectricalPanel)
                yield return new Problem(ProblemKind.ElectricalWithoutPanel, Severity.Warning,
                    element, point);
        }
        // A route is placed at its first point, or at the default point when it has none.
        foreach (var route in plan.Electrical.Routes.Values.Where(route =>
            !plan.Electrical.Circuits.ContainsKey(route.Circuit)))
            yield return new Problem(ProblemKind.ElectricalRouteWithoutCircuit, Severity.Warning,
                route.Id, route.Points.FirstOrDefault().ToVec2());
    }
}
