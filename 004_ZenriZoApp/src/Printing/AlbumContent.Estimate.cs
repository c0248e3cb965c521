/*
 * Builds the album's estimate tables (wall material quantities, works, linear cuts and materials)
 * as Report objects of columns and rows, taken from the project and an already computed Estimate.
 * Each method fills a list of ReportRow, adds heading rows for floors, stages or cut groups, and
 * adds Total rows when prices are shown. It then pairs the rows with columns whose relative widths
 * and cell kinds follow the order of the data cells. The withPrices flag switches between
 * six-column priced layouts and four-column quantity-only ones. Room numbers come from
 * Explication.NumbersOf, so places match the explication numbering.
 */
using System.Collections.Immutable;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>
/// Альбом строится данными проекта, а не полями документов: у документа
/// могут быть договорные названия и реквизиты отдельно от проекта, а альбом
/// всегда отвечает на вопрос «по чему сейчас считается ремонт».
/// </summary>
public static partial class AlbumContent
{
    /// <summary>
    /// Collects wall quantities of one status floor by floor. The material label comes from the
    /// first matching option, or from the material's own ToString when no option matches. Volume
    /// and mass are rounded to three decimals, and mass is converted from kilograms to tonnes, so
    /// 1234 kg prints as 1.234.
    /// </summary>
    private static Report QuantityTable(
        Project project,
        ElementStatus status,
        AlbumPart part,
        IReadOnlyList<MaterialOption> materials)
    {
        var rows = new List<ReportRow>();
        foreach (var floor in project.Floors)
        {
            var quantities = WallQuantities.Of(floor.Active.Walls, status, floor.CeilingHeight);
            // A floor heading appears only in multi-floor projects and only when that floor has
            // rows, so one-floor albums never repeat the floor name and empty floors leave no bare
            // heading.
            if (project.Floors.Count > 1 && quantities.Count > 0)
                rows.Add(ReportRow.Heading(floor.Name));

            rows.AddRange(quantities.Select(quantity => new ReportRow(
            [
                materials.FirstOrDefault(option => option.Material == quantity.Material)?.Label
                    ?? quantity.Material.ToString(),
                quantity.Area.SquareMetres,
                Math.Round(quantity.CubicMetres, 3),
                Math.Round(quantity.Kilograms / 1000m, 3),
            ])));
        }

        // An empty table still gets one row. The Demolished status picks the no-demolition
        // message, and every other status picks the no-partitions message.
        if (rows.Count == 0)
            rows.Add(new ReportRow(
                [status == ElementStatus.Demolished
                    ? Strings.QuantitiesNoDemolition
                    : Strings.QuantitiesNoPartitions]));

        var columns = new List<ReportColumn>
        {
            new(Strings.EstimateMaterial, 3, CellKind.Text),
            new(Strings.AlbumWallArea, 1.3f, CellKind.Number),
            new(Strings.AlbumVolume, 1.3f, CellKind.Number),
            new(Strings.AlbumMass, 1.3f, CellKind.Number),
        };
        return new Report(NameOf(part), columns, rows);
    }

