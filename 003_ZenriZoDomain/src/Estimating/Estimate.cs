using System.Collections.Immutable;
using ZenriZo.Domain.Model;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Estimating;

/// <summary>The estimate for a project and its measures: who does what, at what price.</summary>
public sealed record Estimate(ImmutableArray<WorkLine> Works, ImmutableArray<MaterialLine> Materials)
{
    public ImmutableArray<MaterialCut> Cuts { get; init; } = ImmutableArray<MaterialCut>.Empty;

    public ImmutableArray<FixturePurchase> Equipment { get; init; } = ImmutableArray<FixturePurchase>.Empty;

    public ImmutableArray<ServiceComponent> ServicePurchases { get; init; } = ImmutableArray<ServiceComponent>.Empty;

    /// <summary>What the purchased service components cost — summed into the materials.</summary>
    public decimal ServicePurchaseCost => ServicePurchases.Sum(component => component.Price * component.Count);

    public ImmutableArray<WallpaperPurchase> Wallpaper { get; init; } = ImmutableArray<WallpaperPurchase>.Empty;

    public ImmutableArray<CoveringPurchase> Coverings { get; init; } = ImmutableArray<CoveringPurchase>.Empty;

    public ImmutableArray<RoughPurchase> Rough { get; init; } = ImmutableArray<RoughPurchase>.Empty;

    public decimal EquipmentCost => Equipment.Sum(line => line.Cost);

    /// <summary>Priced works the estimate pays for — own works are excluded here.</summary>
    public decimal WorksCost => Works.Where(line => !line.IsOwn).Sum(line => line.Cost);

    /// <summary>What own works are worth but not paid — shown, deducted from nothing.</summary>
    public decimal OwnWorksSaving => Works.Where(line => line.IsOwn).Sum(line => line.Cost);

    /// <summary>
    /// Service components count toward materials but not toward the own-materials figure.
    /// </summary>
    public decimal MaterialsCost => Materials.Sum(line => line.Cost) + ServicePurchaseCost;

    public decimal OwnMaterialsCost => Materials.Where(line => line.IsOwn).Sum(line => line.Cost);

    /// <summary>
    /// Own works are outside the total, while own materials stay inside it.
    /// </summary>
    public decimal Total => WorksCost + MaterialsCost + EquipmentCost;

