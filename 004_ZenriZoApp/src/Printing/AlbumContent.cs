/*
 * Turns a project into printable album pages, and into the short tables printed beside its plans.
 * Pages walks the selected parts in order and sends each one down one branch. Photos and receipts
 * become photo pages, and the work schedule becomes a task table followed by Gantt slices. Wall
 * elevations and electrical panels get pages per wall and per panel. Custom sheets and plan parts
 * go through Plans. Every other part becomes a report from TableOf, split by AlbumTable into A4
 * portrait pages, and the estimate behind those reports is built at most once per call through a
 * shared Lazy.
 */
using System.Collections.Immutable;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;
using Strings = ZenriZo.App.Resources.Strings;

namespace ZenriZo.App.Printing;

/// <summary>
/// Collects the constructive-stage sheets of a project into album pages: floor
/// plans with their tables assembled on the sheet, trade takeoffs, and a wall
/// elevation for every wall of each room. Long tables continue on their own
/// sheets, like any other sheet in the set.
/// </summary>
public static partial class AlbumContent
{
    /// <summary>The localized title of one constructive-stage sheet.</summary>
    public static string NameOf(AlbumPart part) => part switch
    {
        AlbumPart.SurveyPlan => Strings.AlbumSurveyPlan,
        AlbumPart.DemolitionPlan => Strings.AlbumDemolitionPlan,
        AlbumPart.PartitionsPlan => Strings.AlbumPartitionsPlan,
        AlbumPart.RoomsPlan => Strings.AlbumRoomsPlan,
        AlbumPart.FlooringPlan => Strings.AlbumFlooringPlan,
        AlbumPart.WallFinishPlan => Strings.AlbumWallFinishPlan,
        AlbumPart.CeilingPlan => Strings.AlbumCeilingPlan,
        AlbumPart.FurniturePlan => Strings.AlbumFurniturePlan,
        AlbumPart.PlumbingPlan => Strings.AlbumPlumbingPlan,
        AlbumPart.ElectricsPlan => Strings.AlbumElectricsPlan,
        AlbumPart.LightingPlan => Strings.AlbumLightingPlan,
        AlbumPart.ElectricalPoints => Strings.AlbumElectricalPoints,
        AlbumPart.ElectricalGroups => Strings.AlbumElectricalGroups,
        AlbumPart.CableRoutes => Strings.AlbumCableRoutes,
        AlbumPart.ElectricalDiagram => Strings.AlbumElectricalDiagram,
        AlbumPart.FurnitureSchedule => Strings.AlbumFurnitureSchedule,
        AlbumPart.WallElevations => Strings.AlbumWallElevations,
        AlbumPart.WallAreas => Strings.AlbumWallAreas,
        AlbumPart.WallpaperCuts => Strings.AlbumWallpaperCuts,
        AlbumPart.CoveringSchedule => Strings.AlbumCoverings,
        AlbumPart.CoveringCuts => Strings.AlbumCoveringCuts,
        AlbumPart.RoughPlan => Strings.SheetRough,
        AlbumPart.RoughSchedule => Strings.AlbumRoughSchedule,
        AlbumPart.CeilingSchedule => Strings.AlbumCeilingSchedule,
        AlbumPart.CableDesignSchedule => Strings.AlbumCableDesign,
        AlbumPart.LightingSchedule => Strings.AlbumLightingSchedule,
        AlbumPart.BathroomSchedule => Strings.AlbumBathroom,
        AlbumPart.FurnitureAccessSchedule => Strings.AccessAlbum,
        AlbumPart.ServiceRoutesSchedule => Strings.ServiceAlbum,
        AlbumPart.ServiceComponentsSchedule => Strings.ServicePartsAlbum,
        AlbumPart.ClimateSchedule => Strings.ClimateAlbum,
        AlbumPart.FloorHeatingSchedule => Strings.HeatFloorAlbum,
        AlbumPart.BudgetSchedule => Strings.ControlBudget,
        AlbumPart.ExpenseSchedule => Strings.ControlExpenses,
        AlbumPart.PaymentSchedule => Strings.ControlPayments,
        AlbumPart.ContractorOffers => Strings.ControlOffers,
        AlbumPart.WorkSchedule => Strings.ControlTasks,
        AlbumPart.AcceptanceSchedule => Strings.ControlAcceptance,
        AlbumPart.RenovationJournal => Strings.ControlJournal,
        AlbumPart.RenovationPhotos => Strings.ControlPhotosAlbum,
        AlbumPart.VariantComparison => Strings.ControlComparison,
        AlbumPart.ProjectVersions => Strings.ControlVersions,
        AlbumPart.PlanChecksSchedule => Strings.RulesTitle,
        AlbumPart.FurnitureMakerSchedule => Strings.MakerTitle,
        AlbumPart.PaletteSchedule => Strings.PaletteTitle,
        AlbumPart.HydraulicSchedule => Strings.HydraulicHeading,
        AlbumPart.Explication => Strings.AlbumExplication,
        AlbumPart.FloorSchedule => Strings.AlbumFloorSchedule,
        AlbumPart.FinishSchedule => Strings.AlbumFinishSchedule,
        AlbumPart.Equipment => Strings.AlbumEquipment,
        AlbumPart.Demolition => Strings.QuantitiesDemolition,
        AlbumPart.Partitions => Strings.QuantitiesPartitions,
        AlbumPart.Estimate => Strings.AlbumEstimate,
        AlbumPart.LinearCuts => Strings.AlbumLinearCuts,
        AlbumPart.Windows => Strings.AlbumWindows,
        AlbumPart.Doors => Strings.AlbumDoors,
        AlbumPart.CustomSheets => Strings.AlbumCustomSheets,
        _ => Strings.AlbumMaterials,
    };

