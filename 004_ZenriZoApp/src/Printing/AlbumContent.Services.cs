/*
 * Builds the album's engineering sections as reports: furniture access, service routes, climate,
 * underfloor heating and service components. Each builder walks the project's floors in order and
 * reads only each floor's active variant. It puts a heading row with the floor name before that
 * floor's rows. Checks and calculations are run here at print time. Their results are turned into
 * text cells with the same describe helpers the view models use. Each builder returns a Report
 * whose column list matches the cells it puts in its rows.
 */
using System.Globalization;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;
using static ZenriZo.App.Resources.Strings;

namespace ZenriZo.App.Printing;

/// <summary>
/// Содержимое разделов альбома.
///
/// Раздел — это просто отчёт: так у альбома нет собственной отрисовки таблиц, и любая
/// задача, воспользовавшаяся <see cref="ReportView"/>, уже умеет размещаться в нём.
/// Здесь только сами разделы; сборка и печать собраны в <see cref="AlbumPrinter"/>.
/// </summary>
/// <remarks>
/// Содержимое строится в том же порядке, что и в самих задачах, но отсюда берётся
/// состояние на момент печати: альбом — документ, который уходит в работу, и в нём не
/// должно остаться того, что не соответствует модели.
/// </remarks>
public static partial class AlbumContent
{
    /// <summary>
    /// Builds one access section covering every floor. For each floor it lists each fixture opening
    /// with its check result, then each passage clearance, then any door-blocked problems.
    /// </summary>
    static Report FurnitureAccessTable(Project project)
    {
        // Two heading rows state the scope and the passage rules before any floor data.
        var rows = new List<ReportRow> { ReportRow.Heading(AccessScope), ReportRow.Heading(AccessPassageScope) };
        // The catalog is built once here and shared by the checks and by the fixture name fallback
        // below.
        var catalog = FixtureCatalog.Of(project);

        foreach (var floor in project.Floors)
        {
            var variant = floor.Active;
            // Materialised so that the problem list can be filtered again for every opening and
            // once more for the door rows.
            var problems = FurnitureAccessChecks.Run(variant, catalog, floor.CeilingHeight).ToArray();
            rows.Add(ReportRow.Heading(floor.Name));

            foreach (var fixture in variant.Fixtures.Values)
                foreach (var opening in fixture.Openings)
                {
                    // An opening's result cell joins, with single spaces, the descriptions of all
                    // problems that name both this fixture and this opening. If none match, it
                    // shows AccessEnough.
                    string result = problems.Where(problem =>
                        Equals(problem.Element, fixture.Id) && problem.AccessId == opening.Id).ToArray() is
                        { Length: > 0 } found ? string.Join(" ", found.Select(ProblemsViewModel.Describe))
                                              : AccessEnough;
                    // The label falls back from the fixture's own label to the catalog type name,
                    // and then to the raw type key.
                    rows.Add(new ReportRow(
                        [$"{fixture.Label ?? catalog.Type(fixture.Type)?.Name ?? fixture.Type} · {opening.Name}",
                         OpeningParameters(fixture, opening), result]));
                }

            // One row per measured passage. It holds start and end coordinates, width, height and
            // whether openings are counted, then the clearance description with the passage source
            // on a new line.
            foreach (var clearance in FurnitureAccessChecks.Measure(variant, catalog, floor.CeilingHeight))
            {
                var passage = clearance.Passage;
                rows.Add(new ReportRow([passage.Name,
                    string.Format(CultureInfo.CurrentCulture, AccessPassageData,
                        passage.Start.X, passage.Start.Y, passage.End.X, passage.End.Y,
                        passage.Width, passage.Height,
                        passage.IncludeOpenings ? AccessIncludeOpenings : LightExcludedShort),
                    PassagesViewModel.Describe(clearance) + Environment.NewLine + passage.Source]));
            }

            // Blocked-door problems are not tied to a fixture opening, so they get their own rows
            // with an empty parameters cell.
            rows.AddRange(problems.Where(problem => problem.Kind == ProblemKind.DoorFurnitureBlocked).Select(problem =>
                new ReportRow([AlbumDoors, null, ProblemsViewModel.Describe(problem)])));
        }

        // Three columns, matching the three cells of every non-heading row above.
        return new Report(AccessAlbum, [
            new ReportColumn(AlbumFixture, 1.2f),
            new ReportColumn(AccessParameters, 2f),
            new ReportColumn(AccessResult, 1.6f),
        ], rows);
    }

