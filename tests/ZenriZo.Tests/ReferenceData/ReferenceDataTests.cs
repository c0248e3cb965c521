/*
 * Loads the reference data embedded in the domain assembly and checks it through the jobs that use
 * it: the estimate, the cable calculation, the bathroom zones and the lighting calculation. Each
 * job test builds a small plan by hand with DomainPlan helpers and immutable dictionaries. It then
 * runs one calculation and checks numbers that can be traced from the measures set up in the test.
 * The English-name test reads the name resources directly and compares their keys with the
 * catalogues.
 */
using System.Collections.Immutable;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.Tests.Domain;
using Xunit;

namespace ZenriZo.Tests.ReferenceData;

/// <summary>The embedded reference data, read by the loaders and used by the jobs that need it.</summary>
public sealed class ReferenceDataTests
{
    [Fact]
    public void Every_embedded_reference_loads()
    {
        // The built-in catalog must report no problems and must contain templates.
        var catalog = CatalogFile.BuiltIn();
        Assert.Empty(catalog.Problems());
        Assert.NotEmpty(catalog.Templates);
        Assert.NotNull(FixtureCatalog.BuiltIn().Type("kitchen-base"));
        Assert.NotNull(LightingReference.BuiltIn.Target(RoomType.Living));
        Assert.NotEmpty(CableDesignReference.BuiltIn.Capacity);
        // Every enum value needs its own reference entry, so a new kind added without data fails
        // here.
        Assert.All(Enum.GetValues<VentilationReferenceKind>(), kind => Assert.NotEmpty(EngineeringReferences.Ventilation(kind).Source));
        Assert.All(Enum.GetValues<OutletReferenceKind>(), kind => Assert.NotEmpty(EngineeringReferences.Outlet(kind).Systems));
        // This is the zone height that the bathroom test below expects as the top of zones 1 and
        // 2.
        Assert.Equal(2250, BathroomRules.BuiltIn.ZoneHeight);
    }

    [Fact]
    public void English_names_cover_every_built_in_entry()
    {
        // Keyed as CatalogFile and FixtureCatalog look them up for a non-Russian interface.
        var catalog = CatalogFile.BuiltIn();
        // Each material gives two keys, one for the material itself and one for its package.
        string[] catalogKeys = [.. catalog.Materials.SelectMany(material => new[] { "material:" + material.Code, "package:" + material.Code }),
            .. catalog.Works.Select(work => "work:" + work.Code), .. catalog.Templates.Select(template => "template:" + template.Code),
            .. catalog.Finishes.Select(finish => "finish:" + finish.Code)];
        // Except leaves the keys that have no English name. NamesIn drops blank values, so a blank
        // name counts as missing.
        Assert.Empty(catalogKeys.Except(NamesIn("ZenriZo.Domain.Estimating.catalog-names-en.json")));
        Assert.Empty(FixtureCatalog.BuiltIn().Types.Select(type => type.Code).Except(NamesIn("ZenriZo.Domain.Model.fixture-names-en.json")));

        static IEnumerable<string> NamesIn(string resource)
        {
            // The stream is disposed when NamesIn returns, so ToArray reads every entry before
            // that happens.
            using var stream = typeof(CatalogFile).Assembly.GetManifestResourceStream(resource)!;
            return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(stream)!
                .Where(entry => !string.IsNullOrWhiteSpace(entry.Value)).Select(entry => entry.Key).ToArray();
        }
    }

