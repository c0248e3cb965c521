/*
 * Builds the bathroom table of the printed album as a Report with five columns: fixture or name,
 * zone, IP, data and issues. For each floor it runs the bathroom checks on the active plan and
 * takes each layout that BathroomLayout.Of returns. For each layout it writes a room heading, then
 * barriers, the room's settings, fixture source data, fixture equipment, cable routes and circuit
 * safety data. Check findings are matched to rows by room id or element id. A final pass appends,
 * per floor, the findings tied to no room.
 */
using Avalonia;
using Avalonia.Media;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

public static partial class AlbumContent
{
    /// <summary>
    /// Every row has exactly five cells, in the order of the columns built at the end; null cells
    /// print empty.
    /// </summary>
    private static Report BathroomTable(Project project)
    {
        var basis = BathroomRules.BuiltIn;
        // The first three heading rows give the scope text and the two sources of the built-in
        // rule basis.
        var rows = new List<ReportRow>
        {
            ReportRow.Heading(Resources.Strings.BathScope),
            ReportRow.Heading(basis.Source),
            ReportRow.Heading(basis.IpSource)
        };
        // One catalog serves every floor, both passes and every fixture lookup.
        var catalog = FixtureCatalog.Of(project);

        // Only the active variant of each floor is exported.
        foreach (var floor in project.Floors)
        {
            var plan = floor.Active;
            // The findings are materialized once per floor so that the many filters below reuse
            // them without running the checks again.
            var problems = BathroomChecks.Run(plan, catalog, floor.CeilingHeight).ToArray();

            foreach (var layout in BathroomLayout.Of(plan, catalog, floor.CeilingHeight))
            {
                // Each layout opens with a heading that joins the floor name and the room's
                // display name.
                rows.Add(ReportRow.Heading($"{floor.Name} · {RoomPropertiesViewModel.DisplayName(layout.Room)}"));
                // Barrier rows and the zone heading are written only when the room has bathroom
                // settings and at least one barrier; the match also binds those settings for the
                // zone heading.
                if (layout.Room.Bathroom is { Barriers: { IsEmpty: false } barriers } settings)
                {
                    rows.Add(ReportRow.Heading(Resources.Strings.BathBarrierScope + Environment.NewLine +
                        Resources.Strings.BathBarrierComputation));
                    foreach (var barrier in barriers)
                    {
                        // Any kind other than the propped door system or a curtain is labelled as
                        // a fixed barrier.
                        var kind = barrier.Kind switch
                        {
                            BathroomBarrierKind.ProppedWatertightCurtainSystem => Resources.Strings.BathBarrierDoor,
                            BathroomBarrierKind.Curtain => Resources.Strings.BathBarrierCurtain,
                            _ => Resources.Strings.BathBarrierFixed
                        };
                        // The barrier geometry is formatted in the current culture, so decimal
                        // separators follow the user's locale.
                        var geometry = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Resources.Strings.BathBarrierReport,
                            kind, barrier.Start.X, barrier.Start.Y, barrier.End.X, barrier.End.Y,
                            barrier.ThicknessMillimetres, barrier.BottomMillimetres, barrier.TopMillimetres,
                            BoolCell(barrier.WatertightFixedVerified), barrier.Evidence);
                        // The issues cell names a curtain outright, stays empty for other barriers
                        // that can limit zones, and asks for review otherwise.
                        rows.Add(new ReportRow([barrier.Name, null, null, geometry,
                            barrier.Kind == BathroomBarrierKind.Curtain ? Resources.Strings.BathBarrierCurtain :
                            barrier.CanLimitZones ? null : Resources.Strings.BathBarrierReview], ReportRowKind.Normal));
                    }
                    // With a slice height such as 250 the heading shows that value through the
                    // slice label; with no slice it states that zones are projected.
                    rows.Add(ReportRow.Heading(settings.ZoneSliceMillimetres is { } slice
                        ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Resources.Strings.BathZoneSliceLabel, slice)
                        : Resources.Strings.BathZoneProjection));
                }
                // The settings row appears for every layout. Without bathroom settings the basis
                // reads as conservative and the null evidence concatenates as empty text. The
                // issues cell holds the findings whose room is this room.
                rows.Add(new ReportRow([Resources.Strings.BathSettings, null, null,
                    (layout.Room.Bathroom is { Basis: BathroomGeometryBasis.FigureFootprint } ?
                        Resources.Strings.BathFigures : Resources.Strings.BathConservative)
                        + Environment.NewLine + layout.Room.Bathroom?.GeometryEvidence +
                        $"; {Resources.Strings.BathBondingVerified}: {BoolCell(layout.Room.Bathroom?.BondingVerified)}; " +
                        $"{Resources.Strings.BathJets}: {BoolCell(layout.Room.Bathroom?.JetCleaning)}",
                    string.Join(Environment.NewLine,
                        problems.Where(problem => problem.Room == layout.Room.Id).Select(ProblemsViewModel.Describe).Distinct())], ReportRowKind.Normal));

                // This first fixture pass lists the basin and outlet source data of each fixture
                // that the layout contains.
                foreach (var fixture in plan.Fixtures.Values.Where(fixture => layout.Contains(fixture, catalog)))
                {
                    var bathing = fixture.Bathing;
                    // The "0.##" format keeps at most two decimals and drops trailing zeros, so
                    // 1700 prints as "1700" and 12.345 as "12.35"; the units are fixed text.
                    string source = bathing is null ? Resources.Strings.BathSourceMissing :
                        $"{bathing.BasinWidth:0.##}×{bathing.BasinDepth:0.##} мм; {bathing.BasinBottom:0.##}–{bathing.BasinTop:0.##} мм" +
                        Environment.NewLine + string.Join(Environment.NewLine, bathing.Outlets.Select(outlet =>
                            $"{outlet.Along:0.##}/{outlet.Across:0.##} мм; {outlet.Height:0.##} мм"));
                    // The name falls back from the fixture label to the catalog type name and then
                    // to the raw type value.
                    rows.Add(new ReportRow([fixture.Label ?? catalog.Type(fixture.Type)?.Name ?? fixture.Type,
                        null,
                        null,
                        source,
                        bathing is null || bathing.Outlets.IsEmpty ? Resources.Strings.BathSourceMissing : null], ReportRowKind.Normal));
                }

                // This second pass over the same fixtures adds equipment rows, filling the zone
                // and IP columns.
                foreach (var fixture in plan.Fixtures.Values.Where(fixture => layout.Contains(fixture, catalog)))
                {
                    var equipment = fixture.BathroomEquipment;
                    // Without equipment data the whole data cell is the missing-data text;
                    // otherwise each flag is shown through BoolCell and the evidence text ends the
                    // cell.
                    string provenance = equipment is null ?
                        Resources.Strings.BathEquipmentMissing :
                        $"{equipment.SupplyVoltage:0.##} В {(equipment.DirectCurrent ? "DC" : "AC")}; {Resources.Strings.BathFixed}: {BoolCell(equipment.Fixed)}; {Resources.Strings.BathPermanent}: {BoolCell(equipment.PermanentConnection)}. {Resources.Strings.BathApproved0}: {BoolCell(equipment.ApprovedZone0)}; {Resources.Strings.BathApproved1}: {BoolCell(equipment.ApprovedZone1)}. {Resources.Strings.BathPowerOutside}: {BoolCell(equipment.PowerSourceOutside01)}; {Resources.Strings.BathBasicVerified}: {BoolCell(equipment.BasicProtectionVerified)}; {Resources.Strings.BathRazorVerified}: {BoolCell(equipment.RazorStandardVerified)}; {Resources.Strings.BathSplashPossible}: {BoolCell(equipment.DirectSplashPossible)}. {equipment.Evidence}";
                    // Only the bathroom findings about this fixture are listed. Distinct drops
                    // repeated descriptions when one check reports the same fixture more than once.
                    var findings = problems.Where(problem => Equals(problem.Element, fixture.Id)).Select(ProblemsViewModel.Describe).Distinct();
                    rows.Add(new ReportRow([fixture.Label ?? catalog.Type(fixture.Type)?.Name ?? fixture.Type,
                        string.Join(", ", layout.ZonesOf(fixture, catalog)), equipment?.IngressProtection, provenance, string.Join(Environment.NewLine, findings)], ReportRowKind.Normal));
                }

                // Routes are sorted by id so that the 1-based number in each row label stays the
                // same between prints.
                foreach (var route in plan.Electrical.Routes.Values
                    .OrderBy(route => route.Id.Value)
                    .Select((route, index) => (route, index)))
                {
                    string[] findings = [.. problems.Where(problem => Equals(problem.Element, route.route.Id)).Select(ProblemsViewModel.Describe).Distinct()];
                    // A route with nothing to report is skipped when it enters none of the zones 0
                    // to 2.
                    if (findings.Length is 0 && Enumerable.Range(0, 3).All(zone => !layout.RouteIntersects(plan, route.route, zone)))
                        continue;
                    // A route whose circuit is not found prints an empty circuit name after the
                    // separator.
                    rows.Add(new ReportRow([$"{Resources.Strings.AlbumCableRoutes} {route.index + 1} · {plan.Electrical.Circuits.GetValueOrDefault(route.route.Circuit)?.Name}",
                        null, null, InstallationDescription(route.route.Installation), string.Join(Environment.NewLine, findings)], ReportRowKind.Normal));
                }

                // Circuits are not filtered by layout, so each bathroom layout on the floor
                // repeats the rows of every circuit that has safety data.
                foreach (var circuit in plan.Electrical.Circuits.Values.Where(circuit => circuit.Safety is not null))
                {
                    var safety = circuit.Safety;
                    // Any measure other than SELV or separation is described as automatic
                    // disconnection.
                    var measure = safety?.Measure switch
                    {
                        ElectricalProtectiveMeasure.Selv => Resources.Strings.BathSelv,
                        ElectricalProtectiveMeasure.Separation => Resources.Strings.BathSeparation,
                        _ => Resources.Strings.BathAutomatic
                    };
                    string[] findings = [.. problems.Where(problem => Equals(problem.Element, circuit.Id)).Select(ProblemsViewModel.Describe).Distinct()];
                    // The RCD rating uses the same two-decimal format as the fixture data.
                    rows.Add(new ReportRow([circuit.Name, null, null,
                        $"{measure}; {Resources.Strings.AlbumRcdMilliamps}: {circuit.RcdMilliamps:0.##}; {Resources.Strings.BathNeutralVerified}: {BoolCell(safety?.NeutralDisconnection)}; {Resources.Strings.BathEarthVerified}: {BoolCell(safety?.ProtectiveEarth)}; {Resources.Strings.BathSpecialVerified}: {BoolCell(safety?.SpecialMeasureVerified)}; {Resources.Strings.BathRcdCompatibleVerified}: {BoolCell(safety?.RcdCompatible)}. {safety?.Evidence}",
                        string.Join(Environment.NewLine, findings)], ReportRowKind.Normal));
                }
            }
        }

        // This second pass runs the checks again and collects only the findings that belong to no
        // bathroom, listed once per floor after all rooms. Appending them here keeps them out of
        // the per-room blocks.
        foreach (var floor in project.Floors)
        {
            // Only findings with no room are taken here, so findings already placed under a room
            // are not repeated.
            foreach (var problem in BathroomChecks
                .Run(floor.Active, catalog, floor.CeilingHeight)
                .Where(problem => problem.Room is null))
            {
                rows.Add(new ReportRow([floor.Name, null, null, null,
                    ProblemsViewModel.Describe(problem)], ReportRowKind.Normal));
            }
        }

        // The five columns line up with the cells built above; the issues and data columns get the
        // largest width weights.
        return new Report(Resources.Strings.AlbumBathroom,
        [
            new ReportColumn(Resources.Strings.AlbumFixture, 1.2f),
            new ReportColumn(Resources.Strings.BathZoneColumn, 0.5f),
            new ReportColumn("IP", 0.5f),
            new ReportColumn(Resources.Strings.BathDataColumn, 2f),
            new ReportColumn(Resources.Strings.BathIssuesColumn, 2.8f)
        ], rows);
    }
}