    /// <summary>The short tables printed side by side with the plans on the plan pages.</summary>
    public static readonly IReadOnlyList<AlbumPart> TableParts =
    [
        AlbumPart.Explication, AlbumPart.FloorSchedule, AlbumPart.FinishSchedule,
        AlbumPart.Equipment, AlbumPart.RoughSchedule, AlbumPart.CeilingSchedule,
    ];

    /// <summary>
    /// A new AlbumTexts is built on every read, so the page labels are read from the resource
    /// strings when the property is used, not once when the type is initialized.
    /// </summary>
    public static AlbumTexts Texts => new(
        Strings.AlbumProject, Strings.AlbumSheet, Strings.AlbumScale, Strings.AlbumDate, Strings.AlbumSheetOf, Strings.AlbumContents, Strings.AlbumAuthor);

    /// <summary>
    /// The album pages of the project's floor plans and the displayed figures for the selected sheets.
    /// </summary>
    public static IReadOnlyList<IAlbumPage> Pages(Project project, AlbumSettings options,
        IReadOnlyList<MaterialOption> materials)
    {
        // Pages are added in the order of options.Parts, so that order is the album's page order.
        // A part listed twice is printed twice.
        var pages = new List<IAlbumPage>();
        // Building the estimate is deferred until a part's table reads estimate.Value. If no
        // selected part needs it, Estimate.Of is never called. If several parts need it, they
        // share the one result.
        var estimate = new Lazy<Estimate>(() => EstimateOf(project));
        // The special parts are tested before PlanSheetOf and TableOf. WorkSchedule also appears
        // in TableOf's renovation group, but it never reaches that arm from here because its
        // branch comes first. Only parts that are neither special nor plans fall through to the
        // table branch.
        foreach (var part in options.Parts)
            if (part == AlbumPart.RenovationPhotos)
            {
                // Every recorded photo and every expense receipt printed whole
                // — no plan, no tables.
                foreach (var record in project.Control.Journal)
                    foreach (var (name, index) in record.Photos.Select((name, index) => (name, index)))
                        if (project.Attachments.TryGetValue(name, out var content))
                            pages.Add(new RenovationPhotoPage(project, record, content, index + 1));
                // Only expenses with a receipt whose attachment exists produce a page, and a
                // journal photo whose name is not in Attachments is skipped without notice. Each
                // receipt is wrapped in a new journal record with a fresh Guid, holding the
                // expense's date, name, payee and note, so that RenovationPhotoPage can print it
                // like a journal photo, numbered 1. A journal photo's number is its 1-based
                // position in the record's Photos list, counted before any missing attachments are
                // skipped.
                foreach (var expense in project.Control.Expenses.Where(item => item.Receipt is not null))
                    if (project.Attachments.TryGetValue(expense.Receipt!, out var content))
                        pages.Add(new RenovationPhotoPage(project,
                            new RenovationJournal(Guid.NewGuid(), expense.Date, JournalKind.Note, expense.Name,
                                expense.Payee, expense.Note), content, 1));
            }
            else if (part == AlbumPart.WorkSchedule)
            {
                // The task table, then the chart in slices of 28 tasks by start
                // date, so the bars stay readable.
                pages.AddRange(AlbumTable.Pages(RenovationReports.Table(project, part, options.WithPrices),
                    Continued(NameOf(part)), PaperFormat.A4Portrait));
                // OrderBy is stable, so tasks with the same start keep their project order.
                // Chunk(28) on 60 tasks gives slices of 28, 28 and 4, which makes three Gantt
                // pages. With no tasks the table pages are still added, but no chart pages are.
                foreach (var slice in project.Control.Tasks.OrderBy(task => task.Start).Chunk(28))
                    pages.Add(new RenovationGanttPage(slice, NameOf(part)));
            }
            else if (part == AlbumPart.WallElevations)
            {
                // One elevation page per wall of each detected room that has
                // a room record.
                foreach (var floor in project.Floors)
                    foreach (var outline in RoomDetection.Detect(floor.Active.Walls, PlanView.ToBe))
                    {
                        // An outline found on the to-be walls only gets pages when RecordOf
                        // matches it to one of the floor's room records. Unmatched outlines are
                        // skipped.
                        var room = RoomDetection.RecordOf(outline, floor.Active.Rooms.Values);
                        if (room is null) continue;
                        // The elevations are laid out from the floor's active plan, the matched
                        // room and outline, the floor's ceiling height and the project's catalog.
                        // The result is one page per elevation returned.
                        var elevations = WallFinishLayout.OfRoom(floor.Active, room, outline,
                            floor.CeilingHeight, CatalogFile.Of(project));
                        // The index restarts for each room, so a room with four elevations gives
                        // pages numbered 1 to 4.
                        pages.AddRange(elevations.Select((elevation, index) =>
                            new WallElevationPage(project, floor, room, outline, elevation, index + 1)));
                    }
            }
            else if (part == AlbumPart.ElectricalDiagram)
            {
                // Every panel on every floor: its circuits in blocks of eight
                // (an empty panel still gets one page), then its layout in
                // rows of eight.
                foreach (var floor in project.Floors)
                    foreach (var panel in floor.Active.Objects.Values
                                 .Where(item => item.Kind == PlanObjectKind.ElectricalPanel))
                    {
                        // Panels are found by their PlanObjectKind on the floor's active plan, and
                        // each one's circuits and layout rows are assembled here by its id.
                        var assembly = ElectricalSchedule.Panel(floor.Active, panel.Id);
                        // Nineteen circuits chunk into blocks of 8, 8 and 3, which makes three
                        // diagram pages. With zero circuits a single empty block is used so the
                        // panel still gets one page.
                        var blocks = assembly.Circuits.Length == 0
                            ? new[] { System.Array.Empty<CircuitLine>() }
                            : assembly.Circuits.Chunk(8);
                        // Only the first diagram page of each panel has continuation false. The
                        // flag is reset for every panel.
                        var continuation = false;
                        foreach (var block in blocks)
                        {
                            // Every diagram page of a panel gets the same title: the diagram
                            // heading, the floor name, and the panel's label or the generic panel
                            // name when there is no label.
                            pages.Add(new ElectricalPanelPage(assembly, block,
                                $"{Strings.AlbumElectricalDiagram} · {floor.Name} · "
                                + $"{panel.Label ?? Strings.ElectricalPanel}", continuation));
                            // Set after the Add, so the page just added keeps the old value and
                            // only the following blocks count as continuations.
                            continuation = true;
                        }
                        // The layout is split by RowsPerPage, and the last page gets the
                        // remainder. For example, with 8 rows per page and 19 rows, pages start at
                        // rows 0, 8 and 16 with 8, 8 and 3 rows. A panel with zero rows gets no
                        // layout page.
                        for (var row = 0; row < assembly.Rows; row += ElectricalPanelLayoutPage.RowsPerPage)
                            pages.Add(new ElectricalPanelLayoutPage(assembly, row, Math.Min(ElectricalPanelLayoutPage.RowsPerPage, assembly.Rows - row),
                                $"{Strings.AlbumElectricalLayout} · {floor.Name} · "
                                + $"{panel.Label ?? Strings.ElectricalPanel}"));
                    }
            }
            else if (part == AlbumPart.CustomSheets)
            {
                // The plans YOU drew: each custom sheet on its own page chain,
                // in the view and frame it was given in the composer.
                pages.AddRange(project.CustomSheets.SelectMany(sheet =>
                    Plans(project, SheetPresentation.ForCustom(sheet), sheet.Name, options)));
            }
            else if (PlanSheetOf(part) is { } plan)
                pages.AddRange(Plans(project, SheetPresentation.For(plan, false), NameOf(part), options));
            else
                pages.AddRange(AlbumTable.Pages(TableOf(project, part, estimate, options.WithPrices, materials),
                    Continued(NameOf(part)), PaperFormat.A4Portrait));
        // The list is returned as built, with every page from every selected part in the order it
        // was added.
        return pages;
    }