    [Fact]
    public void A_floor_finish_in_a_4_by_3_room_is_priced_from_the_room_measures()
    {
        // Axis 4200 × 3200 with 200 mm walls leaves a 4000 × 3000 room inside.
        var project = Project.Create("Test", "Floor", "Variant", Length.Mm(2700));
        var floor = project.Floors[0];
        var room = new Room(RoomId.New(), PlanPoint.Mm(2100, 1600), "Комната", RoomType.Living)
        {
            Finish = RoomFinish.ByType with { Floor = "laminate" },
        };
        // The room marker at 2100, 1600 sits at the centre of the rectangle, inside the walls.
        project = project.UpdateVariant(floor.Id, floor.ActiveVariant, plan => plan with
        {
            Walls = DomainPlan.Rectangle(4200, 3200, out _),
            Rooms = plan.Rooms.Add(room.Id, room),
        });

        var estimate = ZenriZo.Domain.Estimating.Estimate.Of(project, CatalogFile.BuiltIn(), EstimateSettings.Empty);

        // Floor 4 × 3 = 12 m², skirting is the perimeter 2 × (4 + 3) = 14 m, and walls are 14 m ×
        // 2.7 m = 37.8 m².
        Assert.Equal(12m, Assert.Single(estimate.Works, line => line.Work.Code == "floor-laminate").Quantity);
        Assert.Equal(14m, Assert.Single(estimate.Works, line => line.Work.Code == "skirting").Quantity);
        Assert.Equal(37.8m, Assert.Single(estimate.Works, line => line.Work.Code == "wall-wallpaper").Quantity);
        // 12 m² plus 5 % waste, bought in 2 m² packs.
        var laminate = Assert.Single(estimate.Materials, line => line.Material.Code == "laminate");
        Assert.Equal(12.6m, laminate.Amount);
        // 12.6 / 2 = 6.3 packs, rounded up to 7.
        Assert.Equal(7m, laminate.Packages);
        // 14 m of skirting cut from 2.5 m boards.
        Assert.Equal(6m, Assert.Single(estimate.Materials, line => line.Material.Code == "skirting-pvc").Amount);
        Assert.Contains(estimate.Materials, line => line.Material.Code == "wallpaper" && line.Amount > 0);
    }

    [Fact]
    public void A_cable_calculation_takes_capacity_and_the_suggested_section_from_the_table()
    {
        // A 7 kW hob on a 32 A breaker, cable in conduit (B2), two loaded conductors, 30 °C.
        var hob = Fixture.Create(FixtureCatalog.BuiltIn().Type("cooktop")!, PlanPoint.Mm(1000, 1000)) with { PowerWatts = 7000m };
        var circuit = new ElectricalCircuit(CircuitId.New(), "Плита")
        {
            Consumers = [hob.Id], BreakerAmps = 32m, Design = new CableDesign { Section = 2.5m },
        };
        var plan = DomainPlan.Variant(WallGraph.Empty) with
        {
            Fixtures = ImmutableDictionary<FixtureId, Fixture>.Empty.Add(hob.Id, hob),
            Electrical = new ElectricalPlan { Circuits = ImmutableDictionary<CircuitId, ElectricalCircuit>.Empty.Add(circuit.Id, circuit) },
        };

        var result = CableCalculation.Of(plan, circuit);

        // The 23 A capacity for 2.5 mm² is below the 32 A breaker, so the capacity check fails and
        // 6 mm² is suggested instead.
        Assert.Equal(23m, result.CapacityAmps);
        Assert.Equal(6m, result.SuggestedSection);
        Assert.False(result.CapacityPassed(circuit));
    }

