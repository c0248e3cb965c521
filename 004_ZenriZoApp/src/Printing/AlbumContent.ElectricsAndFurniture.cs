/*
 * Builds the album's electrical, equipment and furniture schedules, each as a Report of columns
 * and rows. The fixture tables ask FixtureSchedule for one set of disciplines and pass the lines
 * through FixturesByFloor, which orders them by the project's floors, and then add one total row
 * per type name. The circuit and cable tables walk each floor's active plan variant through
 * ElectricalSchedule. Every row gives its cells in the same order as the table's columns.
 */
using System.Globalization;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>
/// The album's schedule tables. Each one is just a <see cref="Report"/>,
/// so the album adds no second way of drawing a table.
/// </summary>
public static partial class AlbumContent
{
    /// <summary>
    /// Lists electrics and lighting fixtures with their mark, type, places, mounting height and
    /// luminous flux. When a fixture has no catalog type, its name falls back to the fixture's own
    /// Type text, and the height and flux show 0.
    /// </summary>
    private static Report ElectricalPointsTable(Project project)
    {
        FixtureCatalog catalog = FixtureCatalog.Of(project);
        var disciplines = new HashSet<FixtureDiscipline>(
        [
            FixtureDiscipline.Electrics,
            FixtureDiscipline.Lighting,
        ]);
        // The same lines feed the per-floor rows and the type totals, so each total counts places
        // across all floors. For example, type A fixtures with 2 places on one floor and 3 on
        // another give one total row of 5.
        var lines = FixtureSchedule.Of(project, catalog, disciplines);
        // Lighting accounting is printed as true unless the type is an accent light, which the
        // lighting summary leaves out. A fixture with no catalog type also gets true.
        var rows = FixturesByFloor(project, lines, line => new ReportRow(
        [
            RoomOf(line),
            line.Fixture.Label,
            line.Type?.Name ?? line.Fixture.Type,
            (decimal)line.Fixture.Places,
            line.Type?.Elevation.Millimetres ?? 0,
            line.Type?.LuminousFluxLumens ?? 0,
            line.Type?.AccentLight != true,
        ]));
        // A total of places per fixture type, after the per-floor groups.
        rows.AddRange(from line in lines
                      group line by line.Type?.Name ?? line.Fixture.Type into @group
                      select new ReportRow(
                      [
                          string.Format(CultureInfo.CurrentCulture, Strings.AlbumTotalOf, @group.Key),
                          null,
                          null,
                          (decimal)@group.Sum(line => line.Fixture.Places),
                          null,
                      ],
                      ReportRowKind.Total));
        return new Report(
            Strings.AlbumElectricalPoints,
            [
                new ReportColumn(Strings.AlbumRoom, 2.4f, CellKind.Text),
                new ReportColumn(Strings.AlbumMark, 1.2f, CellKind.Centred),
                new ReportColumn(Strings.AlbumFixture, 2.4f, CellKind.Text),
                new ReportColumn(Strings.AlbumPlaces, 0.9f, CellKind.Number),
                new ReportColumn(Strings.AlbumMountingHeight, 1.3f, CellKind.Number),
                new ReportColumn(Strings.LightFlux, 1f, CellKind.Number),
                new ReportColumn(Strings.LightAccounting, 1f, CellKind.Text),
            ],
            rows);
    }

    /// <summary>
    /// Lists each floor's circuits with their panel, points, power, current, breaker, RCD and
    /// module count. Unlike FixturesByFloor, this adds a floor heading even when there is one floor
    /// or the floor has no circuits.
    /// </summary>
    private static Report ElectricalGroupsTable(Project project)
    {
        var rows = new List<ReportRow>();
        foreach (Floor floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            // Only the floor's active variant is scheduled, and panel ids are looked up in that
            // same variant's objects.
            PlanVariant variant = floor.Active;
            IEnumerable<CircuitLine> lines = ElectricalSchedule.Of(variant);
            foreach (CircuitLine line in lines)
            {
                ElectricalCircuit circuit = line.Circuit;
                // A circuit whose panel id is found shows the panel's label, or the generic panel
                // text when the label is null. A circuit with no panel id, or an id that is
                // missing from the variant, shows the no-panel text.
                string panel = circuit.Panel is { } panelId && variant.Objects.TryGetValue(panelId, out PlanObject? found)
                    ? found.Label ?? Strings.ElectricalPanel
                    : Strings.ElectricalNoPanel;
                rows.Add(new ReportRow(
                [
                    circuit.Name, panel, (decimal)line.Points, line.PowerWatts, line.CurrentAmps,
                    circuit.BreakerAmps, circuit.RcdMilliamps, (decimal)line.Modules,
                ]));
            }
        }
        return new Report(
            Strings.AlbumElectricalGroups,
            [
                new ReportColumn(Strings.ElectricalGroup, 1.5f, CellKind.Text),
                new ReportColumn(Strings.ElectricalPanel, 1.2f, CellKind.Text),
                new ReportColumn(Strings.AlbumPlaces, 0.7f, CellKind.Number),
                new ReportColumn(Strings.AlbumPowerWatts, 1f, CellKind.Number),
                new ReportColumn(Strings.AlbumCurrentAmps, 0.8f, CellKind.Number),
                new ReportColumn(Strings.AlbumBreakerAmps, 0.8f, CellKind.Number),
                new ReportColumn(Strings.AlbumRcdMilliamps, 0.8f, CellKind.Number),
                new ReportColumn(Strings.AlbumModules, 0.8f, CellKind.Number),
            ],
            rows);
    }