    public static Estimate Of(Project project, Catalog catalog, EstimateSettings settings)
    {
        var works = new List<WorkLine>();
        var fixtureCatalog = FixtureCatalog.Of(project);
        // The materials the floors declare themselves, by floor — those amounts stand, and the
        // works' norms on top would count the same pack twice.
        var explicitMaterials = project.Floors.ToDictionary(floor => floor.Id, floor => floor.Active.ProfileCuts
            .Select(list => list.MaterialCode).Where(code => catalog.Materials.Any(
                material => material.Code == code && ProfileCutting.Supports(material))).ToHashSet(StringComparer.Ordinal));
        var needed = new Dictionary<string, decimal>();
        var pieces = new Dictionary<string, List<LinearPiece>>();
        var wallpaper = new List<WallpaperPurchase>();
        var coverings = new List<CoveringPurchase>();
        var rough = new List<RoughPurchase>();

        // Profile widths cut from sold lengths, as the floors' own cut lists name them.
        var cuts = ProfileCutting.Of(project, catalog);
        // Measures the whole plan owns rather than one room's, summed over the floors.
        var planMeasures = project.Floors.SelectMany(floor => Measures.OfPlan(floor.Active, floor.CeilingHeight, catalog))
            .GroupBy(pair => pair.Key).ToDictionary(group => group.Key, group => group.Sum(pair => pair.Value));
        // A room's doors stand across the whole project, so their fittings stack once, not per
        // holder that asks.
        var projectDoors = new Lazy<IReadOnlyList<PlanDoor>>(() =>
        {
            var found = new List<PlanDoor>();
            found.AddRange(project.Floors.SelectMany(floor => DoorFittings.Of(floor.Active, floor.CeilingHeight)));
            return found;
        });
        // Door runs are shared by every plan work and computed at most once.
        var doorRuns = new Dictionary<string, Lazy<IEnumerable<LinearPiece>>>
        {
            ["DoorTrimLength"] = new Lazy<IEnumerable<LinearPiece>>(() => DoorFittings.TrimPieces(projectDoors.Value)),
            ["DoorExtensionLength"] = new Lazy<IEnumerable<LinearPiece>>(() => DoorFittings.ExtensionPieces(projectDoors.Value))
        };
        // Works tied to no room: priced once, off the plan's measures.
        foreach (var work in catalog.Works.Where(work => work.Scope == WorkScope.Plan))
        {
            var place = new WorkPlace(work.Code);
            // Plan works are on unless the settings turn them off.
            if (settings.Choices.GetValueOrDefault(place, true))
                Add(work, place, null, planMeasures, doorRuns);
        }

        foreach (var floor in project.Floors)
        {
            var plan = floor.Active;
            var outlines = RoomDetection.Detect(plan.Walls, PlanView.ToBe);
            foreach (var outline in outlines)
            {
                var room = RoomDetection.RecordOf(outline, plan.Rooms.Values);
                // Outlines that match no room record are skipped entirely.
                if (room is null) continue;
                var measures = Measures.OfRoom(plan, outline, room, floor.CeilingHeight, outlines, fixtureCatalog);
                var elevations = new Lazy<IReadOnlyList<WallElevation>>(() => WallFinishLayout.OfRoom(plan, room, outline,
                    floor.CeilingHeight, catalog));
                var wallpaperLayout = new Lazy<WallpaperLayout>(() => WallpaperLayout.Of(plan, room, outline,
                    floor.CeilingHeight, catalog));
                var roughLayout = new Lazy<RoughLayout>(() => RoughLayout.Of(plan, room, outline,
                    floor.CeilingHeight, catalog));
                var floorRegions = new Lazy<IReadOnlyList<FloorFinishRegion>>(() => FloorFinishLayout.OfRoom(room, outline, catalog));
                var ceilings = new Lazy<CeilingFinishLayout>(() => CeilingFinishLayout.OfRoom(plan, room, outline,
                    floor.CeilingHeight, catalog));
                // The areas a floor covering's cut plan lays out over.
                var floorCoverings = new Lazy<CoveringPurchase[]>(() => floorRegions.Value
                    .Where(region => region.Layout is not null).Select(region => new CoveringPurchase(room,
                        FinishSurface.Floor, SurfaceLayout.Of(region.Shape, region.Layout, room.Id),
                        null, null, 0, region.SquareMetres, region.Finish) { ZoneName = region.Zone?.Name }).ToArray());
                // Every wall surface's tile areas: a wall carrying a second finish splits into
                // them, one cut plan each — the whole surface when it carries none.
                var wallCoverings = new Lazy<CoveringPurchase[]>(() => elevations.Value
                    .SelectMany((elevation, index) => WallFinishLayout.TileRegions(elevation, catalog)
                        .Select(region => new CoveringPurchase(room, FinishSurface.Walls,
                        SurfaceLayout.Of(region.Surface, region.Settings, room.Id),
                        elevation.Wall.Id, elevation.Face.Side, index + 1, region.SquareMetres, region.Finish)))
                    .ToArray());
                var measured = new Dictionary<string, Lazy<IEnumerable<LinearPiece>>>
                {
                    ["SkirtingLength"] = new Lazy<IEnumerable<LinearPiece>>(
                        () => PiecesOf(Measures.Skirting(plan, outline, room, floor.CeilingHeight), room)),
                    ["CorniceLength"] = new Lazy<IEnumerable<LinearPiece>>(() => PiecesOf(Measures.Cornice(outline), room))
                };
                // Every work is an option of its own, on by the catalog's default for the room.
                foreach (var work in catalog.Works.Where(work => work.Scope == WorkScope.Room))
                {
                    var place = new WorkPlace(work.Code, room.Id);
                    // The per-room choice overrides the catalog's default for that room.
                    if (!settings.Choices.GetValueOrDefault(place, catalog.IsDoneByDefault(work, room))) continue;
                    var roomMeasures = measures;
                    // A ceiling finish's work reads the area its finish covers.
                    if (catalog.FinishesOf(FinishSurface.Ceiling).Any(finish => finish.Works.Contains(work.Code)))
                    {
                        var ceilingArea = ceilings.Value.AreaForWork(catalog, work.Code);
                        // A hand-chosen work that covers nothing takes the whole surface.
                        roomMeasures = roomMeasures.SetItem("CeilingArea", ceilingArea == decimal.Zero
                            && settings.Choices.GetValueOrDefault(place) ? measures["CeilingArea"] : ceilingArea);
                    }
                    // Only where this work's quantity actually reads the measure.
                    if (work.Quantity.Measures.Contains("FloorJointLength"))
                    {
                        roomMeasures = roomMeasures.SetItem("FloorJointLength",
                            (decimal)FloorFinishLayout.Joints(floorRegions.Value).Sum(joint => joint.Length) / 1000m);
                    }
                    if (work.Quantity.Measures.Contains("LayerArea") ||
                        work.Materials.Any(use => use.Amount.Measures.Contains("LayerVolume")) ||
                        room.Rough.Zones.Any(zone => zone.Kind != default && zone.Code == work.Code))
                    {
                        var rates = roughLayout.Value.Quantities.Where(quantity => quantity.Code == work.Code).ToArray();
                        var area = rates.Sum(quantity => quantity.Area);
                        var volume = rates.Sum(quantity => quantity.CubicMetres);
                        // Wall plaster with no drawn plaster zone on the walls also covers the
                        // reveals, at the assumed layer.
                        if (work.Code == "wall-plaster" && !room.Rough.Zones.Any(zone =>
                                zone.Kind == WorkZoneKind.Plaster && zone.Surface == FinishSurface.Walls))
                        {
                            // The reveal volume is area times the assumed layer in metres: 2 m² at
                            // a 20 mm layer adds 0.04 m³.
                            area += roomMeasures["RevealArea"];
                            volume += roomMeasures["RevealArea"] * room.Rough.AssumedPlasterLayer.In(LengthUnit.Metre);
                        }
                        roomMeasures = roomMeasures.SetItem("LayerArea", area).SetItem("LayerVolume", volume)
                            .SetItem("PlasterBeacons", rates.Sum(quantity => quantity.BeaconProfiles))
                            .SetItem("PlasterMeshArea", rates.Sum(quantity => quantity.MeshArea));
                        // A drawn rough zone for this work stands in for every surface measure, so
                        // whichever measure the formula reads yields the zone area; reveals and
                        // perimeter are zeroed so they add nothing.
                        if (room.Rough.Zones.Any(zone => zone.Kind != default && zone.Code == work.Code))
                        {
                            roomMeasures = roomMeasures.SetItem("WallArea", area).SetItem("FloorArea", area)
                                .SetItem("CeilingArea", area).SetItem("RevealArea", 0m)
                                .SetItem("Perimeter", 0m);
                        }
                    }

                    // The wall surface the work covers is the sum of its elevations — the walls
                    // with their openings cut out, by the chosen finish's own rule.
                    if (catalog.FinishesOf(FinishSurface.Walls).Any(finish => finish.Works.Contains(work.Code)))
                    {
                        var area = elevations.Value.Sum(elevation => elevation.AreaForWork(catalog, work.Code));
                        // A hand-chosen work that covers nothing takes the whole lining.
                        roomMeasures = roomMeasures.SetItem("WallArea",
                            area == 0 && settings.Choices.GetValueOrDefault(place) ? measures["WallArea"] : area);
                        roomMeasures = roomMeasures.SetItem("WallTilePurchase", roomMeasures["WallArea"]);
                    }
                    // The floor area is that of the regions whose finish lists the work.
                    if (catalog.FinishesOf(FinishSurface.Floor).Any(finish => finish.Works.Contains(work.Code)))
                    {
                        var area = floorRegions.Value.Where(region => catalog.Finish(region.Finish)?.Works.Contains(work.Code) == true)
                            .Sum(region => region.SquareMetres);
                        roomMeasures = roomMeasures.SetItem("FloorArea",
                            area == 0 && settings.Choices.GetValueOrDefault(place) ? measures["FloorArea"] : area);
                        roomMeasures = roomMeasures.SetItem("FloorCoveringPurchase", roomMeasures["FloorArea"]);
                    }

                    // Coverings bought by their cut plan add the cut waste to the covered area.
                    if (work.Materials.Any(use => use.Amount.Measures.Contains("FloorCoveringPurchase")))
                    {
                        // An empty finish catalog lets every laid-out region count; otherwise only
                        // regions whose finish lists this work do.
                        var under = floorCoverings.Value.Where(purchase => catalog.Finishes.IsEmpty ||
                            catalog.Finish(purchase.Finish)?.Works.Contains(work.Code) == true).ToArray();
                        roomMeasures = roomMeasures.SetItem("FloorCoveringPurchase",
                            roomMeasures["FloorArea"] +
                            under.Sum(purchase => purchase.Layout.PurchaseSquareMetres - purchase.CoveredArea));
                        foreach (var purchase in under)
                            if (!coverings.Contains(purchase)) coverings.Add(purchase);
                    }
                    if (work.Materials.Any(use => use.Amount.Measures.Contains("WallTilePurchase")) &&
                        wallCoverings.Value.Length > 0)
                    {
                        roomMeasures = roomMeasures.SetItem("WallTilePurchase",
                            roomMeasures["WallArea"] + wallCoverings.Value.Sum(purchase =>
                                purchase.Layout.PurchaseSquareMetres - purchase.CoveredArea));
                        // These are added for every work that reads the tile purchase, without the
                        // duplicate check the floor coverings get.
                        coverings.AddRange(wallCoverings.Value);
                    }

                    // Wallpaper is bought in rolls off the room's strip layout; a hand-chosen work
                    // in a room with no wallpaper finish lays it out as if the walls had one.
                    if (work.Code == "wall-wallpaper" && roomMeasures.GetValueOrDefault("WallArea") > 0)
                    {
                        var layout = wallpaperLayout.Value;
                        // The fallback layout applies only to an explicit choice and only when the
                        // real layout has no strips.
                        if (layout.Strips.Length == 0 && settings.Choices.GetValueOrDefault(place))
                            layout = WallpaperLayout.Of(plan, room with
                            {
                                Finish = room.Finish with { Walls = "wallpaper", LowerWalls = null,
                                    WallSections = ImmutableArray<WallFinishSection>.Empty }
                            }, outline, floor.CeilingHeight, catalog);
                        roomMeasures = roomMeasures.SetItem("WallpaperRolls", (decimal)layout.Cut.BarCount);
                        wallpaper.Add(new WallpaperPurchase(room, layout));
                    }

                    Add(work, place, room, roomMeasures, measured, floor);
                }
                // A room whose rough layout some work read books its rough purchase.
                if (roughLayout.IsValueCreated)
                    rough.Add(new RoughPurchase(floor.Id, room, roughLayout.Value));
            }
        }

        // Pooled pieces of each material are cut from its sold bar length; this assumes every
        // material reaching the pool has a bar length, or the null-forgiving read throws.
        var consumed = pieces.Select(entry => (catalog.Material(entry.Key), entry.Value))
            .Select(entry => new MaterialCut(entry.Item1, LinearCutting.Cut(entry.Item2, entry.Item1.Bar!.Value)))
            .ToArray();
        foreach (var cut in consumed)
            needed[cut.Material.Code] = needed.GetValueOrDefault(cut.Material.Code) + cut.Cut.BarCount;

        var explicitAmounts = cuts.Where(cut => cut.Cut.BarCount > 0).GroupBy(cut => cut.Material.Code)
            .ToDictionary(group => group.Key, group => group.Sum(cut => cut.Cut.BarCount * cut.Cut.BarMillimetres / 1000m));
        // A material that only a floor's cut list names still needs an entry here, or its declared
        // amount never becomes a line.
        foreach (var code in explicitAmounts.Keys) needed.TryAdd(code, 0);
        var materials = needed.Select(entry =>
        {
            var material = catalog.Material(entry.Key);
            // Waste applies to the norm and bar amounts only; the floors' declared cut lengths are
            // added after it, already in whole bars. For example, 10 units at 5 % waste plus 2
            // bars of 3000 mm gives 10.5 + 6 = 16.5, then packs round up.
            var amount = entry.Value * (1 + material.WastePercent / 100) +
                explicitAmounts.GetValueOrDefault(entry.Key);
            return new MaterialLine(material, amount, Math.Ceiling(amount / material.Package), settings.MaterialPrices.GetValueOrDefault(material.Code))
            {
                IsOwn = settings.OwnMaterials.Contains(material.Code),
                Link = settings.MaterialLinks.GetValueOrDefault(material.Code)
            };
        }).Where(line => line.Amount > 0).OrderBy(line => catalog.Materials.IndexOf(line.Material));

        // Works by stage, then in the order the catalog lists them; materials and cuts in the
        // catalog's own order too.
        return new Estimate([.. works.OrderBy(line => line.Work.Stage).ThenBy(line => catalog.Works.IndexOf(line.Work))],
            [.. materials]) { Cuts = [.. consumed.Concat(cuts).OrderBy(cut => catalog.Materials.IndexOf(cut.Material))],
            Wallpaper = [.. wallpaper], Coverings = [.. coverings], Rough = [.. rough],
            // Priced service components, and electrical or sanitary fixtures with a purchase price.
            ServicePurchases = [.. project.Floors.SelectMany(floor => floor.Active.Services.Components
                .Where(component => component.Price > 0))],
            Equipment = [.. project.Floors.SelectMany(floor => floor.Active.Fixtures.Values
                    .Where(fixture => fixture.PurchasePrice > 0 && fixtureCatalog.Type(fixture.Type)?.Discipline
                        is FixtureDiscipline.Electrics or FixtureDiscipline.Plumbing)
                    .Select(fixture => new FixturePurchase(floor.Id, fixture,
                        fixtureCatalog.Type(fixture.Type)?.Name ?? fixture.Type)))] };

        void Add(CatalogWork work, WorkPlace place, Room? room, IReadOnlyDictionary<string, decimal> measures,
            IReadOnlyDictionary<string, Lazy<IEnumerable<LinearPiece>>> runs, Floor? owner = null)
        {
            // The quantity is rounded to two places, midpoint away from zero, before anything
            // compares against it; a manual quantity is compared to this rounded value, so 12.345
            // measured becomes 12.35 and a manual 12.35 counts as unchanged.
            var counted = Math.Round(work.Quantity.Evaluate(measures), 2, MidpointRounding.AwayFromZero);
            var quantity = settings.ManualQuantities.GetValueOrDefault(place, counted);
            // A zero or negative quantity, measured or manual, adds neither the work line nor any
            // material.
            if (quantity <= 0) return; // unmeasured in this project: neither the row nor its material
            works.Add(new WorkLine(work, place, room, counted, quantity, settings.WorkPrices.GetValueOrDefault(work.Code), settings.RegionFactor)
            { IsOwn = settings.OwnWorks.Contains(place) });
            var priced = new Dictionary<string, decimal>(measures) { ["Work"] = quantity };
            // Rolls scale with the changed quantity and round up to whole rolls: 7 measured rolls
            // at 20 m² changed to 25 m² gives ceiling(8.75) = 9 rolls. A zero measured quantity
            // skips this to avoid dividing by zero.
            if (counted > 0 && quantity != counted && priced.TryGetValue("WallpaperRolls", out var rolls))
                priced["WallpaperRolls"] = Math.Ceiling(rolls * quantity / counted);
            // A manual quantity replaces the purchase areas outright and scales the plaster
            // figures by quantity over measured; with no measured quantity those plaster figures
            // become zero.
            if (quantity != counted)
            {
                // A changed quantity stands for the coverings' purchase areas.
                priced["FloorCoveringPurchase"] = quantity;
                priced["WallTilePurchase"] = quantity;
                // The plaster's layer and beacon columns scale with the changed quantity, or it
                // strands them at the measured area.
                priced["LayerVolume"] = counted > 0 ? priced.GetValueOrDefault("LayerVolume") * quantity / counted : 0m;
                priced["PlasterBeacons"] = counted > 0 ? priced.GetValueOrDefault("PlasterBeacons") * quantity / counted : 0m;
                priced["PlasterMeshArea"] = counted > 0 ? priced.GetValueOrDefault("PlasterMeshArea") * quantity / counted : 0m;
            }
            foreach (var use in work.Materials.Where(use => !settings.DisabledNorms.Contains(new NormKey(work.Code, use.Material))))
            {
                // A floor that declared its own cut list for a material books that amount; the
                // norm for the same material would count it twice.
                if (owner is not null && explicitMaterials[owner.Id].Contains(use.Material)) continue;
                // On the plan, such a material is priced off the other floors' measures only,
                // the work's quantity scaled by any manual change.
                if (owner is null && project.Floors.Any(floor => explicitMaterials[floor.Id].Contains(use.Material)))
                {
                    var shared = project.Floors
                        .Where(floor => !explicitMaterials[floor.Id].Contains(use.Material))
                        .ToArray();
                    if (shared.Length > 0)
                    {
                        var sharedMeasures = shared.SelectMany(floor => Measures.OfPlan(floor.Active, floor.CeilingHeight, catalog))
                            .GroupBy(pair => pair.Key).ToDictionary(group => group.Key, group => group.Sum(pair => pair.Value));
                        // The plan work's quantity is re-evaluated over the remaining floors only,
                        // then scaled by the manual ratio; with no measured quantity the ratio is
                        // taken as 1.
                        sharedMeasures["Work"] = work.Quantity.Evaluate(sharedMeasures) * (counted > 0 ? quantity / counted : 1);
                        needed[use.Material] = needed.GetValueOrDefault(use.Material) + use.Amount.Evaluate(sharedMeasures);
                    }
                }
                else if (use.Cut && quantity == counted && Measures.RunsOf(work.Quantity) is { } key &&
                    runs.GetValueOrDefault(key) is { } spans)
                {
                    pieces.TryGetValue(use.Material, out var list);
                    (list ??= pieces[use.Material] = new List<LinearPiece>()).AddRange(spans.Value);
                }
                else needed[use.Material] = needed.GetValueOrDefault(use.Material) + use.Amount.Evaluate(priced);
            }
        }
    }

    /// <summary>
    /// Run lengths are rounded to whole units for cutting.
    /// </summary>
    private static IEnumerable<LinearPiece> PiecesOf(SkirtingLayout layout, Room room) =>
        layout.Runs.Select(run => new LinearPiece(room.Id, Math.Round((decimal)run.Length)));
}
