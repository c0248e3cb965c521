/*
 * Works out one room's climate figures from its design inputs: per-element transmission losses,
 * ventilation loss, heat to supply, radiator section count, cooling load, required airflow and
 * floor heating zones. Geometry comes from the room outline detected in the to-be wall layout.
 * Area is in square metres and volume comes from the ceiling finish layout. Missing or
 * inconsistent inputs add warning codes instead of throwing. Any warning starting with "envelope"
 * or "heating" withholds the heat total. SectionOutput rates one radiator section for OfRoom, and
 * HeatedFloor clips each floor heating zone to floor left free by fixtures, objects and service
 * components.
 */
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// The climate calculation for one room: envelope losses, the design
/// temperature difference, ventilation, and the heat to supply. Every value
/// arrives from the plan; nothing is assumed here.
/// </summary>
public static class ClimateCalculation
{
    public static ClimateResult? OfRoom(
        PlanVariant plan, Room room, Length ceiling, FixtureCatalog catalog, double northAngle = 0)
    {
        // A room with no climate design gives null rather than an empty result.
        if (room.Climate is not { } design)
        {
            return null;
        }

        // The outline comes from walls as they appear in the to-be view; a room that cannot be
        // matched to an outline also gives null.
        var detected = RoomDetection.OutlineOf(room,
            RoomDetection.Detect(plan.Walls, PlanView.ToBe));
        if (detected is null)
        {
            return null;
        }

        var footprint = SurfaceLayout.Footprint(detected);
        // Converts square millimetres to square metres, e.g. a 4000 × 3000 mm room is 12,000,000 /
        // 1,000,000 = 12 m².
        var area = (decimal)footprint.Area / 1_000_000m;
        var height = Measures.HeightOf(plan, detected, room, ceiling);
        var volume = CeilingFinishLayout.OfRoom(plan, room, detected, ceiling).VolumeCubicMetres;
        // Past these bounds every other figure is left empty and the only warning is
        // "geometry-range".
        if (area > 1_000_000m || volume > 100_000_000m)
        {
            return new ClimateResult(room, area, volume, Array.Empty<EnvelopeLoss>(), 0m,
                null, null, null, null, null, Array.Empty<FloorHeatingResult>(), ["geometry-range"]);
        }

        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, height);
        var faces = RoomFaces.Of(plan.Walls, geometry, detected);
        var warnings = new List<string>();
        var losses = new List<EnvelopeLoss>();
        foreach (var element in design.Envelope)
        {
            // An element that names a wall takes the face of that wall found in the room's faces;
            // an element without a wall has no face and so no orientation.
            var face = element.Wall is { } wall
                ? faces.FirstOrDefault(entry => entry.Wall.Id.Value == wall).Face
                : null;
            // A positive stated area wins. Otherwise ceiling and floor use the room area, a wall
            // uses its face's net area, and glazing sums the windows visible in that wall, e.g.
            // two 1.2 × 1.5 m windows give 3.6 m².
            decimal? elementArea = element.Area > 0 ? element.Area : element.Kind switch
            {
                EnvelopeKind.Ceiling or EnvelopeKind.Floor => area,
                EnvelopeKind.Wall when face is not null => face.Net.SquareMetres,
                EnvelopeKind.Glazing when face is not null =>
                    plan.Walls.OpeningsIn(face.Wall)
                        .Where(opening => opening.Kind == OpeningKind.Window
                            && opening.Status.IsVisibleIn(PlanView.ToBe))
                        .Sum(opening => opening.Width.In(LengthUnit.Metre)
                            * opening.Height.In(LengthUnit.Metre)),
                _ => null
            };
            // An element whose area cannot be found is skipped and adds no loss. Its warning later
            // also blocks the heat total.
            if (elementArea is null || elementArea <= 0m)
            {
                warnings.Add("envelope-geometry");
                continue;
            }
            // A missing source only warns; the element is still counted.
            if (string.IsNullOrWhiteSpace(element.Source))
            {
                warnings.Add("envelope-source");
            }

            // An adjacent temperature, such as a neighbouring space, replaces the outside one.
            // Clamping at zero keeps a warmer neighbour from giving a negative loss, e.g. 20
            // inside and 5 adjacent give 15.
            var difference = Math.Max(0m, design.InsideTemperature - (element.AdjacentTemperature
                ?? design.OutsideTemperature));
            // The face's left normal is flipped for left-side faces, turned into a bearing by the
            // plan's north angle, then rounded to one of eight compass points.
            var orientation = face is null ? null as CompassPoint? : Compass.PointOf(
                Compass.Bearing((face.End - face.Start).Normalized().LeftNormal()
                    * (face.Side == WallSide.Left ? -1 : 1), northAngle));
            // Loss is area × transmittance × difference × direction factor, e.g. 10 × 0.3 × 25 ×
            // 1.05 = 78.75 W.
            losses.Add(new EnvelopeLoss(element, elementArea.Value,
                elementArea.Value * element.Transmittance * difference * element.DirectionFactor,
                orientation));
        }