    /// <summary>The short tables of the project, for printing beside its plans.</summary>
    public static IReadOnlyList<Report> Tables(Project project, bool withPrices,
        IReadOnlyList<MaterialOption> materials)
    {
        // None of the six TableParts reads the estimate, but the Estimate and Materials reports
        // both do. The Lazy lets those two share one Estimate.Of result.
        var estimate = new Lazy<Estimate>(() => EstimateOf(project));
        // The collection ends up with eight reports: the six TableParts, then the estimate, then
        // the materials.
        var tables = new List<Report>();
        // The tables come back in the order of TableParts, then the estimate and its materials, one
        // report per part, even when a report has no rows.
        tables.AddRange(TableParts.Append(AlbumPart.Estimate).Append(AlbumPart.Materials)
            .Select(part => TableOf(project, part, estimate, withPrices, materials)));
        // The caller gets a read-only wrapper over the list, so it cannot add or remove reports
        // through the returned reference.
        return tables.AsReadOnly();
    }

    /// <summary>
    /// The estimate is computed from the project, the project's catalog and the project's estimate
    /// settings. In this file it is reached only through the Lazy instances above.
    /// </summary>
    private static Estimate EstimateOf(Project project)
        => Estimate.Of(project, CatalogFile.Of(project), project.Estimate);