    /// <summary>
    /// Lists work lines grouped by stage. With prices it adds unit price and cost columns, then a
    /// works total, an optional equipment block and a grand total.
    /// </summary>
    private static Report EstimateTable(Project project, Estimate estimate, bool withPrices)
    {
        var numbers = Explication.NumbersOf(project);
        var rows = new List<ReportRow>();

        // When any cut has unplaced details, a warning heading goes above all stages.
        if (estimate.Cuts.Any(cut => cut.Unplaced.Length > 0))
            rows.Add(ReportRow.Heading(Strings.ProfileIncomplete));

        // GroupBy keeps stages in the order they first appear in estimate.Works; it does not sort
        // them by the Stage value.
        foreach (var stage in estimate.Works.GroupBy(line => line.Work.Stage))
        {
            rows.Add(ReportRow.Heading(StageName(stage.Key)));

            // Одинаковые работы идут подряд, внутри вида работ — по номерам помещений.
            var byWork = stage.GroupBy(line => line.Work);
            // Works keep their first-appearance order inside a stage, and each work's lines are
            // sorted by room number. Lines with no room, or with a room missing from the
            // numbering, sort as 0 and so come first.
            var lines = byWork.SelectMany(work => work
                .OrderBy(line => line.Room is null ? 0 : numbers.GetValueOrDefault(line.Room.Id)));

            foreach (var line in lines)
            {
                // The place reads as "number. room name", or as the whole-flat label when the line
                // has no room.
                var place = line.Room is { } room
                    ? $"{numbers.GetValueOrDefault(room.Id)}. {RoomPropertiesViewModel.DisplayName(room)}"
                    : Strings.EstimateWholeFlat;
                var name = line.IsOwn
                    ? line.Work.Name + " (" + Strings.AlbumOwnWork + ")"
                    : line.Work.Name;

                // The priced row carries six cells and the unpriced row four, matching the two
                // column sets below.
                rows.Add(new ReportRow(withPrices
                    ? [name, place, line.Quantity, line.Work.Unit, line.UnitPrice, line.Cost]
                    : [name, place, line.Quantity, line.Work.Unit]));
            }
        }

        if (withPrices)
        {
            // Totals put their label in the first cell and the sum in the last. The nulls keep the
            // sum under the Cost column.
            rows.Add(new ReportRow([Strings.AlbumWorksTotal, null, null, null, null, estimate.WorksCost],
                ReportRowKind.Total));

            // Equipment items each count as one piece. Their price and cost are the same value,
            // and the place is the floor's name.
            if (estimate.Equipment.Length > 0)
            {
                rows.Add(ReportRow.Heading(Strings.AlbumFurnitureCost));
                rows.AddRange(estimate.Equipment.Select(line => new ReportRow(
                [
                    line.Name, project.Floor(line.Floor).Name, 1m, "шт", line.Cost, line.Cost,
                ])));
                rows.Add(new ReportRow([Strings.AlbumFurnitureCost, null, null, null, null, estimate.EquipmentCost],
                    ReportRowKind.Total));
            }

            rows.Add(new ReportRow([Strings.AlbumEstimateTotal, null, null, null, null, estimate.Total],
                ReportRowKind.Total));
        }

        // Widths are relative weights. The unpriced layout spreads the freed width over the four
        // remaining columns.
        ReportColumn[] columns = withPrices
            ?
            [
                new ReportColumn(Strings.EstimateWork, 4, CellKind.Text),
                new ReportColumn(Strings.EstimatePlace, 2.2f, CellKind.Text),
                new ReportColumn(Strings.EstimateQuantity, 1.1f, CellKind.Number),
                new ReportColumn(Strings.EstimateUnit, 0.7f, CellKind.Unit),
                new ReportColumn(Strings.EstimatePrice, 1.2f, CellKind.Money),
                new ReportColumn(Strings.EstimateCost, 1.4f, CellKind.Money),
            ]
            :
            [
                new ReportColumn(Strings.EstimateWork, 4, CellKind.Text),
                new ReportColumn(Strings.EstimatePlace, 2.4f, CellKind.Text),
                new ReportColumn(Strings.EstimateQuantity, 1.2f, CellKind.Number),
                new ReportColumn(Strings.EstimateUnit, 0.8f, CellKind.Unit),
            ];
        return new Report(Strings.AlbumEstimate, columns, rows);
    }