        decimal? heatNeeded = null;
        // This is worked out even when heating is off. Example: 1.2 × 1005 × 50 m³ × 0.5 × 22 /
        // 3600 = 184.25.
        var ventilationLoss = design.AirDensity * design.AirHeatCapacity * volume * design.AirChanges
            * Math.Max(0m, design.InsideTemperature - design.OutsideTemperature) / 3600m;
        if (design.HeatingEnabled)
        {
            if (losses.Count == 0 || string.IsNullOrWhiteSpace(design.HeatingSource))
            {
                warnings.Add("heating-input");
            }
            if (design.AirChanges == 0m)
            {
                warnings.Add("heating-air");
            }
            if (design.InsideTemperature <= design.OutsideTemperature)
            {
                warnings.Add("heating-temperature");
            }
            // The heat total needs no envelope or heating warning, so a missing element source
            // also blocks it. The reserve then scales the sum, e.g. 1000 W at 10% gives 1100 W.
            if (!warnings.Any(item => item.StartsWith("envelope", StringComparison.Ordinal)
                    || item.StartsWith("heating", StringComparison.Ordinal)))
            {
                heatNeeded = (losses.Sum(element => element.Watts) + ventilationLoss)
                    * (1m + design.HeatingReservePercent / 100m);
            }
        }

        // Section output is rated whether or not heating is enabled, so it can appear in the
        // result on its own.
        var output = SectionOutput(design);
        // The double-precision check keeps the quotient inside decimal range before the decimal
        // division. The count rounds up, e.g. 1100 / 150 = 7.33 gives 8 sections.
        decimal? sections = heatNeeded is { } needed && output is > 0m
            && (double)needed / (double)output.Value < (double)decimal.MaxValue
            ? Math.Ceiling(needed / output.Value) : null;
        // A missing rating or radiator source clears any section count already found.
        if (design.HeatingEnabled && (output is null || string.IsNullOrWhiteSpace(design.RadiatorSource)))
        {
            warnings.Add("radiator-rating");
            sections = null;
        }

        decimal? heatLoad = null;
        if (design.CoolingEnabled)
        {
            if (design.CoolingWattsPerSquareMetre <= 0m || string.IsNullOrWhiteSpace(design.CoolingSource))
            {
                warnings.Add("cooling-input");
            }
            else if (design.SolarIrradiance > 0m && design.GlazingSolarTransmittance > 0m
                && (!losses.Any(element => element.Element.Kind == EnvelopeKind.Glazing)
                    || warnings.Any(item => item.StartsWith("envelope", StringComparison.Ordinal))))
            {
                warnings.Add("cooling-glazing");
            }
            else
            {
                var transmitted = losses
                    .Where(element => element.Element.Kind == EnvelopeKind.Glazing)
                    .Sum(element => element.Area * design.SolarIrradiance
                        * design.GlazingSolarTransmittance * element.Element.SolarFactor);
                // Cooling load is area × watts per m² + solar gain + people × watts per person +
                // equipment, all scaled by the cooling reserve.
                heatLoad = (area * design.CoolingWattsPerSquareMetre + transmitted
                    + design.People * design.WattsPerPerson + design.EquipmentWatts)
                    * (1m + design.CoolingReservePercent / 100m);
            }
        }

        decimal? air = null;
        if (design.VentilationEnabled)
        {
            // A per-person airflow with no people warns instead of silently giving zero from that
            // rule.
            if (design.AirflowPerPerson > 0m && design.People == 0)
            {
                warnings.Add("ventilation-people");
            }
            else if (string.IsNullOrWhiteSpace(design.VentilationSource)
                || (design.RequiredAirChanges == 0m && design.AirflowPerPerson == 0m
                    && design.MinimumAirflow == 0m && design.AirflowPerSquareMetre == 0m))
            {
                warnings.Add("ventilation-input");
            }
            else
            {
                // The airflow is the largest of four rules, e.g. 12 m² × 3 = 36 against 30 m³ × 2
                // = 60 and 2 people × 25 = 50 gives 60.
                air = Math.Max(design.MinimumAirflow, Math.Max(area * design.AirflowPerSquareMetre,
                    Math.Max(volume * design.RequiredAirChanges, design.People * design.AirflowPerPerson)));
            }
        }