    /// <summary>The plan sheet a part prints on its pages, when it IS a plan part.</summary>
    private static SheetKind? PlanSheetOf(AlbumPart part) => part switch
    {
        AlbumPart.SurveyPlan => SheetKind.Survey,
        AlbumPart.DemolitionPlan => SheetKind.Demolition,
        AlbumPart.PartitionsPlan => SheetKind.Partitions,
        AlbumPart.RoomsPlan => SheetKind.Rooms,
        AlbumPart.FlooringPlan => SheetKind.Flooring,
        AlbumPart.WallFinishPlan => SheetKind.WallFinish,
        AlbumPart.CeilingPlan => SheetKind.Ceilings,
        AlbumPart.FurniturePlan => SheetKind.Furniture,
        AlbumPart.PlumbingPlan => SheetKind.Plumbing,
        AlbumPart.ElectricsPlan => SheetKind.Electrics,
        AlbumPart.LightingPlan => SheetKind.Lighting,
        AlbumPart.RoughPlan => SheetKind.Rough,
        _ => null,
    };

    /// <summary>The report a table part prints — the same figures the sheet shows.</summary>
    private static Report TableOf(Project project, AlbumPart part, Lazy<Estimate> estimate,
        bool withPrices, IReadOnlyList<MaterialOption> materials) => part switch
    {
        AlbumPart.Explication => ExplicationTable(project),
        AlbumPart.FloorSchedule => FloorScheduleTable(project),
        AlbumPart.FinishSchedule => FinishScheduleTable(project),
        AlbumPart.Demolition => QuantityTable(project, ElementStatus.Demolished, part, materials),
        AlbumPart.Partitions => QuantityTable(project, ElementStatus.New, part, materials),
        AlbumPart.Estimate => EstimateTable(project, estimate.Value, withPrices),
        AlbumPart.Windows => WindowTable(project),
        AlbumPart.Doors => DoorTable(project),
        AlbumPart.LinearCuts => CutTable(project, estimate.Value),
        AlbumPart.ElectricalPoints => ElectricalPointsTable(project),
        AlbumPart.ElectricalGroups => ElectricalGroupsTable(project),
        AlbumPart.CableRoutes => CableRoutesTable(project),
        AlbumPart.Equipment => EquipmentTable(project),
        AlbumPart.FurnitureSchedule => FurnitureTable(project, withPrices),
        AlbumPart.WallAreas => WallAreasTable(project),
        AlbumPart.WallpaperCuts => WallpaperTable(estimate.Value),
        AlbumPart.CoveringSchedule => CoveringTable(estimate.Value),
        AlbumPart.CoveringCuts => CoveringCutsTable(estimate.Value),
        AlbumPart.RoughSchedule => RoughTable(project),
        AlbumPart.CeilingSchedule => CeilingTable(project),
        AlbumPart.CableDesignSchedule => CableDesignTable(project),
        AlbumPart.LightingSchedule => LightingTable(project),
        AlbumPart.BathroomSchedule => BathroomTable(project),
        AlbumPart.FurnitureAccessSchedule => FurnitureAccessTable(project),
        AlbumPart.ServiceRoutesSchedule => ServicesTable(project),
        AlbumPart.ServiceComponentsSchedule => ServiceComponentsTable(project, withPrices),
        AlbumPart.ClimateSchedule => ClimateTable(project),
        AlbumPart.FloorHeatingSchedule => FloorHeatingTable(project),
        // The renovation control's bookkeeping and execution tables.
        AlbumPart.BudgetSchedule or AlbumPart.ExpenseSchedule or AlbumPart.PaymentSchedule or AlbumPart.ContractorOffers
            or AlbumPart.WorkSchedule or AlbumPart.AcceptanceSchedule or AlbumPart.RenovationJournal
            or AlbumPart.VariantComparison or AlbumPart.ProjectVersions
            => RenovationReports.Table(project, part, withPrices),
        // The reports of the plan checks, furniture makers, palette and hydraulics.
        AlbumPart.PlanChecksSchedule => PlanChecksReport.Of(project),
        AlbumPart.FurnitureMakerSchedule => FurnitureMakerReport.Of(project),
        AlbumPart.PaletteSchedule => PaletteReport.Of(project),
        AlbumPart.HydraulicSchedule => HydraulicReport.Of(project),
        _ => MaterialTable(estimate.Value, withPrices),
    };
}
