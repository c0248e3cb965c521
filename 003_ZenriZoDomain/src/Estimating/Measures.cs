using System.Collections.Immutable;

using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Estimating;

/// <summary>Имена величин, которые считаются по обходу помещения и по сетям плана, и их расчёт.</summary>
/// <remarks>
/// Величины уходят в формулы смет под теми же именами. <c>RunsOf</c> перечисляет свои линейные
/// величины вручную: добавленная сюда величина не попадёт в него сама.
/// </remarks>
public static class Measures
{
    /// <summary>Площадь пола помещения в квадратных метрах.</summary>
    public const string FloorArea = "FloorArea";

    /// <summary>Площадь потолка в квадратных метрах. Равна площади пола.</summary>
    public const string CeilingArea = "CeilingArea";

    /// <summary>Периметр внутреннего контура помещения в метрах, с каждого островка тоже.</summary>
    public const string Perimeter = "Perimeter";

    /// <summary>Высота помещения в метрах: собственная высота, иначе среднее по отметкам потолка, иначе высота этажа.</summary>
    public const string Height = "Height";

    /// <summary>Объём помещения в кубических метрах: по зонам потолка, если они заданы, иначе площадь пола на высоту.</summary>
    public const string Volume = "Volume";

    /// <summary>Полная площадь стен помещения в квадратных метрах, проёмы не вычтены.</summary>
    public const string WallAreaGross = "WallAreaGross";

    /// <summary>Чистая площадь стен: полная площадь без дверей и окон. Под обои, плитку и малярку.</summary>
    public const string WallArea = "WallArea";

    /// <summary>Площадь откосов окон и дверей в квадратных метрах; откос двери между двумя помещениями — пополам.</summary>
    public const string RevealArea = "RevealArea";

    /// <summary>Длина плинтуса в метрах, за вычетом дверных проёмов.</summary>
    public const string SkirtingLength = "SkirtingLength";

    /// <summary>Число брусков плинтуса при нарезке из бруса <see cref="SkirtingBar"/>, в штуках.</summary>
    public const string SkirtingPieces = "SkirtingPieces";

    /// <summary>Внутренние углы плинтуса, в штуках.</summary>
    public const string SkirtingInnerCorners = "SkirtingInnerCorners";

    /// <summary>Наружные углы плинтуса, в штуках.</summary>
    public const string SkirtingOuterCorners = "SkirtingOuterCorners";

    /// <summary>Длина карниза: весь внутренний обход, без проёмов. В метрах.</summary>
    public const string CorniceLength = "CorniceLength";

    /// <summary>Торцы плинтуса у дверных проёмов, в штуках.</summary>
    public const string SkirtingEnds = "SkirtingEnds";

    /// <summary>Стыки плинтуса при нарезке из бруса, в штуках.</summary>
    public const string SkirtingJoints = "SkirtingJoints";

    /// <summary>Число проёмов-дверей в помещении.</summary>
    public const string Doors = "Doors";

    /// <summary>Число окон в помещении.</summary>
    public const string Windows = "Windows";

    /// <summary>Длина подоконной доски по окнам, где она задана, в метрах.</summary>
    public const string WindowSillLength = "WindowSillLength";

    /// <summary>Неровность стен: средний размах по обмеренным сторонам, в миллиметрах; без обмеров — <see cref="AssumedSpread"/>.</summary>
    public const string WallSpread = "WallSpread";

    /// <summary>Размах пола: разница между самой высокой и самой низкой отметками уровня пола. Ноль, если отметок меньше двух.</summary>
    public const string FloorSpread = "FloorSpread";

    /// <summary>Площадь демонтируемых стен, в квадратных метрах.</summary>
    public const string DemolishedWallArea = "DemolishedWallArea";

    /// <summary>Объём демонтируемых стен, в кубических метрах.</summary>
    public const string DemolishedWallVolume = "DemolishedWallVolume";

    /// <summary>Масса строительного мусора, в тоннах.</summary>
    public const string DebrisMass = "DebrisMass";

    /// <summary>Площадь возводимых стен, в квадратных метрах.</summary>
    public const string NewWallArea = "NewWallArea";

    /// <summary>Пороги под двери, которым элемент каталога велит быть, в штуках.</summary>
    public const string Thresholds = "Thresholds";