    /// <summary>
    /// Prints each cut as a heading with material, bar count and bar length, then its optional
    /// source, its bar rows and its unplaced details.
    /// </summary>
    private static Report CutTable(Project project, Estimate estimate)
    {
        var numbers = Explication.NumbersOf(project);
        // Rooms from every floor go into one map keyed by Id. ToDictionary throws if two rooms
        // share an Id.
        var rooms = project.Floors.SelectMany(floor => floor.Active.Rooms.Values).ToDictionary(room => room.Id);
        var rows = new List<ReportRow>();

        foreach (var cut in estimate.Cuts)
        {
            rows.Add(ReportRow.Heading(string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.AlbumCutHeading,
                cut.Material.Name, cut.Cut.BarCount, cut.Cut.BarMillimetres)));
            if (cut.Source is { } source)
                rows.Add(ReportRow.Heading(source));

            // Bar numbers run on through one cut and restart at 1 for the next cut.
            var number = 1;
            foreach (var bar in cut.Cut.Bars)
            {
                // Repeated bars collapse into a range. With number 3 and four repetitions the
                // label is "3–6", and the next bar starts at 7.
                var bars = bar.Repetitions == 1 ? number.ToString(System.Globalization.CultureInfo.CurrentCulture)
                    : $"{number}–{number + bar.Repetitions - 1}";
                // A piece gets its room's number and name only when its room is found in the map;
                // otherwise only its label is shown.
                var pieces = string.Join("; ", bar.Pieces.Select(piece =>
                    piece.Room is { } pieceRoom && rooms.TryGetValue(pieceRoom, out var room)
                        ? $"{piece.Label} ({numbers.GetValueOrDefault(room.Id)}. {RoomPropertiesViewModel.DisplayName(room)})"
                        : piece.Label));

                rows.Add(new ReportRow(
                [
                    bars, pieces, bar.OffcutMillimetres, (decimal)bar.Repetitions, bar.KerfMillimetres,
                ]));
                number += bar.Repetitions;
            }

            // Details that could not be placed come after the bars as heading rows, with name,
            // length and quantity.
            rows.AddRange(cut.Unplaced.Select(detail =>
                ReportRow.Heading(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.ProfileUnplaced, detail.Name, detail.Millimetres, detail.Quantity))));
        }

        // The null first cell puts the no-cuts message in the pieces column.
        if (rows.Count == 0)
            rows.Add(new ReportRow([null, Strings.AlbumNoCuts]));

        var columns = new List<ReportColumn>
        {
            new(Strings.AlbumBar, 0.8f, CellKind.Unit),
            new(Strings.AlbumPieces, 5, CellKind.Text),
            new(Strings.AlbumOffcut, 1.1f, CellKind.Number),
            new(Strings.AlbumCount, 0.8f, CellKind.Number),
            new(Strings.ProfileKerfLoss, 1.1f, CellKind.Number),
        };
        return new Report(Strings.AlbumLinearCuts, columns, rows);
    }

    /// <summary>
    /// Lists material lines, then service purchases. A priced table ends with the materials total.
    /// </summary>
    private static Report MaterialTable(Estimate estimate, bool withPrices)
    {
        var rows = estimate.Materials.Select(line =>
        {
            var name = line.IsOwn ? line.Material.Name + " (" + Strings.AlbumOwnMaterial + ")" : line.Material.Name;
            // The "0" format shows the package count with no decimals, for example 2.4 shows as
            // "2". A named package reads "count × package"; otherwise the count is followed by the
            // material unit.
            var packages = line.Material.PackageName is { } package
                ? $"{line.Packages:0} × {package}"
                : $"{line.Packages:0} {line.Material.Unit}";
            return new ReportRow(withPrices
                ?
                [
                    name, Math.Round(line.Amount, 2), line.Material.Unit, packages,
                    line.PackagePrice, line.Cost,
                ]
                :
                [
                    name, Math.Round(line.Amount, 2), line.Material.Unit, packages,
                ]);
        }).ToList();

        // The incomplete-profile warning is inserted at index 0 after the rows are built, so it
        // comes before every material row.
        if (estimate.Cuts.Any(cut => cut.Unplaced.Length > 0))
            rows.Insert(0, ReportRow.Heading(Strings.ProfileIncomplete));

        // Service purchases are counted in pieces, and their cost is price times count: 3 at 500
        // gives 1500.
        rows.AddRange(estimate.ServicePurchases.Select(component => new ReportRow(withPrices
            ?
            [
                component.Name + " · " + component.Product, (decimal)component.Count,
                Strings.ServicePieceUnit, $"{component.Count} {Strings.ServicePieceUnit}",
                component.Price, component.Price * component.Count,
            ]
            :
            [
                component.Name + " · " + component.Product, (decimal)component.Count,
                Strings.ServicePieceUnit, $"{component.Count} {Strings.ServicePieceUnit}",
            ])));

        if (withPrices)
            rows.Add(new ReportRow([Strings.AlbumMaterialsTotal, null, null, null, null, estimate.MaterialsCost],
                ReportRowKind.Total));

        ReportColumn[] columns = withPrices
            ?
            [
                new ReportColumn(Strings.EstimateMaterial, 3.5f, CellKind.Text),
                new ReportColumn(Strings.EstimateNeeded, 1.1f, CellKind.Number),
                new ReportColumn(Strings.EstimateUnit, 0.6f, CellKind.Unit),
                new ReportColumn(Strings.EstimateToBuy, 2, CellKind.Text),
                new ReportColumn(Strings.EstimatePackagePrice, 1.3f, CellKind.Money),
                new ReportColumn(Strings.EstimateCost, 1.4f, CellKind.Money),
            ]
            :
            [
                new ReportColumn(Strings.EstimateMaterial, 3.5f, CellKind.Text),
                new ReportColumn(Strings.EstimateNeeded, 1.2f, CellKind.Number),
                new ReportColumn(Strings.EstimateUnit, 0.7f, CellKind.Unit),
                new ReportColumn(Strings.EstimateToBuy, 2.2f, CellKind.Text),
            ];
        return new Report(Strings.AlbumMaterials, columns, rows);
    }

    /// <summary>
    /// Any stage outside the four listed ones falls back to the generic other-stage name.
    /// </summary>
    private static string StageName(Stage stage) => stage switch
    {
        Stage.Demolition => Strings.StageDemolition,
        Stage.Construction => Strings.StageConstruction,
        Stage.Rough => Strings.StageRough,
        Stage.Finish => Strings.StageFinish,
        _ => Strings.StageOther,
    };

    /// <summary>
    /// Formats a title into the continuation template using the current culture.
    /// </summary>
    private static string Continued(string title) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.AlbumContinued, title);

    /// <summary>
    /// Maps a three-state flag to a cell mark: plus for true, minus sign for false, and a question
    /// mark when the value is unknown.
    /// </summary>
    internal static string BoolCell(bool? flag) => flag switch
    {
        true => "+",
        false => "−",
        null => "?",
    };
}