    /// <summary>
    /// Three states, so a check that was never recorded ("?") reads differently from one recorded
    /// as false ("−").
    /// </summary>
    private static string InstallationFlag(bool? value) =>
        value is true ? "+" : value is false ? "−" : "?";

    /// <summary>
    /// Turns a route's installation record into one line of text. A route with no record gets the
    /// missing-installation text instead.
    /// </summary>
    private static string InstallationDescription(CableRouteInstallation? data)
    {
        if (data is not { } installation)
        {
            return Strings.CableInstallationMissing;
        }
        // The cover format drops trailing zeros, so 20.50 prints as "20.5". A cover that is not
        // set prints as an em dash.
        return string.Format(
            CultureInfo.CurrentCulture,
            Strings.CableInstallationDescription,
            installation.Kind == CableInstallationKind.Concealed
                ? Strings.CableConcealed
                : Strings.CableSurface,
            InstallationFlag(installation.InZoneBoundaryWall),
            installation.MinimumCoverMillimetres?.ToString("0.############################", CultureInfo.CurrentCulture) ?? "—",
            InstallationFlag(installation.ZoneSupplyEntryVerified),
            InstallationFlag(installation.ProtectivePathVerified),
            installation.Evidence);
    }

    /// <summary>
    /// Lists each floor's circuit cable lengths, then that floor's recorded route installations,
    /// and ends with one grand total for the whole project.
    /// </summary>
    private static Report CableRoutesTable(Project project)
    {
        var rows = new List<ReportRow>();
        // These are declared outside the floor loop, so the final total row sums metres over every
        // floor.
        decimal totalMetres = 0;
        decimal totalPurchase = 0;
        foreach (Floor floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            IEnumerable<CircuitLine> lines = ElectricalSchedule.Of(floor.Active);
            // Circuit lines first, then every recorded installation, the
            // routes in id order.
            foreach (CircuitLine line in lines)
            {
                rows.Add(new ReportRow(
                    [line.Circuit.Name, line.Circuit.Cable, line.CableMetres, line.PurchaseMetres]));
                totalMetres += line.CableMetres;
                totalPurchase += line.PurchaseMetres;
            }
            // The index restarts at zero on each floor after sorting by id, so installation
            // numbers restart at 1 per floor. For example, routes with ids 7 and 3 print as 1 for
            // id 3 and 2 for id 7.
            foreach ((CableRoute route, int index) in floor.Active.Electrical.Routes.Values
                .OrderBy(route => route.Id.Value)
                .Select((route, index) => (route, index)))
            {
                // When the route's circuit is not in the variant, the name lookup gives null. The
                // concatenation then adds nothing, so the title ends at the separator.
                rows.Add(new ReportRow(
                [
                    $"{Strings.CableInstallationTitle} {index + 1} · "
                        + floor.Active.Electrical.Circuits.GetValueOrDefault(route.Circuit)?.Name,
                    InstallationDescription(route.Installation),
                    null,
                    null,
                ]));
            }
        }
        // The group cell is empty and the two metre columns carry the grand totals.
        rows.Add(new ReportRow([Strings.AlbumTotal, null, totalMetres, totalPurchase], ReportRowKind.Total));
        return new Report(
            Strings.AlbumCableRoutes,
            [
                new ReportColumn(Strings.ElectricalGroup, 2f, CellKind.Text),
                new ReportColumn(Strings.AlbumCable, 2.5f, CellKind.Text),
                new ReportColumn(Strings.AlbumCableMetres, 1f, CellKind.Number),
                new ReportColumn(Strings.AlbumCablePurchase, 1f, CellKind.Number),
            ],
            rows);
    }

