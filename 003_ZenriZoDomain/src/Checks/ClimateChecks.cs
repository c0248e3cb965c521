/*
 * Checks every room that carries a climate design against that room's calculated climate loads,
 * and yields a notice for each missing fact and a warning for each shortfall or conflict. For each
 * room, ClimateCalculation.OfRoom supplies the cooling, airflow, heating and floor-heating
 * figures. These figures are compared with the room's selected design and with heating fixtures
 * found by the catalog inside the room's detected outline. Each floor-heating zone in the result
 * is then checked for area, inputs, controls and overlap with the room's other zones. Every
 * problem is placed at the room's seed point.
 */
namespace ZenriZo.Domain.Checks;

using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

public static class ClimateChecks
{
    public static IEnumerable<Problem> Run(PlanVariant plan, FixtureCatalog catalog, Length ceiling)
    {
        // Rooms without a climate design are skipped, which is what lets the null-forgiving access
        // to Climate below hold.
        foreach (var room in plan.Rooms.Values.Where(room => room.Climate is not null))
        {
            Vec2 where = room.Seed.ToVec2();
            var result = ClimateCalculation.OfRoom(plan, room, ceiling, catalog);
            if (result is null)
            {
                // Without a calculation result no load can be compared, so the room gets a single
                // notice and none of the later checks.
                yield return new Problem(ProblemKind.ClimateGeometryMissing, Severity.Notice, room.Id, where);
                continue;
            }
            var design = room.Climate!;
            if (result.Missing.Count > 0)
                yield return new Problem(ProblemKind.ClimateInputsMissing, Severity.Notice, room.Id, where);
            // Each load check runs only when the calculation produced that figure; for example, a
            // need of 2500 W against 2000 W selected gives a warning.
            if (result.CoolingWatts is { } cooling && design.SelectedCoolingWatts < cooling)
                yield return new Problem(ProblemKind.ClimateCoolingInsufficient, Severity.Warning, room.Id, where);
            if (result.Airflow is { } airflow && design.SelectedAirflow < airflow)
                yield return new Problem(ProblemKind.ClimateAirflowInsufficient, Severity.Warning, room.Id, where);
            // Heaters outside the room's outline do not count.
            var outline = RoomDetection.OutlineOf(
                room, RoomDetection.Detect(plan.Walls, PlanView.ToBe));
            // A fixture whose type the catalog does not know gives a null discipline and is never
            // counted as a heater.
            var heaters = plan.Fixtures.Values.Where(fixture =>
                catalog.Type(fixture.Type)?.Discipline == FixtureDiscipline.Heating &&
                outline.Contains(fixture.Position.ToVec2())).ToArray();
            // An enabled heating design with no heater, or with any heater rated at zero or less,
            // gets the rating notice. Otherwise the summed ratings are compared with the heating
            // need, for example 1200 W of heaters against 1500 W needed.
            if (design.HeatingEnabled && (heaters.Length == 0 ||
                heaters.Any(fixture => fixture.PowerWatts <= 0m)))
                yield return new Problem(ProblemKind.ClimateHeaterRatingMissing, Severity.Notice, room.Id, where);
            else if (result.HeatingWatts is { } heating && heaters.Sum(fixture => fixture.PowerWatts) < heating)
                yield return new Problem(ProblemKind.ClimateHeatingInsufficient, Severity.Warning, room.Id, where);
            foreach (var floor in result.FloorHeating)
            {
                // A zone with no positive area gets a warning, and the checks below still run for
                // it.
                if (floor.SquareMetres <= 0m)
                    yield return new Problem(ProblemKind.FloorHeatingEmpty, Severity.Warning, room.Id, where)
                    {
                        AccessName = floor.Zone.Name,
                    };
                // Unknown data is a notice.
                if (floor.Watts <= 0m || string.IsNullOrWhiteSpace(floor.Zone.Source) ||
                    (floor.Zone.Kind is FloorHeatingKind.Cable or FloorHeatingKind.Mat or FloorHeatingKind.Film or FloorHeatingKind.Water &&
                     floor.Metres is null) ||
                    (floor.Zone.Kind != FloorHeatingKind.Water &&
                     floor.Zone.RatedElectricalWatts < floor.Watts))
                    yield return new Problem(ProblemKind.FloorHeatingInputsMissing, Severity.Notice, room.Id, where)
                    {
                        AccessName = floor.Zone.Name,
                    };
                // Wet heat needs its thermostat; other heat also needs a
                // floor sensor.
                var control = floor.Zone.Thermostat is { } thermostat &&
                    plan.Fixtures.TryGetValue(new FixtureId(thermostat), out var controller) &&
                    controller.Type == "thermostat" && (
                    floor.Zone.Kind == FloorHeatingKind.Water ||
                    (floor.Zone.Sensor is { } sensor &&
                     plan.Fixtures.TryGetValue(new FixtureId(sensor), out var floorSensor) &&
                     floorSensor.Type == "floor-sensor"));
                // Control needs a fixture of type "thermostat" at the zone's thermostat id. Water
                // zones need nothing more, while every other kind also needs a "floor-sensor"
                // fixture at the sensor id.
                if (!control)
                    yield return new Problem(ProblemKind.FloorHeatingControlMissing, Severity.Notice, room.Id, where)
                    {
                        AccessName = floor.Zone.Name,
                    };
                // Each zone is compared with all other zones of the room, so both members of an
                // overlapping pair are reported. Shared areas of 1 or less are ignored.
                if (result.FloorHeating.Any(other => other.Zone.Id != floor.Zone.Id &&
                    other.Shape.Intersection(floor.Shape).Area > 1d))
                    yield return new Problem(ProblemKind.FloorHeatingOverlap, Severity.Warning, room.Id, where)
                    {
                        AccessName = floor.Zone.Name,
                    };
            }
        }
    }
}