    /// <summary>Длина порогов по ширине проёмов, в метрах.</summary>
    public const string ThresholdLength = "ThresholdLength";

    /// <summary>Длина наличников, в метрах.</summary>
    public const string DoorTrimLength = "DoorTrimLength";

    /// <summary>Длина доборов, в метрах.</summary>
    public const string DoorExtensionLength = "DoorExtensionLength";

    /// <summary>Длина кабельных трасс, в метрах.</summary>
    public const string CableLength = "CableLength";

    /// <summary>Длина трасс холодного и горячего водоснабжения, в метрах.</summary>
    public const string WaterPipeLength = "WaterPipeLength";

    /// <summary>Длина трасс канализации, в метрах.</summary>
    public const string SewerPipeLength = "SewerPipeLength";

    /// <summary>Трубопроводы холодного и горячего водоснабжения к закупке, в метрах.</summary>
    public const string WaterPipePurchase = "WaterPipePurchase";

    /// <summary>Канализационные трубы к закупке, в метрах.</summary>
    public const string SewerPipePurchase = "SewerPipePurchase";

    /// <summary>Штучные детали водоснабжения и канализации, в штуках.</summary>
    public const string ServiceParts = "ServiceParts";

    /// <summary>Детали водоснабжения и канализации без цены, в штуках.</summary>
    public const string ServicePartsUnpriced = "ServicePartsUnpriced";

    /// <summary>Длина борозд под сантехнику, в метрах.</summary>
    public const string ServiceChaseLength = "ServiceChaseLength";

    /// <summary>Трубопровод теплых полов и отопления, в метрах.</summary>
    public const string HeatingPipeLength = "HeatingPipeLength";

    /// <summary>Трасса хладагента, в метрах.</summary>
    public const string RefrigerantLength = "RefrigerantLength";

    /// <summary>Трубка отвода конденсата, в метрах.</summary>
    public const string CondensateLength = "CondensateLength";

    /// <summary>Воздуховод вентиляции, в метрах.</summary>
    public const string VentilationLength = "VentilationLength";

    /// <summary>Комплекты нагревательного кабеля по зонам, в штуках.</summary>
    public const string FloorHeatingCableKits = "FloorHeatingCableKits";

    /// <summary>Площадь тёплого пола на нагревательном мате с запасом, в квадратных метрах.</summary>
    public const string FloorHeatingMatArea = "FloorHeatingMatArea";

    /// <summary>Площадь тёплого пола на инфракрасной плёнке с запасом, в квадратных метрах.</summary>
    public const string FloorHeatingFilmArea = "FloorHeatingFilmArea";

    /// <summary>Длина труб водяного контура зон, в метрах.</summary>
    public const string FloorHeatingWaterLength = "FloorHeatingWaterLength";

    /// <summary>Площадь тёплых полов по всем зонам, в квадратных метрах.</summary>
    public const string FloorHeatingArea = "FloorHeatingArea";

    /// <summary>Кабель к закупке, в метрах.</summary>
    public const string CablePurchase = "CablePurchase";

    /// <summary>Трубка или кабель-канал под проводку в метрах.</summary>
    public const string ConduitLength = "ConduitLength";

    /// <summary>Длина борозд под проводку в метрах.</summary>
    public const string ChaseLength = "ChaseLength";

    /// <summary>Количество рулонов обоев.</summary>
    public const string WallpaperRolls = "WallpaperRolls";

    /// <summary>Площадь напольного покрытия к закупке, в квадратных метрах.</summary>
    public const string FloorCoveringPurchase = "FloorCoveringPurchase";

    /// <summary>Длина швов напольного покрытия, в метрах.</summary>
    public const string FloorJointLength = "FloorJointLength";

    /// <summary>Площадь настенной плитки к закупке, в квадратных метрах.</summary>
    public const string WallTilePurchase = "WallTilePurchase";

    /// <summary>Площадь слоя, в квадратных метрах.</summary>
    public const string LayerArea = "LayerArea";

    /// <summary>Объём слоя, в кубических метрах.</summary>
    public const string LayerVolume = "LayerVolume";

    /// <summary>Штукатурные маяки.</summary>
    public const string PlasterBeacons = "PlasterBeacons";

    /// <summary>Площадь штукатурной сетки, в квадратных метрах.</summary>
    public const string PlasterMeshArea = "PlasterMeshArea";