    /// <summary>
    /// Lists heating, plumbing and appliance fixtures. Fixtures that match on floor, room number,
    /// room, type and size share a single row with a count.
    /// </summary>
    private static Report EquipmentTable(Project project)
    {
        FixtureCatalog catalog = FixtureCatalog.Of(project);
        var disciplines = new HashSet<FixtureDiscipline>(
        [
            FixtureDiscipline.Heating,
            FixtureDiscipline.Plumbing,
            FixtureDiscipline.Appliance,
        ]);
        var lines = FixtureSchedule.Of(project, catalog, disciplines);
        // For example, three 600×600 fixtures of one type in the same room become one entry. That
        // entry's first line represents them, with a Count of 3.
        var grouped = lines
            .GroupBy(line => (line.Floor, line.Number, line.Room?.Id, line.Fixture.Type, line.Fixture.Width, line.Fixture.Depth))
            .Select(group => (Line: group.First(), Count: group.Count()))
            .ToArray();
        // Only each group's representative line becomes a row. Its count is found by scanning
        // grouped for the entry whose Line equals it.
        var rows = FixturesByFloor(project, grouped.Select(entry => entry.Line).ToList(), line => new ReportRow(
        [
            RoomOf(line),
            line.Type?.Name ?? line.Fixture.Type,
            $"{line.Fixture.Width.Millimetres:0}×{line.Fixture.Depth.Millimetres:0}",
            (decimal)grouped.Single(entry => entry.Line == line).Count,
        ]));
        // Totals are taken over the ungrouped lines, so they count every fixture of a type across
        // all rooms and floors.
        rows.AddRange(from line in lines
                      group line by line.Type?.Name ?? line.Fixture.Type into @group
                      select new ReportRow(
                          [string.Format(CultureInfo.CurrentCulture, Strings.AlbumTotalOf, @group.Key), null, null, (decimal)@group.Count()],
                          ReportRowKind.Total));
        return new Report(
            Strings.AlbumEquipment,
            [
                new ReportColumn(Strings.AlbumRoom, 2.6f, CellKind.Text),
                new ReportColumn(Strings.AlbumFixture, 2.8f, CellKind.Text),
                new ReportColumn(Strings.AlbumSize, 1.4f, CellKind.Centred),
                new ReportColumn(Strings.AlbumCount, 0.8f, CellKind.Number),
            ],
            rows);
    }

    /// <summary>
    /// A fixture in a room shows as "number. room name". A fixture outside any room gets the
    /// outside-rooms text.
    /// </summary>
    private static string RoomOf(FixtureLine line) =>
        line.Room is { } room
            ? $"{line.Number}. {RoomPropertiesViewModel.DisplayName(room)}"
            : Strings.AlbumOutsideRooms;

    /// <summary>
    /// Lists furniture and appliances, one row per fixture with a count of 1. When withPrices is
    /// set, the table gains a price column and a cost total.
    /// </summary>
    private static Report FurnitureTable(Project project, bool withPrices)
    {
        var lines = FixtureSchedule.Of(
            project,
            FixtureCatalog.Of(project),
            new HashSet<FixtureDiscipline>([FixtureDiscipline.Furniture, FixtureDiscipline.Appliance]));
        // The spread adds the price cell only when withPrices is set, which keeps the rows in step
        // with the extra column added below.
        var rows = FixturesByFloor(project, lines, line => new ReportRow(
        [
            RoomOf(line),
            line.Fixture.Label,
            line.Type?.Name ?? line.Fixture.Type,
            $"{line.Fixture.Width.Millimetres:0}×{line.Fixture.Depth.Millimetres:0}",
            1m,
            .. withPrices ? [line.Fixture.PurchasePrice] : Array.Empty<object>(),
        ]));
        var columns = new List<ReportColumn>
        {
            new(Strings.AlbumRoom, 2f, CellKind.Text),
            new(Strings.AlbumMark, 1f, CellKind.Text),
            new(Strings.AlbumFixture, 2.5f, CellKind.Text),
            new(Strings.AlbumSize, 1.3f, CellKind.Text),
            new(Strings.AlbumCount, 0.8f, CellKind.Number),
        };
        if (withPrices)
        {
            columns.Add(new ReportColumn(Strings.AlbumPurchasePrice, 1.4f, CellKind.Money));
            // The cost sums PurchasePrice over every listed fixture on all floors, placed under
            // the price column.
            rows.Add(new ReportRow(
                [Strings.AlbumFurnitureCost, null, null, null, null, lines.Sum(line => line.Fixture.PurchasePrice)],
                ReportRowKind.Total));
        }
        return new Report(Strings.AlbumFurnitureSchedule, columns, rows);
    }

    /// <summary>
    /// The fixtures as rows, floor by floor, with a floor heading above each
    /// floor's run when there is more than one floor to tell apart.
    /// </summary>
    private static List<ReportRow> FixturesByFloor(Project project, IReadOnlyList<FixtureLine> lines, Func<FixtureLine, ReportRow> row)
    {
        var rows = new List<ReportRow>();
        foreach (Floor floor in project.Floors)
        {
            // Lines keep their schedule order within a floor. A line whose floor id matches none
            // of the project's floors gets no row.
            FixtureLine[] placed = lines.Where(line => line.Floor == floor.Id).ToArray();
            // A one-floor project gets no headings. A floor with no fixtures gets neither a
            // heading nor rows.
            if (project.Floors.Count > 1 && placed.Length > 0)
            {
                rows.Add(ReportRow.Heading(floor.Name));
            }
            rows.AddRange(placed.Select(row));
        }
        // A table with no rows at all still says why, rather than printing blank.
        if (rows.Count == 0)
        {
            rows.Add(new ReportRow([Strings.AlbumNoFixtures]));
        }
        return rows;
    }
}