    [Fact]
    public void The_bathroom_rules_give_zone_1_over_the_bath_and_zone_2_600_mm_around_it()
    {
        var bathType = FixtureCatalog.BuiltIn().Type("bath")!;
        // A 1700 × 750 basin centred at 950, 475 spans x 100 to 1800 and y 100 to 850.
        var bath = Fixture.Create(bathType, PlanPoint.Mm(950, 475)) with
        {
            Bathing = new BathingSettings { Kind = BathingKind.Bath, BasinWidth = 1700m, BasinDepth = 750m, Outlets = [new WaterOutlet(0m, -300m, 800m)] },
        };
        var room = new Room(RoomId.New(), PlanPoint.Mm(1500, 1000), "Ванная", RoomType.Bathroom)
        {
            Bathroom = new BathroomSettings { Basis = BathroomGeometryBasis.FigureFootprint },
        };
        // A rectangle of 3200 × 2700 on the wall axes.
        var plan0 = DomainPlan.Variant(DomainPlan.Rectangle(3200, 2700, out _));
        var plan = plan0 with
        {
            Fixtures = plan0.Fixtures.Add(bath.Id, bath),
            Rooms = plan0.Rooms.Add(room.Id, room),
        };

        var layout = Assert.Single(BathroomLayout.Of(plan, FixtureCatalog.BuiltIn(), Length.Mm(2700)));

        var one = Assert.Single(layout.Zones, zone => zone.Number == 1);
        var two = Assert.Single(layout.Zones, zone => zone.Number == 2);
        // Zone 1 runs from the floor up to 2250, the rule's zone height.
        Assert.Equal((0d, 2250d), (one.Bottom, one.Top));
        Assert.Equal(2250d, two.Top);
        // The bath stands from x 100 to 1800; zone 2 ends 600 mm beyond it.
        var factory = new GeometryFactory();
        Assert.True(one.Shape.Covers(factory.CreatePoint(new Coordinate(1000, 500))));
        // 1800 + 600 = 2400, so x 2350 falls in zone 2 and x 2450 does not.
        Assert.True(two.Shape.Covers(factory.CreatePoint(new Coordinate(2350, 500))));
        Assert.False(two.Shape.Covers(factory.CreatePoint(new Coordinate(2450, 500))));

        // A socket 300 mm up in zone 2 counts as supplied in the zones only from a separation
        // circuit feeding it alone.
        var catalog = FixtureCatalog.BuiltIn();
        // The socket at x 2100 lies inside zone 2.
        var socket = Fixture.Create(catalog.Type("socket")!, PlanPoint.Mm(2100, 500));
        var withSocket = plan with { Fixtures = plan.Fixtures.Add(socket.Id, socket) };
        var circuit = new ElectricalCircuit(CircuitId.New(), "Ванная") { Consumers = [socket.Id] };
        var route = new CableRoute(CableRouteId.New(), circuit.Id, []) { StartFixture = socket.Id };
        // A plain circuit feeding only this socket does not count as supplying the zones.
        Assert.False(BathroomChecks.SuppliesZone(withSocket, layout, route, circuit, catalog, [0, 1, 2]));
        var separated = circuit with { Safety = new ElectricalSafety { Measure = ElectricalProtectiveMeasure.Separation } };
        // The same route and socket pass once separation is the protective measure.
        Assert.True(BathroomChecks.SuppliesZone(withSocket, layout, route, separated, catalog, [0, 1, 2]));
    }

    [Fact]
    public void A_lighting_calculation_gives_the_average_illuminance_and_the_reference_target()
    {
        var light = FixtureCatalog.BuiltIn().Type("ceiling-light")!;
        var room = new Room(RoomId.New(), PlanPoint.Mm(2100, 1600), "Гостиная", RoomType.Living)
        {
            Lighting = new LightingDesign { UtilizationFactor = 0.5m, MaintenanceFactor = 0.8m, SampleLumens = 2400m, SampleWatts = 24m },
        };
        // Two lamps 2000 apart on the room's centre line, each given the type's luminous flux.
        var fixtures = new[] { PlanPoint.Mm(1100, 1600), PlanPoint.Mm(3100, 1600) }
            .Select(point => Fixture.Create(light, point) with { LuminousFluxLumens = light.LuminousFluxLumens }).ToArray();
        var plan = DomainPlan.Variant(DomainPlan.Rectangle(4200, 3200, out _)) with
        {
            Fixtures = fixtures.ToImmutableDictionary(fixture => fixture.Id),
            Rooms = ImmutableDictionary<RoomId, Room>.Empty.Add(room.Id, room),
        };
        // The one room outline detected from the walls in the to-be view.
        var outline = Assert.Single(RoomDetection.Detect(plan.Walls, PlanView.ToBe));

        var result = LightingCalculation.Of(plan, room, outline, FixtureCatalog.BuiltIn());

        // 2 × 2400 lm × 0.5 × 0.8 over 12 m² is 160 lx; the 150 lx norm needs 4500 lm, two lamps.
        Assert.Equal(160m, result.AverageLux);
        Assert.Equal(150m, result.TargetLux);
        // 4500 lm = 150 × 12 / (0.5 × 0.8), and 4500 / 2400 = 1.875 rounds up to 2 lamps, which
        // draw 2 × 24 W = 48 W.
        Assert.Equal(2m, result.RequiredCount);
        Assert.Equal(48m, result.RequiredWatts);
    }
}