    /// <summary>Неровность стен в миллиметрах, принятая, пока ни одна сторона не обмерена.</summary>
    public const decimal AssumedSpread = 5m;

    /// <summary>Длина бруса плинтуса, в миллиметрах.</summary>
    public const double SkirtingBar = 2500;

    /// <summary>Величина на каждый тип встроенного каталога оборудования: число мест в помещении.</summary>
    public static readonly ImmutableHashSet<string> FixtureNames = ImmutableHashSet.Create(
        FixtureCatalog.BuiltIn().Types.Select(type => ForFixture(type.Code)).ToArray());

    /// <summary>Имена величин помещения.</summary>
    public static readonly ImmutableHashSet<string> RoomNames = ImmutableHashSet.Create(
        ["FloorArea", "CeilingArea", "Perimeter", "Height", "Volume", "WallAreaGross", "WallArea", "RevealArea",
         "SkirtingLength", "SkirtingPieces", "SkirtingInnerCorners", "SkirtingOuterCorners", "CorniceLength",
         "SkirtingEnds", "SkirtingJoints", "Doors", "Windows", "WindowSillLength", "WallSpread", "FloorSpread",
         ..FixtureNames, "WallpaperRolls", "FloorCoveringPurchase", "FloorJointLength", "WallTilePurchase",
         "LayerArea", "LayerVolume", "PlasterBeacons", "PlasterMeshArea"]);

    /// <summary>Всё, что кладёт <see cref="OfPlan"/>.</summary>
    public static readonly ImmutableHashSet<string> PlanNames = ImmutableHashSet.Create(
        [DemolishedWallArea, DemolishedWallVolume, DebrisMass, NewWallArea,
         Thresholds, ThresholdLength, DoorTrimLength, DoorExtensionLength,
         CableLength, CablePurchase, ConduitLength, ChaseLength,
         WaterPipeLength, SewerPipeLength, WaterPipePurchase, SewerPipePurchase,
         ServiceParts, ServicePartsUnpriced, ServiceChaseLength,
         HeatingPipeLength, RefrigerantLength, CondensateLength, VentilationLength,
         FloorHeatingCableKits, FloorHeatingMatArea, FloorHeatingFilmArea, FloorHeatingWaterLength, FloorHeatingArea,
         .. Enum.GetValues<WallMaterial>().SelectMany(material =>
             new[] { ForMaterial(DemolishedWallVolume, material), ForMaterial(NewWallArea, material) })]);

    /// <summary>Имя величины для одного конкретного типа конструкции: <c>Fixtures.desk</c>.</summary>
    public static string ForFixture(string type) => "Fixtures." + type.Replace('-', '_');

    /// <summary>Имя величины по материалу: <c>DemolishedWallVolume.brick</c>, <c>NewWallArea.cellularConcrete</c>.</summary>
    public static string ForMaterial(string measure, WallMaterial material) => $"{measure}.{material}";

    /// <summary>Обход помещения: площади, контур, число проёмов и неровность стен.</summary>
    public static ImmutableDictionary<string, decimal> OfRoom(
        PlanVariant plan, DetectedRoom outline, Room? room, Length floorCeiling,
        IReadOnlyList<DetectedRoom> rooms, FixtureCatalog? fixtureCatalog = null)
    {
        // Wall geometry is built with this room's height, so the gross and net face areas below
        // follow the same height as Height and Volume.
        var height = HeightOf(plan, outline, room, floorCeiling);
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, height);
        var faces = RoomFaces.Of(plan.Walls, geometry, outline);
        // This holds every through opening visible in the to-be view, windows included. Blind
        // openings and those not shown in the to-be plan add to neither doors, windows nor
        // reveals.
        var openings = faces.SelectMany(entry => plan.Walls.OpeningsIn(entry.Wall.Id)
            .Where(opening => opening.Status.IsVisibleIn(PlanView.ToBe) && opening.GoesThrough)).ToArray();
        // A doorway is counted as a door here. It breaks the skirting and counts in Doors just
        // like a door leaf does.
        var through = openings.Where(opening => opening.Kind is OpeningKind.Door or OpeningKind.Doorway).ToArray();
        var windows = openings.Where(opening => opening.Kind == OpeningKind.Window).ToArray();

