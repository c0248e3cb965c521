/*
 * Works out electrical loads and circuit currents from a plan variant, recomputing everything from
 * the plan on each call with no cached state. Of builds one CircuitLine per circuit, in ordinal
 * name order, taking each fixture's load from LoadOf, which also counts electric floor-heating
 * zones that name the fixture as their thermostat. Panel and RequiredPanelModules keep only the
 * lines whose circuit belongs to the given panel. Module sizing adds the incoming modules, applies
 * the reserve and rounds up, so 2 incoming plus 10 circuit modules at 20% gives 14.4, which
 * becomes 15.
 */
using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

public static class ElectricalSchedule
{
    /// <summary>Takes the larger of the entered fixture power and the rated demand of the electric heating zones it controls.</summary>
    public static decimal LoadOf(PlanVariant plan, Fixture fixture)
    {
        // Water zones are left out, and a room with no climate settings adds no zones.
        var heatingCables = plan.Rooms.Values
            .SelectMany(room => room.Climate?.FloorHeating ?? System.Collections.Immutable.ImmutableArray<FloorHeatingZone>.Empty)
            .Where(zone => zone.Kind != FloorHeatingKind.Water && zone.Thermostat == fixture.Id.Value)
            .ToArray();
        // Takes the larger value rather than the sum, so a 500 W thermostat that controls 800 W of
        // cable counts as 800 W.
        return Math.Max(fixture.PowerWatts, heatingCables.Sum(zone => zone.RatedElectricalWatts));
    }

    /// <summary>
    /// True when the entered power is positive, or when at least one matching zone exists and every
    /// such zone has a positive rating; zero power and no zones gives false.
    /// </summary>
    public static bool LoadIsKnown(PlanVariant plan, Fixture fixture) =>
        fixture.PowerWatts > 0m || plan.Rooms.Values
            .SelectMany(room => room.Climate?.FloorHeating ?? System.Collections.Immutable.ImmutableArray<FloorHeatingZone>.Empty)
            .Where(zone => zone.Kind != FloorHeatingKind.Water && zone.Thermostat == fixture.Id.Value)
            .ToArray() is { Length: > 0 } zones && zones.All(zone => zone.RatedElectricalWatts > 0m);

    public static PanelAssembly Panel(PlanVariant plan, PlanObjectId panel)
    {
        var item = plan.Objects[panel];
        // Any other kind of object is rejected rather than treated as a panel with no circuits.
        if (item.Kind != PlanObjectKind.ElectricalPanel)
            throw new ArgumentException("The object is not an electrical panel.", nameof(panel));
        // A panel with no settings of its own uses the default settings.
        return new(item, item.ElectricalPanel ?? ElectricalPanelSettings.Default,
            [.. Of(plan).Where(line => line.Circuit.Panel == panel)]);
    }

    public static ImmutableArray<CircuitLine> Of(PlanVariant plan)
    {
        return [.. plan.Electrical.Circuits.Values.OrderBy(circuit => circuit.Name, StringComparer.Ordinal).Select(circuit =>
        {
            // Consumer ids that are not in the plan's fixtures are skipped silently.
            var fixtures = circuit.Consumers.Where(plan.Fixtures.ContainsKey).Select(id => plan.Fixtures[id]).ToArray();
            var routes = plan.Electrical.Routes.Values.Where(route => route.Circuit == circuit.Id).ToArray();
            // Dividing by power factor turns real load into apparent demand: 2000 W at 0.8 gives
            // 2500, and a demand factor of 0.6 brings it to 1500.
            var demand = fixtures.Sum(fixture => LoadOf(plan, fixture) / fixture.PowerFactor) * circuit.DemandFactor;
            var voltageFactor = circuit.Phases == 3 ? (decimal)Math.Sqrt(3d) : 1m;
            // 1500 at 230 V on one phase gives about 6.52 A, and on three phases at 400 V gives
            // about 2.17 A; a zero voltage throws DivideByZeroException.
            var current = demand / (circuit.Voltage * voltageFactor);
            return new CircuitLine(circuit, fixtures.Sum(fixture => fixture.Places),
                fixtures.Sum(fixture => LoadOf(plan, fixture)), current,
                routes.Sum(route => route.LengthMetres(plan)), routes.Sum(route => route.PurchaseMetres(plan)));
        })];
    }

    /// <summary>Enclosure sizing uses only the selected enclosure's physical circuit modules.</summary>
    public static int RequiredPanelModules(
        PlanVariant plan, PlanObjectId panel, int incomingModules, decimal reservePercent) =>
        (int)Math.Ceiling((incomingModules + Of(plan).Where(line => line.Circuit.Panel == panel)
            .Sum(line => line.Modules)) * (1m + reservePercent / 100m));
}