    /// <summary>
    /// Formats one opening's parameters and picks the hinged or the extended template by kind.
    /// </summary>
    static string OpeningParameters(Fixture fixture, FixtureOpening opening)
    {
        bool hinged = opening.Kind is FixtureOpeningKind.LeftHinge or FixtureOpeningKind.RightHinge;
        // An opening height of zero or less means "use the fixture's height". For example, an
        // opening with height 0 on a fixture 2100 mm tall gives 2100.
        decimal height = opening.Height > 0m ? opening.Height : fixture.Height.Millimetres;
        // Hinged openings report their angle and other kinds their travel. The bottom is shifted
        // by the fixture elevation, so elevation 100 and bottom 50 print as 150. If the height is
        // still not positive, the AccessHeightAuto text is shown instead of a number.
        return string.Format(CultureInfo.CurrentCulture,
            hinged ? AccessHingedData : AccessExtendedData,
            FixtureOpeningsViewModel.KindName(opening.Kind), opening.Offset, opening.Width,
            hinged ? opening.Angle : opening.Travel, fixture.Elevation.Millimetres + opening.Bottom,
            height > 0m ? height.ToString(CultureInfo.CurrentCulture) : AccessHeightAuto);
    }
    /// <summary>Проверка сервисного маршрута тем же методом, что в окне задачи.</summary>
    static Report ServicesTable(Project project)
    {
        // Two heading rows, the scope and the legend for the plan, start the section.
        var rows = new List<ReportRow> { ReportRow.Heading(ServiceScope), ReportRow.Heading(ServicePlanLegend) };
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            foreach (var route in floor.Active.Services.Routes)
            {
                // Resolved points are computed once per route and used for the endpoint heights
                // and for the per-point rows.
                var points = route.ResolvedPoints(floor.Active);
                var issues = ServiceChecks.OfRoute(floor.Active, route);
                // Uses the Z values of the first and last resolved points. A route that resolves
                // to a single point shows the same height twice.
                string geometry = string.Format(CultureInfo.CurrentCulture,
                    ServiceEndpointPair, points[0].Z, points[^1].Z);
                // Slope is multiplied by 1000 for mm per metre, so 0.02 prints as 20. Blank source
                // notes are dropped before joining.
                rows.Add(new ReportRow([
                    $"{route.Name} · {ServiceToolsViewModel.SystemName(route.System)} · DN{route.Diameter:0.##} · {route.Material}",
                    $"{route.LengthMetres(floor.Active):0.##} / {route.PurchaseMetres(floor.Active):0.##}",
                    $"{geometry}; {route.MinimumSlope * 1000m:0.##} мм/м; {string.Join("; ",
                        new[] { route.CriterionSource, route.StartHeightSource, route.EndHeightSource }.Where(value => !string.IsNullOrWhiteSpace(value)))}",
                    issues.Count == 0 ? ServiceGeometryEnough : string.Join(" ", issues.Select(ServiceToolsViewModel.ServiceIssueText))]));
                // One row per resolved point, numbered from 1, with only the name and coordinate
                // cells filled.
                rows.AddRange(points.Select((point, index) =>
                    new ReportRow([$"{route.Name} · {index + 1}", null,
                        $"X={point.X:0.##}; Y={point.Y:0.##}; Z={point.Z:0.##}", null])));
            }
            // After the routes, one total row per distinct system, diameter and material
            // combination sums the length and purchase metres of that group.
            rows.AddRange(floor.Active.Services.Routes.GroupBy(route => (route.System, route.Diameter, route.Material))
                .Select(group => new ReportRow([
                    $"{ServiceToolsViewModel.SystemName(group.Key.System)} · DN{group.Key.Diameter} · {group.Key.Material}",
                    $"{group.Sum(route => route.LengthMetres(floor.Active)):0.##} / {group.Sum(route => route.PurchaseMetres(floor.Active)):0.##}",
                    null, null], Kind: ZenriZo.Export.ReportRowKind.Total)));
        }

        // Four columns: name, lengths, endpoints and slope, and check result.
        return new Report(ServiceAlbum, [
            new ReportColumn(AlbumFixture, 1.5f),
            new ReportColumn(ServiceLength, 0.8f),
            new ReportColumn(ServiceEndpoints, 1.6f),
            new ReportColumn(AccessResult, 2f),
        ], rows);
    }


    /// <summary>Климатическая проверка тем же методом, что в окне задачи.</summary>
    static Report ClimateTable(Project project)
    {
        var rows = new List<ReportRow> { ReportRow.Heading(ClimateScope) };
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            // Only rooms with climate data are reported, which is what makes the null-forgiving
            // access below hold.
            foreach (var room in floor.Active.Rooms.Values.Where(room => room.Climate is not null))
            {
                // The result may be null. The envelope loop below treats that as having no losses.
                var result = ClimateCalculation.OfRoom(
                    floor.Active, room, floor.CeilingHeight, FixtureCatalog.Of(project), floor.NorthAngle);
                var climate = room.Climate!;
                rows.Add(new ReportRow([
                    RoomPropertiesViewModel.DisplayName(room),
                    RoomClimateViewModel.Describe(result) + Environment.NewLine +
                    string.Format(CultureInfo.CurrentCulture, ClimateSelectedSummary,
                        climate.SelectedCoolingWatts, climate.SelectedAirflow),
                    string.Join(Environment.NewLine, new[] {
                        climate.HeatingSource, climate.RadiatorSource, climate.CoolingSource,
                        climate.VentilationEnabled ? "" : climate.VentilationSource,
                    }.Where(source => !string.IsNullOrWhiteSpace(source)))]));
                // An extra row with the ventilation inputs is added only when ventilation is
                // enabled.
                if (climate.VentilationEnabled)
                    rows.Add(new ReportRow([ClimateVentilationSection,
                        string.Format(CultureInfo.CurrentCulture, VentilationInputsReport,
                            climate.RequiredAirChanges, climate.AirflowPerPerson,
                            climate.AirflowPerSquareMetre, climate.MinimumAirflow, climate.People),
                        climate.VentilationSource]));
                // One row per envelope element: area, U value, heat loss, compass facing ("—" when
                // there is no facing) and direction factor.
                foreach (var loss in result?.Envelope ?? [])
                    rows.Add(new ReportRow([loss.Element.Name,
                        $"{loss.Area:0.##} м²; U={loss.Element.Transmittance:0.###}; {loss.Watts:0.##} Вт; " +
                        $"{(loss.Facing is { } facing ? OpeningPropertiesViewModel.CompassName(facing) : "—")}; ×{loss.Element.DirectionFactor:0.###}",
                        loss.Element.Source]));
            }
        }

        return new Report(ClimateAlbum, [
            new ReportColumn(AlbumRoom, 1.1f), new ReportColumn(ClimatePowerColumn, 2.5f),
            new ReportColumn(ClimateSourcesColumn, 1.5f)], rows);
    }

    /// <summary>
    /// Расчёт зон тёплого пола по каждому помещению с климатическими данными.
    /// </summary>
    static Report FloorHeatingTable(Project project)
    {
        var rows = new List<ReportRow> { ReportRow.Heading(HeatFloorScope) };
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            foreach (var room in floor.Active.Rooms.Values.Where(room => room.Climate is not null))
            {
                // A null calculation result or a missing heating list yields no rows for the room.
                var results = ClimateCalculation.OfRoom(
                    floor.Active, room, floor.CeilingHeight, FixtureCatalog.Of(project))?.FloorHeating
                    ?? [];
                foreach (var result in results)
                    rows.Add(new ReportRow(
                        [$"{RoomPropertiesViewModel.DisplayName(room)} · {result.Zone.Name} · {FloorHeatingViewModel.KindName(result.Zone.Kind)}",
                         FloorHeatingViewModel.Describe(result) + Environment.NewLine +
                         string.Format(CultureInfo.CurrentCulture, HeatFloorDevicesSummary,
                             result.Zone.RatedElectricalWatts, Device(result.Zone.Thermostat),
                             Device(result.Zone.Sensor)),
                         result.Zone.Source]));
            }

            // A local function resolves a thermostat or sensor id to a fixture on the active
            // variant. It uses the same label fallback as the access table, and shows
            // HeatFloorDeviceMissing when the id is null or not found.
            string Device(Guid? id) =>
                id is { } identifier && floor.Active.Fixtures.TryGetValue(new FixtureId(identifier), out var fixture)
                    ? fixture.Label ?? FixtureCatalog.Of(project).Type(fixture.Type)?.Name ?? fixture.Type
                    : HeatFloorDeviceMissing;
        }

        return new Report(HeatFloorAlbum, [
            new ReportColumn(AlbumRoom, 1.4f), new ReportColumn(ClimatePowerColumn, 2.3f),
            new ReportColumn(ClimateSourcesColumn, 1.5f)], rows);
    }

    /// <summary>
    /// Комплект проекта. Для подрядной печати цены не добавляются: они записаны в проект
    /// и включаются только явным решением пользователя.
    /// </summary>
    static Report ServiceComponentsTable(Project project, bool withPrices)
    {
        // Unlike the other sections, this one has no scope heading. Each floor starts straight
        // with its name.
        var rows = new List<ReportRow>();
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            // The count is cast to decimal for the numeric column. Accessible components leave the
            // result cell empty. Without prices, the price and line-total cells are null, and with
            // them the total is price times count.
            rows.AddRange(floor.Active.Services.Components.Select(component => new ReportRow(
                [$"{component.Name} · {ServiceToolsViewModel.SystemName(component.System)} · {ServiceToolsViewModel.KindName(component.Kind)} · DN{component.Diameter}",
                 component.Product, (decimal)component.Count,
                 $"{component.Position.X:0.##}; {component.Position.Y:0.##}; {component.Position.Z:0.##}",
                 component.Accessible ? null : ServiceInaccessible,
                 withPrices ? component.Price : null,
                 withPrices ? component.Price * component.Count : null])));
        }

        var columns = new List<ReportColumn>
        {
            new(AlbumFixture, 2f),
            new(ServiceProduct, 1.2f),
            new(ServiceCount, 0.7f, ZenriZo.Export.CellKind.Number),
            new(ServicePosition, 1.2f),
            new(AccessResult, 1.1f),
        };
        // The price and total columns are appended only when prices are requested, and both are
        // formatted as money.
        if (withPrices)
        {
            columns.Add(new(ServicePrice, 1f, ZenriZo.Export.CellKind.Money));
            columns.Add(new(AlbumTotal, 1f, ZenriZo.Export.CellKind.Money));
        }
        return new Report(ServicePartsAlbum, columns, rows);
    }
}