        // A door reveal counts in full only when the opening leads nowhere else. When a
        // neighbouring room is found on either side, each room takes half, so the shared reveal is
        // not priced twice. Window reveals always count in full. For example, a 0.6 m² door reveal
        // adds 0.3 m² to each of the two rooms.
        var reveals = windows.Sum(opening => geometry.Openings[opening.Id].Reveals.SquareMetres)
            + through.Sum(opening => geometry.Openings[opening.Id].Reveals.SquareMetres / (LeadsToAnotherRoom(geometry.Openings[opening.Id], outline, rooms) ? 2 : 1));

        // Island rings add to the outer contour, because skirting-like work also runs around
        // columns inside the room. The outline gives millimetres, so dividing by 1000 gives
        // metres. For example, a 4000 by 3000 room gives 14 m, and a 400 by 400 column adds 1.6 m,
        // for 15.6 m.
        var perimeter = (decimal)(outline.PerimeterMillimetres + outline.Islands.Sum(RingLength)) / 1000;
        // Необмеренные стороны не участвуют в среднем.
        var spreads = faces.Select(entry => entry.Face.Side == WallSide.Left ? entry.Wall.LeftSurvey : entry.Wall.RightSurvey)
            .OfType<FaceSurvey>().Select(survey => (decimal)survey.Spread.Millimetres).ToArray();
        // Only marks inside this outline that carry a floor level are used. The values stay in
        // millimetres, so FloorSpread is in millimetres too.
        var marks = plan.HeightMarks.Values.Where(mark => mark.FloorLevel is not null && outline.Contains(mark.Position.ToVec2()))
            .Select(mark => mark.FloorLevel!.Value.Millimetres).ToArray();

        var area = outline.Area.SquareMetres;
        var skirting = SkirtingOf(outline, geometry, through);
        // The runs are cut into bars of SkirtingBar millimetres. Pieces and joints both come from
        // this one cut.
        var bars = skirting.Cut(SkirtingBar);
        var fixtures = plan.Fixtures.Values.Where(fixture => outline.Contains(fixture.Position.ToVec2()))
            .GroupBy(fixture => ForFixture(fixtureCatalog?.Type(fixture.Type)?.EstimateAs ?? fixture.Type))
            .ToDictionary(group => group.Key, group => (decimal)group.Sum(fixture => fixture.Places));