        // Duplicate warnings collapse to one each. Floor heating is computed regardless of the
        // heating flag.
        return new ClimateResult(room, area, volume, losses, ventilationLoss, heatNeeded,
            output, sections, heatLoad, air, HeatedFloor(plan, room, footprint, catalog),
            warnings.Distinct().ToList());
    }

    /// <summary>The rated output of one emitter section at the design temperature.</summary>
    public static decimal? SectionOutput(RoomClimate design)
    {
        // Both temperature differences are taken against the room and must be positive, with
        // supply not below return.
        var flow = design.SupplyTemperature - design.InsideTemperature;
        var returnPart = design.ReturnTemperature - design.InsideTemperature;
        if (design.SectionWatts <= 0m || flow <= 0m || returnPart <= 0m
            || design.SupplyTemperature < design.ReturnTemperature)
        {
            return null;
        }

        // The arithmetic mean is used when chosen, or when flow equals return, where the
        // logarithmic form would be 0/0. Example: supply 70, return 55, room 20 give 50 and 35, so
        // arithmetic 42.5 and logarithmic 15 / ln(1.4286) ≈ 42.05.
        var delta = design.DeltaMethod == RadiatorDeltaMethod.Arithmetic
            || Math.Abs((double)(flow / returnPart) - 1d) < 1e-8
            ? (flow + returnPart) / 2m
            : (flow - returnPart) / (decimal)Math.Log((double)(flow / returnPart));
        // The rated output scales by the delta ratio raised to the exponent, e.g. 150 W × (42.5 /
        // 50)^1.3 ≈ 121.4 W.
        var output = design.SectionWatts * (decimal)Math.Pow((double)(delta / design.RatedDelta),
            (double)design.Exponent);
        return output > 0m ? output : null;
    }

    private static IReadOnlyList<FloorHeatingResult> HeatedFloor(PlanVariant plan, Room room,
        NetTopologySuite.Geometries.Geometry footprint, FixtureCatalog catalog)
    {
        // Usable floor starts as the footprint. Fixtures on the floor, not on legs and with no
        // positive elevation, are cut out when their type is unknown, plumbing or an appliance.
        var usable = footprint;
        foreach (var fixture in plan.Fixtures.Values.Where(fixture =>
            !fixture.StandsOnLegs && !fixture.Elevation.IsPositive
            && catalog.Type(fixture.Type)?.Discipline is null or FixtureDiscipline.Plumbing or FixtureDiscipline.Appliance))
        {
            usable = usable.Difference(FurnitureAccessGeometry.Polygon(
                fixture.Corners(catalog.Type(fixture.Type))));
        }
        // Visible to-be objects are cut out too, except beams and electrical panels.
        foreach (var item in plan.Objects.Values.Where(item =>
            item.Status.IsVisibleIn(PlanView.ToBe)
            && item.Kind is not PlanObjectKind.Beam and not PlanObjectKind.ElectricalPanel))
        {
            usable = usable.Difference(FurnitureAccessGeometry.Polygon(item.Corners()));
        }
        // Radiator sections and boxes are cut out as axis-aligned rectangles centred on their
        // position. Parts lying outside the footprint remove nothing.
        foreach (var component in plan.Services.Components.Where(item =>
            item.Kind is ServiceComponentKind.RadiatorSection or ServiceComponentKind.Box))
        {
            var x = (double)component.Position.X;
            var y = (double)component.Position.Y;
            var halfWidth = (double)component.Width / 2;
            var halfDepth = (double)component.Depth / 2;
            usable = usable.Difference(FurnitureAccessGeometry.Polygon(
                new Vec2[] { new(x - halfWidth, y - halfDepth), new(x + halfWidth, y - halfDepth),
                    new(x + halfWidth, y + halfDepth), new(x - halfWidth, y + halfDepth) }));
        }

        var results = new List<FloorHeatingResult>();
        // OfRoom has already confirmed a climate design before calling, so Climate is not null
        // here.
        foreach (var zone in room.Climate.FloorHeating)
        {
            // The surface run is clipped to the usable floor; the required
            // length is derived from the area actually heated.
            var heated = RoughLayout.Polygon(zone.Outline).Intersection(usable);
            var covered = (decimal)heated.Area / 1_000_000m;
            var output = covered * zone.WattsPerSquareMetre;
            // Cable length is output over watts per metre plus leads, while water pipe length is
            // area over spacing plus leads. Example: 10 m² at 150 mm spacing gives 10,000 / 150 ≈
            // 66.7 m plus leads.
            decimal? length = zone.Kind == FloorHeatingKind.Cable && zone.WattsPerMetre > 0
                ? output / zone.WattsPerMetre + zone.LeadsMetres
                : zone.Kind == FloorHeatingKind.Water && zone.SpacingMillimetres > 0
                    ? covered * 1000m / zone.SpacingMillimetres + zone.LeadsMetres : null;
            // For cable the spacing is derived back from the run length, e.g. 10 m² at 150 W/m²
            // with 20 W/m cable needs 75 m, giving 10,000 / 75 ≈ 133 mm.
            decimal? spacing = zone.Kind == FloorHeatingKind.Cable && length > zone.LeadsMetres
                ? covered * 1000m / (length.Value - zone.LeadsMetres)
                : zone.Kind == FloorHeatingKind.Water && zone.SpacingMillimetres > 0
                    ? zone.SpacingMillimetres : null;
            // The reserve lengthens the run but leaves the reported spacing unchanged.
            results.Add(new FloorHeatingResult(zone, heated, covered, output,
                length is { } needed ? needed * (1m + zone.ReservePercent / 100m) : null, spacing));
        }
        return results;
    }
}
