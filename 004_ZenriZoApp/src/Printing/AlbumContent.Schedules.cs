/*
 * Builds the documentation album's schedule tables and plan pages from a project. Each table
 * method takes rows from a domain schedule (the opening schedule, the explication or the finish
 * schedule), turns each into an object array whose cells line up one-to-one with the report's
 * columns, adds total rows, and wraps everything in a Report with headers and relative widths. The
 * window and door tables number rooms with the explication's numbering, so a room carries the same
 * number in every table. ByFloor and CeilingOf are helpers for the finish schedule, and Plans
 * yields plan pages floor by floor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>
/// The drawings and schedules of the documentation ZIP — each part built the same way
/// as the matching print: the explication, the window and door schedules, the per-floor plan
/// sheets (one sheet, or several A3 tiles), the roof plan, and the dry areas.
/// </summary>
public static partial class AlbumContent
{
    /// <summary>
    /// Builds one row per window mark with eight cells in column order. The facing cell maps each
    /// bearing to a compass point, and Distinct lists a point only once even when several windows
    /// under the mark face it.
    /// </summary>
    private static Report WindowTable(Project project)
    {
        var numbers = Explication.NumbersOf(project);
        var rows = OpeningSchedule.Windows(project)
            .Select(mark => new ReportRow(new object?[]
            {
                mark.Mark, Size(mark), mark.Sill.Millimetres, (decimal)mark.Count, Rooms(mark, numbers),
                string.Join(", ", mark.Bearings.Select(bearing => OpeningPropertiesViewModel.CompassName(Compass.PointOf(bearing))).Distinct()),
                mark.Window.SillBoard ? Strings.AlbumYes : Strings.AlbumNo,
                mark.Window.Drip ? Strings.AlbumYes : Strings.AlbumNo
            }))
            .ToList();
        // With no windows, a single one-cell row carries the message, so the table still prints
        // with its header.
        if (rows.Count == 0)
            rows.Add(new ReportRow(new object?[] { Strings.AlbumNoWindows }));
        return new Report(Strings.AlbumWindows,
            new[]
            {
                new ReportColumn(Strings.AlbumMark, 0.8f, CellKind.Centred), new ReportColumn(Strings.AlbumSize, 1.5f, CellKind.Centred),
                new ReportColumn(Strings.AlbumSillHeight, 1.1f, CellKind.Number), new ReportColumn(Strings.AlbumCount, 0.8f, CellKind.Number),
                new ReportColumn(Strings.AlbumRooms, 2.6f), new ReportColumn(Strings.AlbumFacing, 1.6f),
                new ReportColumn(Strings.WindowSillBoard, 1.1f, CellKind.Centred), new ReportColumn(Strings.AlbumDrip, 0.9f, CellKind.Centred)
            }, rows);
    }

    /// <summary>
    /// Builds the door table, seven cells per mark. Trim applies only to real doors, so doorways
    /// get an empty string. An extension that is not positive gives a null cell, which leaves the
    /// cell blank instead of showing zero.
    /// </summary>
    private static Report DoorTable(Project project)
    {
        var numbers = Explication.NumbersOf(project);
        var rows = OpeningSchedule.Doors(project)
            .Select(mark => new ReportRow(new object?[]
            {
                mark.Mark, mark.Kind == OpeningKind.Door ? Strings.KindDoor : Strings.KindDoorway, Size(mark),
                (decimal)mark.Count, Rooms(mark, numbers),
                mark.Kind == OpeningKind.Door ? TrimName(mark.Door.Trim) : "",
                mark.Extension.IsPositive ? (object)mark.Extension.Millimetres : null
            }))
            .ToList();
        if (rows.Count == 0)
            rows.Add(new ReportRow(new object?[] { Strings.AlbumNoDoors }));
        return new Report(Strings.AlbumDoors,
            new[]
            {
                new ReportColumn(Strings.AlbumMark, 0.8f, CellKind.Centred), new ReportColumn(Strings.OpeningKind, 1.1f),
                new ReportColumn(Strings.AlbumSize, 1.5f, CellKind.Centred), new ReportColumn(Strings.AlbumCount, 0.8f, CellKind.Number), new ReportColumn(Strings.AlbumRooms, 2.8f),
                new ReportColumn(Strings.DoorTrim, 1.5f), new ReportColumn(Strings.AlbumExtension, 1.0f, CellKind.Number)
            }, rows);
    }

    /// <summary>
    /// Rounds to whole millimetres, so a width of 899.6 and a height of 2100 print as "900 × 2100".
    /// </summary>
    private static string Size(OpeningMark mark) => $"{mark.Width.Millimetres:0} × {mark.Height.Millimetres:0}";

    /// <summary>
    /// Lists rooms in explication-number order as "2. name, 5. name". A room missing from the
    /// numbers map gets 0 from GetValueOrDefault, so it sorts first and prints as "0.".
    /// </summary>
    private static string Rooms(OpeningMark mark, IReadOnlyDictionary<RoomId, int> numbers) => string.Join(", ",
        mark.Rooms.OrderBy(room => numbers.GetValueOrDefault(room.Id)).Select(room => $"{numbers.GetValueOrDefault(room.Id)}. {RoomPropertiesViewModel.DisplayName(room)}"));

    /// <summary>
    /// Any value other than One or Both falls through to the "no trim" text.
    /// </summary>
    private static string TrimName(DoorTrimSides trim) => trim switch
    {
        DoorTrimSides.One => Strings.TrimOne,
        DoorTrimSides.Both => Strings.TrimBoth,
        _ => Strings.TrimNone
    };
    /// <summary>
    /// One project's plans in the chosen kind and size — a single sheet per floor, or tiles when a tile scale is set.
    /// </summary>
    private static IEnumerable<IAlbumPage> Plans(Project project, SheetPresentation presentation, string name, AlbumSettings options) =>
        project.Floors.SelectMany(floor =>
        {
            // The floor name is appended only when the project has more than one floor. A
            // single-floor project keeps the bare name.
            var title = project.Floors.Count > 1 ? name + " — " + floor.Name : name;
            // A tile scale switches the floor to A3 tile pages. Otherwise the floor gets one page,
            // on A4 only when A4 is chosen and on A3 for every other choice.
            return options.TileScale is int scale
                ? PlanTilePages.Pages(project, floor, presentation, title, scale)
                : new[] { (IAlbumPage)new PlanAlbumPage(project, floor, presentation, title, options.PlanPaper == AlbumPaper.A4 ? PaperSize.A4 : PaperSize.A3) };
        });

    /// <summary>
    /// The explication as a report — each floor's rooms, and the totals.
    /// </summary>
    private static Report ExplicationTable(Project project)
    {
        // The three totals add up each floor's explication totals across the whole project.
        var rows = new List<ReportRow>();
        decimal living = 0, total = 0, totalWithOutdoor = 0;
        foreach (var floor in project.Floors)
        {
            var explication = Explication.Of(floor.Active);
            if (project.Floors.Count > 1)
                rows.Add(ReportRow.Heading(floor.Name));
            // The room number becomes a current-culture string, so it sits in the centred column
            // as text and not as a summed number.
            rows.AddRange(explication.Rows.Select(row => new ReportRow(new object?[]
            {
                row.Number.ToString(System.Globalization.CultureInfo.CurrentCulture), RoomPropertiesViewModel.DisplayName(row.Room),
                row.Area.SquareMetres, row.Factor, row.Counted.SquareMetres
            })));
            living += explication.Living.SquareMetres;
            total += explication.Total.SquareMetres;
            totalWithOutdoor += explication.TotalWithOutdoor.SquareMetres;
        }
        // The living and total areas go in the area column. The total with outdoor spaces goes in
        // the counted-area column, because it is a sum of counted areas.
        rows.Add(new ReportRow(new object?[] { null, Strings.AlbumLivingArea, living, null, null }, ReportRowKind.Total));
        rows.Add(new ReportRow(new object?[] { null, Strings.AlbumTotalArea, total, null, null }, ReportRowKind.Total));
        rows.Add(new ReportRow(new object?[] { null, Strings.AlbumTotalWithOutdoor, null, null, totalWithOutdoor }, ReportRowKind.Total));
        return new Report(Strings.AlbumExplication,
            new[]
            {
                new ReportColumn(Strings.AlbumNumber, 0.6f, CellKind.Centred), new ReportColumn(Strings.AlbumRoom, 4f),
                new ReportColumn(Strings.AlbumAreaColumn, 1.4f, CellKind.Number), new ReportColumn(Strings.AlbumFactor, 0.9f, CellKind.Number),
                new ReportColumn(Strings.AlbumCountedArea, 1.6f, CellKind.Number)
            }, rows);
    }

    /// <summary>
    /// The floor schedule as a report — each room's floor finish and its skirting.
    /// </summary>
    private static Report FloorScheduleTable(Project project)
    {
        // Loads the catalog once. The same catalog feeds the schedule and the finish-name lookups
        // below, so names and totals agree.
        var catalog = CatalogFile.Of(project);
        var schedule = FinishSchedule.Of(project, catalog);
        var rows = new List<ReportRow>();
        foreach (var floor in project.Floors)
        {
            if (project.Floors.Count > 1)
                rows.Add(ReportRow.Heading(floor.Name));
            // a room's rows — one per finish zone, the skirting beside its first
            foreach (var line in schedule.Where(line => line.Floor == floor.Id))
                for (var index = 0; index < line.FloorRegions.Count; index++)
                {
                    // A room with three finish zones gives three rows. Only the row at index 0
                    // carries the skirting and its length, so they are not repeated or counted
                    // three times.
                    var region = line.FloorRegions[index];
                    // The finish cell falls back from the catalog name to the raw finish value,
                    // and then to the "not chosen" text.
                    rows.Add(new ReportRow(new object?[]
                    {
                        line.Number.ToString(CultureInfo.CurrentCulture),
                        RoomPropertiesViewModel.DisplayName(line.Room) + (region.Zone is null ? "" : " · " + region.Zone.Name),
                        catalog.Finish(region.Finish)?.Name ?? region.Finish ?? Strings.FinishNotChosen,
                        region.SquareMetres,
                        index == 0 ? (line.HasSkirting ? line.Skirting.Name : Strings.AlbumNoSkirting) : null,
                        index == 0 && line.HasSkirting ? (object?)line.SkirtingLength : null
                    }));
                }
        }
        // per-finish totals
        rows.AddRange(schedule.SelectMany(line => line.FloorRegions)
            .GroupBy(region => catalog.Finish(region.Finish)?.Name ?? region.Finish ?? Strings.FinishNotChosen)
            .Select(group => new ReportRow(new object?[]
                { null, string.Format(CultureInfo.CurrentCulture, Strings.AlbumTotalOf, group.Key), null, group.Sum(region => region.SquareMetres), null, null },
                ReportRowKind.Total)));
        // The skirting total sums only lines that have skirting.
        rows.Add(new ReportRow(new object?[]
            { null, Strings.AlbumSkirtingTotal, null, null, null, schedule.Where(line => line.HasSkirting).Sum(line => line.SkirtingLength) },
            ReportRowKind.Total));
        return new Report(Strings.AlbumFloorSchedule,
            new[]
            {
                new ReportColumn(Strings.AlbumNumber, 0.6f, CellKind.Centred), new ReportColumn(Strings.AlbumRoom, 2.6f),
                new ReportColumn(Strings.AlbumFloorCovering, 2.2f), new ReportColumn(Strings.AlbumAreaColumn, 1.2f, CellKind.Number),
                new ReportColumn(Strings.AlbumSkirting, 1.8f), new ReportColumn(Strings.AlbumSkirtingLength, 1.2f, CellKind.Number)
            }, rows);
    }

    /// <summary>
    /// The finish schedule as a report — wall finishes per room, with the ceiling finish, in rooms and in totals.
    /// </summary>
    private static Report FinishScheduleTable(Project project)
    {
        // Unlike the floor schedule, this table has one row per room, built through ByFloor, and
        // the ceiling cell can hold several lines of text.
        var lines = FinishSchedule.Of(project, CatalogFile.Of(project));
        var rows = ByFloor(project, lines, line => new ReportRow(new object?[]
        {
            line.Number.ToString(CultureInfo.CurrentCulture), RoomPropertiesViewModel.DisplayName(line.Room),
            CeilingOf(line), line.CeilingArea, line.WallFinish?.Name ?? Strings.FinishNotChosen, line.WallArea,
            line.HasSkirting ? line.Skirting.Name : Strings.AlbumNoSkirting, line.HasSkirting ? (object?)line.SkirtingLength : null
        }));
        // Wall areas are totalled per wall-finish name. Every room without a wall finish falls
        // under the single "not chosen" label.
        rows.AddRange(lines.GroupBy(line => line.WallFinish?.Name ?? Strings.FinishNotChosen).Select(group => new ReportRow(
            new object?[] { null, string.Format(CultureInfo.CurrentCulture, Strings.AlbumTotalOf, group.Key), null, null, null, group.Sum(line => line.WallArea), null, null },
            ReportRowKind.Total)));
        return new Report(Strings.AlbumFinishSchedule,
            new[]
            {
                new ReportColumn(Strings.AlbumNumber, 0.5f, CellKind.Centred), new ReportColumn(Strings.AlbumRoom, 2f),
                new ReportColumn(Strings.AlbumCeiling, 2f), new ReportColumn(Strings.AlbumAreaColumn, 1f, CellKind.Number), new ReportColumn(Strings.AlbumWallFinish, 1.8f),
                new ReportColumn(Strings.AlbumAreaColumn, 1f, CellKind.Number), new ReportColumn(Strings.AlbumWallBottom, 1.6f),
                new ReportColumn(Strings.AlbumSkirtingLength, 1f, CellKind.Number)
            }, rows);
    }

    /// <summary>
    /// Builds the ceiling cell text.
    /// </summary>
    private static string CeilingOf(RoomFinishLine line)
    {
        // one line per ceiling region, at most six, then a pointer to the full schedule
        var text = line.CeilingFinish?.Name ?? Strings.FinishNotChosen;
        // The per-region breakdown replaces the plain finish name only when the room has ceiling
        // zones and a computed layout. Otherwise the cell keeps the single finish name.
        if (!line.Room.Finish.CeilingZones.IsEmpty && line.CeilingLayout is { } layout)
        {
            // Each region prints its zone name, or the base label, then its height and its area,
            // each to at most two decimals.
            text = string.Join(Environment.NewLine, layout.Regions.Take(6).Select(region =>
                (region.Zone?.Name ?? Strings.CeilingBase) + ": " + region.Height.Millimetres.ToString("0.##", CultureInfo.CurrentCulture) + " мм · "
                + region.SquareMetres.ToString("0.##", CultureInfo.CurrentCulture) + " м²"));
            // With eight regions, six lines are printed and the pointer to the full schedule
            // follows them.
            if (layout.Regions.Count > 6)
                text += Environment.NewLine + Strings.CeilingSeeSchedule;
        }
        // When there is a cornice, the ceiling text, the lower-cased cornice name and its length
        // are fed into the cornice format string.
        return line.HasCornice
            ? string.Format(CultureInfo.CurrentCulture, Strings.AlbumCeilingWithCornice, text, line.Cornice.Name.ToLower(CultureInfo.CurrentCulture), line.CorniceLength)
            : text;
    }

    /// <summary>
    /// Room rows grouped by floor, a heading for each when there are several floors.
    /// </summary>
    private static List<ReportRow> ByFloor(Project project, IReadOnlyList<RoomFinishLine> lines, Func<RoomFinishLine, ReportRow> row)
    {
        // Groups finish lines under their floors in project floor order.
        var rows = new List<ReportRow>();
        foreach (var floor in project.Floors)
        {
            var onFloor = lines.Where(line => line.Floor == floor.Id).ToArray();
            // The heading is added only when there are several floors and this floor has rooms, so
            // a floor with no rooms leaves no trace.
            if (project.Floors.Count > 1 && onFloor.Length > 0)
                rows.Add(ReportRow.Heading(floor.Name));
            rows.AddRange(onFloor.Select(row));
        }
        // With no rooms at all, one row puts the message in the room column (index 1), leaving the
        // number cell blank.
        if (rows.Count == 0)
            rows.Add(new ReportRow(new object?[] { null, Strings.AlbumNoRooms }));
        return rows;
    }
}