        // Без условия: каждая величина оборудования есть у каждого помещения, у пустого — нулём.
        var values = new List<KeyValuePair<string, decimal>>();
        // Every name in FixtureNames is written, so a room with no fixtures still carries each
        // fixture measure as zero. Fixtures are grouped under the catalogue's EstimateAs code when
        // it is given, otherwise under their own type. A group whose name is not in FixtureNames
        // is never written.
        values.AddRange(FixtureNames.Select(name => KeyValuePair.Create(name, fixtures.GetValueOrDefault(name))));
        values.Add(KeyValuePair.Create(FloorArea, area));
        values.Add(KeyValuePair.Create(LayerArea, 0.0m));
        values.Add(KeyValuePair.Create(LayerVolume, 0.0m));
        values.Add(KeyValuePair.Create(FloorCoveringPurchase, area));
        values.Add(KeyValuePair.Create(FloorJointLength, 0.0m));
        values.Add(KeyValuePair.Create(WallTilePurchase, faces.Sum(entry => entry.Face.Net.SquareMetres)));
        values.Add(KeyValuePair.Create(CeilingArea, area));
        values.Add(KeyValuePair.Create(Perimeter, perimeter));
        values.Add(KeyValuePair.Create(Height, height.In(LengthUnit.Metre)));
        // The ceiling-zone layout sets the volume only when the room has a finish with zones.
        // Otherwise the room is taken as a prism: for example, 12 m² at 2.7 m gives 32.4 m³.
        values.Add(KeyValuePair.Create(Volume, room is { Finish.CeilingZones.IsEmpty: false }
            ? CeilingFinishLayout.OfRoom(plan, room, outline, floorCeiling).VolumeCubicMetres
            : area * height.In(LengthUnit.Metre)));
        values.Add(KeyValuePair.Create(WallAreaGross, faces.Sum(entry => entry.Face.Gross.SquareMetres)));
        values.Add(KeyValuePair.Create(WallArea, faces.Sum(entry => entry.Face.Net.SquareMetres)));
        values.Add(KeyValuePair.Create(RevealArea, reveals));
        // Rounding to three places keeps whole millimetres in the metre value.
        values.Add(KeyValuePair.Create(SkirtingLength, Math.Round((decimal)skirting.LengthMillimetres / 1000, 3)));
        values.Add(KeyValuePair.Create(SkirtingPieces, (decimal)bars.Bars));
        values.Add(KeyValuePair.Create(SkirtingInnerCorners, (decimal)skirting.InnerCorners));
        values.Add(KeyValuePair.Create(SkirtingOuterCorners, (decimal)skirting.OuterCorners));
        values.Add(KeyValuePair.Create(SkirtingEnds, (decimal)skirting.Ends));
        values.Add(KeyValuePair.Create(SkirtingJoints, (decimal)bars.Joints));
        // The cornice uses the whole inner run with no door breaks, unlike the skirting.
        values.Add(KeyValuePair.Create(CorniceLength, Math.Round((decimal)Cornice(outline).LengthMillimetres / 1000, 3)));
        values.Add(KeyValuePair.Create(Doors, (decimal)through.Length));
        values.Add(KeyValuePair.Create(Windows, (decimal)windows.Length));
        // Only windows marked with a sill board add their width.
        values.Add(KeyValuePair.Create(WindowSillLength, windows.Where(opening => opening.Window.SillBoard).Sum(opening => opening.Width.In(LengthUnit.Metre))));
        // Only surveyed faces are averaged. With none surveyed, the assumed 5 mm is used, so the
        // result is never empty.
        values.Add(KeyValuePair.Create(WallSpread, spreads.Length == 0 ? AssumedSpread : spreads.Average()));
        // With fewer than two marks there is nothing to compare, so the result is zero. For
        // example, marks of 12, 3 and 7 mm give 9.
        values.Add(KeyValuePair.Create(FloorSpread, marks.Length > 1 ? marks.Max() - marks.Min() : 0.0m));
        return ImmutableDictionary.CreateRange(values);
    }

    /// <summary>Раскладка плинтуса помещения с разрывами на дверных проёмах.</summary>
    public static SkirtingLayout Skirting(PlanVariant plan, DetectedRoom outline, Room? room, Length floorCeiling)
    {
        // This repeats the door filter used in OfRoom. If the two drift apart, the layout shown
        // for a room will not match the skirting length and pieces in its estimate.
        var height = HeightOf(plan, outline, room, floorCeiling);
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, height);
        var doors = RoomFaces.Of(plan.Walls, geometry, outline)
            .SelectMany(entry => plan.Walls.OpeningsIn(entry.Wall.Id)
                .Where(opening => opening.Status.IsVisibleIn(PlanView.ToBe) && opening.GoesThrough))
            .Where(opening => opening.Kind is OpeningKind.Door or OpeningKind.Doorway);
        return SkirtingOf(outline, geometry, doors);
    }

    /// <summary>Карниз по всему внутреннему обходу, без проёмов.</summary>
    public static SkirtingLayout Cornice(DetectedRoom outline)
        => SkirtingLayout.Of(outline, System.Array.Empty<(Vec2 Start, Vec2 End)>());

    /// <summary>Первая линейная величина обхода, на которую ссылается формула, или <c>null</c>.</summary>
    public static string? RunsOf(Formula quantity)
        => new[] { SkirtingLength, CorniceLength, DoorTrimLength, DoorExtensionLength }.FirstOrDefault(quantity.Measures.Contains);

    /// <summary>Сети здания, демонтаж и материалы, которым обход внутреннего контура не нужен.</summary>
    public static ImmutableDictionary<string, decimal> OfPlan(PlanVariant plan, Length floorCeiling, Catalog catalog)
    {
        var fittings = DoorFittings.Of(plan, floorCeiling);
        // A threshold is counted only for fittings that the catalogue says need one. The count and
        // the length below both come from this same set.
        var thresholded = fittings.Where(door => DoorFittings.NeedsThreshold(door, catalog)).ToArray();
        var demolished = WallQuantities.Of(plan.Walls, ElementStatus.Demolished, floorCeiling);
        var built = WallQuantities.Of(plan.Walls, ElementStatus.New, floorCeiling);

        var builder = ImmutableDictionary.CreateBuilder<string, decimal>();
        builder[DemolishedWallArea] = demolished.Sum(quantity => quantity.Area.SquareMetres);
        builder[DemolishedWallVolume] = demolished.Sum(quantity => quantity.CubicMetres);
        // The masses are in kilograms, so dividing by 1000 gives tonnes.
        builder[DebrisMass] = demolished.Sum(quantity => quantity.Kilograms) / 1000;
        builder[NewWallArea] = built.Sum(quantity => quantity.Area.SquareMetres);
        builder[Thresholds] = thresholded.Length;
        builder[ThresholdLength] = thresholded.Sum(door => door.Opening.Width.In(LengthUnit.Metre));
        // The pieces are in millimetres, so dividing by 1000 gives metres. Extensions below are
        // converted the same way.
        builder[DoorTrimLength] = DoorFittings.TrimPieces(fittings).Sum(piece => piece.Millimetres) / 1000;
        builder[DoorExtensionLength] = DoorFittings.ExtensionPieces(fittings).Sum(piece => piece.Millimetres) / 1000;

        builder[CableLength] = plan.Electrical.Routes.Values.Sum(route => route.LengthMetres(plan));
        // The route length is what is laid. The purchase figures below come from PurchaseMetres on
        // the same routes, so the two can differ.
        builder[WaterPipeLength] = plan.Services.Routes.Where(route => route.System is ServiceSystem.ColdWater or ServiceSystem.HotWater)
            .Sum(route => route.LengthMetres(plan));
        builder[SewerPipeLength] = plan.Services.Routes.Where(route => route.System == ServiceSystem.Sewer)
            .Sum(route => route.LengthMetres(plan));
        builder[WaterPipePurchase] = plan.Services.Routes.Where(route => route.System is ServiceSystem.ColdWater or ServiceSystem.HotWater)
            .Sum(route => route.PurchaseMetres(plan));
        builder[SewerPipePurchase] = plan.Services.Routes.Where(route => route.System == ServiceSystem.Sewer)
            .Sum(route => route.PurchaseMetres(plan));
        builder[ServiceParts] = plan.Services.Components
            .Where(component => component.System is ServiceSystem.ColdWater or ServiceSystem.HotWater or ServiceSystem.Sewer)
            .Sum(component => component.Count);
        // A part counts as unpriced only when its price is exactly zero. It still counts in
        // ServiceParts above as well.
        builder[ServicePartsUnpriced] = plan.Services.Components
            .Where(component => component.Price == 0 && component.System is
                ServiceSystem.ColdWater or ServiceSystem.HotWater or ServiceSystem.Sewer)
            .Sum(component => component.Count);
        builder[ServiceChaseLength] = ServiceQuantities.ChaseMetres(plan);
        // Heating, refrigerant, condensate and ventilation take their purchase length, not their
        // laid length.
        builder[HeatingPipeLength] = plan.Services.Routes
            .Where(route => route.System is ServiceSystem.HeatingSupply or ServiceSystem.HeatingReturn)
            .Sum(route => route.PurchaseMetres(plan));
        builder[RefrigerantLength] = plan.Services.Routes.Where(route => route.System == ServiceSystem.Refrigerant)
            .Sum(route => route.PurchaseMetres(plan));
        builder[CondensateLength] = plan.Services.Routes.Where(route => route.System == ServiceSystem.Condensate)
            .Sum(route => route.PurchaseMetres(plan));
        builder[VentilationLength] = plan.Services.Routes.Where(route => route.System == ServiceSystem.Ventilation)
            .Sum(route => route.PurchaseMetres(plan));
        // Тёплый пол — по зонам всех помещений плана, каждый вид отдельно.
        var zones = plan.Rooms.Values.SelectMany(room => ClimateCalculation.OfRoom(plan, room, floorCeiling,
            FixtureCatalog.BuiltIn(), 0d)?.FloorHeating ?? System.Array.Empty<FloorHeatingResult>()).ToArray();
        // One kit is counted per cable zone with positive area. Zones of zero area get no kit.
        builder[FloorHeatingCableKits] = zones.Count(zone => zone.Zone.Kind == FloorHeatingKind.Cable && zone.SquareMetres > 0);
        // The reserve is a percentage added on top of the area. For example, 10 m² with a 15
        // percent reserve gives 11.5 m².
        builder[FloorHeatingMatArea] = zones.Where(zone => zone.Zone.Kind == FloorHeatingKind.Mat)
            .Sum(zone => zone.SquareMetres * (1 + zone.Zone.ReservePercent / 100));
        builder[FloorHeatingFilmArea] = zones.Where(zone => zone.Zone.Kind == FloorHeatingKind.Film)
            .Sum(zone => zone.SquareMetres * (1 + zone.Zone.ReservePercent / 100));
        // A water zone with no computed length adds zero.
        builder[FloorHeatingWaterLength] = zones.Where(zone => zone.Zone.Kind == FloorHeatingKind.Water)
            .Sum(zone => zone.Metres ?? 0);
        // The total area takes every kind of zone and adds no reserve.
        builder[FloorHeatingArea] = zones.Sum(zone => zone.SquareMetres);
        builder[CablePurchase] = plan.Electrical.Routes.Values.Sum(route => route.PurchaseMetres(plan));
        // Conduit follows the laid length of only those routes flagged InConduit.
        builder[ConduitLength] = plan.Electrical.Routes.Values.Where(route => route.InConduit).Sum(route => route.LengthMetres(plan));
        builder[ChaseLength] = CableQuantities.ChaseMetres(plan);
        // Every material gets both keys, even when the value is zero, so the keys always match
        // PlanNames.
        foreach (var material in Enum.GetValues<WallMaterial>())
        {
            builder[ForMaterial(DemolishedWallVolume, material)] = demolished.Where(quantity => quantity.Material == material)
                .Sum(quantity => quantity.CubicMetres);
            builder[ForMaterial(NewWallArea, material)] = built.Where(quantity => quantity.Material == material)
                .Sum(quantity => quantity.Area.SquareMetres);
        }

        return builder.ToImmutable();
    }

    /// <summary>Высота помещения: собственная, иначе среднее по отметкам потолка внутри контура, иначе высота этажа.</summary>
    public static Length HeightOf(PlanVariant plan, DetectedRoom outline, Room? room, Length floorCeiling)
    {
        // A height set on the room wins, even when there are ceiling marks inside its contour.
        if (room?.CeilingHeight is { } own)
        {
            return own;
        }

        var marked = plan.HeightMarks.Values.Where(mark => mark.CeilingHeight is not null && outline.Contains(mark.Position.ToVec2()))
            .Select(mark => mark.CeilingHeight!.Value.Millimetres).ToArray();
        // The ceiling marks inside the contour are averaged and rounded to 0.1 mm. For example,
        // marks of 2700, 2705 and 2712 give 2705.7 mm. With no marks inside, the floor-to-ceiling
        // height is used.
        return marked.Length == 0 ? floorCeiling : Length.Mm(Math.Round(marked.Average(), 1));
    }

    // Проём ведёт в соседнее помещение, если точка по одну из его сторон лежит в другом контуре.
    private static bool LeadsToAnotherRoom(OpeningGeometry door, DetectedRoom outline, IReadOnlyList<DetectedRoom> rooms)
    {
        // The probe points sit off the midpoints of the opening's left and right edges, 50 plan
        // units out along the normal, one on each side. Either point landing in another contour
        // counts, so the answer does not depend on which side of the wall this room lies.
        var normal = door.Direction.LeftNormal() * 50;
        var left = (door.LeftStart + door.LeftEnd) / 2 + normal;
        var right = (door.RightStart + door.RightEnd) / 2 - normal;
        // The room itself is left out of the search. Without that, the probe point on its own side
        // would always match and every door would be halved.
        return rooms.Any(other => other != outline && (other.Contains(left) || other.Contains(right)));
    }

    private static SkirtingLayout SkirtingOf(DetectedRoom outline, PlanGeometry geometry, IEnumerable<Opening> doors)
        => SkirtingLayout.Of(outline, doors.SelectMany(door => DoorEdges(geometry.Openings[door.Id])));

    /// <summary>
    /// Both jambs of a door break the skirting. The layout gets two edges per door.
    /// </summary>
    private static IEnumerable<(Vec2 Start, Vec2 End)> DoorEdges(OpeningGeometry door)
        => [(door.LeftStart, door.LeftEnd), (door.RightStart, door.RightEnd)];

    /// <summary>
    /// The modulo closes the ring from the last point back to the first. A ring of one point gives
    /// zero.
    /// </summary>
    private static double RingLength(ImmutableArray<Vec2> ring)
        => ring.Select((point, i) => Vec2.Distance(point, ring[(i + 1) % ring.Length])).Sum();
}
