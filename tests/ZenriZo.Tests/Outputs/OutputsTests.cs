/*
 * Headless tests of the program's outputs: the PDF album and its stored settings, the full and
 * crew workbooks, the PNG sheet picture, the DXF and maker CSV exports, and a DXF underlay turned
 * into walls. Each test builds the program through AnsweringShell, which answers file pickers per
 * method name and keeps what was shown and suggested. The test then runs the command and reads the
 * written file back with SkiaSharp, the Open XML SDK, CadImport or ProjectFile. Files go to a
 * temporary folder per test instance that Dispose deletes. Clicks whose work ends later are
 * followed by a short delay and a dispatcher drain.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SkiaSharp;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Export;
using ZenriZo.Tests.Renovation;

namespace ZenriZo.Tests.Outputs;

/// <summary>The album, the workbooks, the sheet picture, the DXF and maker exports, and the CAD underlay.</summary>
public sealed class OutputsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test writes into its own folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("zenrizo-outputs-").FullName;

    public void Dispose() => Directory.Delete(folder, recursive: true);

    /// <summary>The program with a 4 × 3 m room drawn by its wall axes.</summary>
    private static (MainWindowViewModel Program, AnsweringShell Shell) WithRoom()
    {
        // The four walls are drawn corner to corner, the last one closing back on the first.
        var (program, shell) = AnsweringShell.Program();
        Point[] corners = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];
        for (var i = 0; i < corners.Length; i++)
            program.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
        return (program, shell);
    }

    /// <summary>
    /// Reads the first wall's thickness in millimetres; the room's walls are all drawn with the
    /// same default.
    /// </summary>
    private static decimal Thickness(MainWindowViewModel program) =>
        program.Document.Plan.Walls.Walls.Values.First().Thickness.Millimetres;

    /// <summary>
    /// Writes a solid-colour PNG of the given size to serve as a picked image. The width is part of
    /// the file name, so two sizes do not overwrite each other.
    /// </summary>
    private string Image(int width, int height)
    {
        var path = Path.Combine(folder, $"picture-{width}.png");
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(SKColors.SteelBlue);
        using var file = File.Create(path);
        bitmap.Encode(file, SKEncodedImageFormat.Png, 90);
        return path;
    }

    [AvaloniaFact]
    public async Task TheAlbumIsSavedAsAPdfAndItsSettingsAndLogoStayInTheProject()
    {
        var (program, shell) = WithRoom();
        // The album remembers its parts: this project prints its plan, the room schedule and the estimate.
        program.Document.Apply(program.Document.Project with
        {
            Album = AlbumSettings.Default with { Parts = [AlbumPart.SurveyPlan, AlbumPart.Explication, AlbumPart.Estimate] },
        }, "parts");
        // The logo picker gets a 120 by 60 image, and the PDF picker gets a path in the test
        // folder.
        shell.Paths[nameof(IShell.PickImage)] = Image(120, 60);
        shell.Paths[nameof(IShell.PickPdfToSave)] = Path.Combine(folder, "album.pdf");
        await program.OpenAlbumCommand.ExecuteAsync(null);
        // The shell only records the album view model it was asked to show, so the test opens its
        // own AlbumWindow on that view model.
        var album = Assert.IsType<AlbumViewModel>(Assert.Single(shell.Shown));
        var window = new AlbumWindow { DataContext = album };
        window.Show();

        window.Field(Strings.AlbumTitle).Text = "Flat 12";
        window.Field(Strings.AlbumSubtitle).Text = "Working drawings";
        // Unchecking the A3 plan leaves the plan paper at A4, as the reopened project shows.
        window.Find<CheckBox>(box => Equals(box.Content, Strings.AlbumPlanA3)).IsChecked = false;
        // The estimate is left out, and the room schedule is selected and moved up, which gives
        // the saved order Explication then SurveyPlan.
        album.Parts.Single(row => row.Part == AlbumPart.Estimate).IsIncluded = false;
        window.Find<ListBox>(list => ReferenceEquals(list.ItemsSource, album.Parts)).SelectedItem =
            album.Parts.Single(row => row.Part == AlbumPart.Explication);
        Assert.Equal(AlbumPart.Explication, album.SelectedPart?.Part);
        window.Click(Strings.AlbumUp);
        window.Click(Strings.AlbumLogo);
        // The logo is picked and stored outside the click, so the test waits and drains the UI
        // queue before checking HasLogo.
        await Task.Delay(50);
        Dispatcher.UIThread.RunJobs();
        Assert.True(album.HasLogo);

        var pages = window.Find<ListBox>(list => ReferenceEquals(list.ItemsSource, album.PageTitles));
        // The title page comes first, followed by the included parts, numbered from 2.
        Assert.Equal([Strings.AlbumTitlePage, $"2. {Strings.AlbumExplication}", $"3. {Strings.AlbumSurveyPlan}"], pages.Items.OfType<string>());
        // Index 2 is the survey plan page; at 3 px/mm an A4 landscape page of 297 by 210 mm gives
        // 891 by 630 pixels.
        pages.SelectedIndex = 2;
        // The preview is the page at 3 px/mm: the plan on A4 landscape.
        using (var preview = SKBitmap.Decode(album.Preview))
            Assert.Equal((891, 630), (preview.Width, preview.Height));

        window.Click(Strings.AlbumSavePdf);
        await Task.Delay(50);
        Dispatcher.UIThread.RunJobs();
        // The PDF is read as text. The regex counts page objects, and its lookahead skips the
        // /Pages tree node, so three means the title page plus the two parts.
        var pdf = File.ReadAllText(Path.Combine(folder, "album.pdf"));
        Assert.StartsWith("%PDF", pdf);
        Assert.Equal(3, Regex.Count(pdf, @"/Type\s*/Page\b(?!s)"));

        // Writing the project and loading it again shows that the album settings and the logo are
        // kept in the project file.
        var saved = Path.Combine(folder, "flat.zenrizo");
        using (var file = File.Create(saved))
            ProjectFile.Write(program.Document.Project, file);
        var reopened = ProjectFile.Load(saved);
        Assert.Equal(("Flat 12", "Working drawings", AlbumPaper.A4), (reopened.Album.Title, reopened.Album.Subtitle, reopened.Album.PlanPaper));
        Assert.Equal([AlbumPart.Explication, AlbumPart.SurveyPlan], reopened.Album.Parts);
        // The logo is kept as a project attachment referenced by key.
        Assert.True(reopened.Attachments.ContainsKey(reopened.Album.LogoAttachment!));
    }

    [AvaloniaFact]
    public async Task TheWorkbooksHoldTheRoomScheduleAndTheEstimateWithPricesOnlyInTheFullOne()
    {
        var (program, shell) = WithRoom();
        // The floor area comes from the inner sizes in square metres; with 100 mm walls this is
        // 3900 × 2900 / 1000000 = 11.31.
        var floor = (4000 - Thickness(program)) * (3000 - Thickness(program)) / 1_000_000m;
        program.SelectedSheet = program.Sheets.Single(sheet => sheet.Kind == SheetKind.Estimate);
        // The cosmetic template fills the estimate, and only the laminate row is given a price of
        // 500.
        program.Estimate.SelectedTemplate = program.Estimate.Templates.Single(template => template.Code == "cosmetic");
        program.Estimate.ApplyTemplateCommand.Execute(null);
        program.Estimate.Works.Single(row => row.Line?.Work.Code == "floor-laminate").PriceText = "500";
        var laminate = CatalogFile.BuiltIn().Works.Single(work => work.Code == "floor-laminate").Name;
        // The same checks run on both exports: the full workbook must carry prices and the crew
        // workbook must not.
        foreach (var (command, name, priced) in new[] { (program.ExportWorkbookCommand, "full.xlsx", true), (program.ExportCrewWorkbookCommand, "crew.xlsx", false) })
        {
            shell.Paths[nameof(IShell.PickWorkbookToSave)] = Path.Combine(folder, name);
            await command.ExecuteAsync(null);
            using var document = SpreadsheetDocument.Open(Path.Combine(folder, name), false);
            var book = document.WorkbookPart!;
            var sheets = book.Workbook.Descendants<Sheet>().ToArray();
            // Finds a worksheet by its sanitised name and returns each row's cells as text,
            // whether stored as inline strings or as values.
            string?[][] Rows(string sheet) => ((WorksheetPart)book.GetPartById(sheets.Single(item => item.Name!.Value == Spreadsheet.SafeName(sheet)).Id!))
                .Worksheet.Descendants<Row>().Select(row => row.Elements<Cell>().Select(cell => cell.InlineString?.InnerText ?? cell.CellValue?.Text).ToArray()).ToArray();
            Assert.Equal(Spreadsheet.SafeName(Strings.AlbumExplication), sheets[0].Name!.Value);
            // Both workbooks open with the room schedule and hold eight sheets.
            Assert.Equal(8, sheets.Length);
            // The schedule's second row, the first after its header, holds the floor area in
            // invariant form.
            Assert.Contains(floor.ToString(CultureInfo.InvariantCulture), Rows(Strings.AlbumExplication)[1]);
            var works = Rows(Strings.AlbumEstimate);
            var row = works.Single(cells => cells[0] == laminate);
            Assert.Equal(priced, row.Contains("500"));
            // The laminate amount is the area times the price, 11.31 × 500 = 5655.00 with 100 mm
            // walls, and it appears only in the priced workbook.
            Assert.Equal(priced, row.Contains((floor * 500).ToString(CultureInfo.InvariantCulture)));
            Assert.Equal(priced, works.Any(cells => cells[0] == Strings.AlbumWorksTotal));
        }
        // The save dialogs were offered the project's display name and then the crew variant of
        // it.
        Assert.Equal([program.Document.DisplayName, string.Format(CultureInfo.CurrentCulture, Strings.CrewWorkbookName, program.Document.DisplayName)],
            shell.Suggested);
    }

    [AvaloniaFact]
    public async Task TheSheetPictureIs3500PixelsWideAndShowsThePlan()
    {
        var (program, shell) = WithRoom();
        shell.Paths[nameof(IShell.PickPngToSave)] = Path.Combine(folder, "sheet.png");
        // The sheet picture is written as a square PNG of 3500 by 3500 pixels.
        await program.SaveSheetImageCommand.ExecuteAsync(null);

        using var picture = SKBitmap.Decode(Path.Combine(folder, "sheet.png"));
        Assert.Equal((3500, 3500), (picture.Width, picture.Height));
        // The drawn walls span their axes plus the wall thickness: the picture's ink has their proportions.
        var ink = Enumerable.Range(0, picture.Height / 10).SelectMany(y => Enumerable.Range(0, picture.Width / 10)
            .Where(x => picture.GetPixel(x * 10, y * 10).Red < 200).Select(x => (X: x * 10, Y: y * 10))).ToArray();
        var width = ink.Max(point => point.X) - ink.Min(point => point.X);
        var height = ink.Max(point => point.Y) - ink.Min(point => point.Y);
        var thickness = (double)Thickness(program);
        Assert.Equal((4000 + thickness) / (3000 + thickness), (double)width / height, 1);
    }

    [AvaloniaFact]
    public async Task ThePlanIsExportedAsDxfThroughAPartialFile()
    {
        var (program, shell) = WithRoom();
        var path = Path.Combine(folder, "plan.dxf");
        shell.Paths[nameof(IShell.PickDxfToSave)] = path;
        await program.Cad.ExportDxfCommand.ExecuteAsync(null);

        // Walls are drawn half their thickness on each side of the axes, so X runs from -50 to
        // 4050 with 100 mm walls.
        var half = (double)Thickness(program) / 2;
        var walls = CadImport.Read(path).Strokes.Where(stroke => stroke.Layer == "Walls").SelectMany(stroke => stroke.Points).ToArray();
        Assert.Equal((-half, 4000 + half), (walls.Min(point => point.X), walls.Max(point => point.X)));
        // DXF Y grows upward, plan Y downward.
        Assert.Equal((-3000 - half, half), (walls.Min(point => point.Y), walls.Max(point => point.Y)));
        // Only the finished plan.dxf is left in the folder, with no partial file beside it.
        Assert.Equal([path], Directory.GetFiles(folder));
    }

    [AvaloniaFact]
    public async Task TheFurnitureMakerGetsEachPiecesSizeAndPlace()
    {
        var (program, shell) = WithRoom();
        program.SelectedSheet = program.Sheets.Single(sheet => sheet.Kind == SheetKind.Furniture);
        // The first furniture tile is placed at (1500, 1200) so that the export has one piece with
        // a known place.
        var bed = program.FixtureTools.SelectedType = program.FixtureTools.Types.First(tile => tile.Value.Discipline == FixtureDiscipline.Furniture);
        program.FixtureTools.Add(new Point(1500, 1200));
        shell.Paths[nameof(IShell.PickCsvToSave)] = Path.Combine(folder, "maker.csv");
        await program.Cad.ExportMakerCommand.ExecuteAsync(null);

        var lines = File.ReadAllLines(Path.Combine(folder, "maker.csv"));
        var name = $"\"{bed.Value.Name}\",";
        // Each CSV row holds the quoted piece name, the quoted field, the value and the quoted
        // unit. Width is written with no decimals, and X and Y with two.
        Assert.Contains(name + $"\"{Strings.MakerWidth}\",{bed.Value.Width.Millimetres:0},\"мм\"", lines);
        Assert.Contains(name + "\"X\",1500.00,\"мм\"", lines);
        Assert.Contains(name + "\"Y\",1200.00,\"мм\"", lines);
    }

    /// <summary>A 3 × 2 m room outline in metres on the layer Walls, and a table with a round top on the layer Furniture.</summary>
    private string Drawing()
    {
        var path = Path.Combine(folder, "survey.dxf");
        // Emits one DXF LINE as group code and value pairs: 0 for the entity type, 8 for the
        // layer, 10/20/30 for the start and 11/21/31 for the end.
        object[] Line(string layer, double x1, double y1, double x2, double y2) => [0, "LINE", 8, layer, 10, x1, 20, y1, 30, 0, 11, x2, 21, y2, 31, 0];
        File.WriteAllText(path, string.Join("\n", (object[])[
            0, "SECTION", 2, "HEADER", 9, "$INSUNITS", 70, 6, 0, "ENDSEC",
            0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "LAYER",
            0, "LAYER", 2, "Walls", 70, 0, 62, 7, 0, "LAYER", 2, "Furniture", 70, 0, 62, 3, 0, "ENDTAB", 0, "ENDSEC",
            0, "SECTION", 2, "ENTITIES",
            .. Line("Walls", 0, 0, 3, 0), .. Line("Walls", 3, 0, 3, 2), .. Line("Walls", 3, 2, 0, 2), .. Line("Walls", 0, 2, 0, 0),
            0, "CIRCLE", 8, "Furniture", 10, 1.5, 20, 1, 30, 0, 40, 0.4,
            0, "ENDSEC", 0, "EOF"]) + "\n");
        // The same path and content come back on every call, so a later call rewrites identical
        // bytes.
        return path;
    }

    [AvaloniaFact]
    public async Task ADxfUnderlayIsLoadedInTheWorkerPlacedAppliedTurnedIntoWallsAndRemoved()
    {
        var (program, shell) = AnsweringShell.Program();
        shell.Paths[nameof(IShell.PickCadToOpen)] = Drawing();
        var host = new Window();
        host.Content = new CadPanel { DataContext = program.Cad };
        host.Show();

        // Loading runs off the UI thread, so the dispatcher is drained before Error is checked.
        await program.Cad.LoadCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Null(program.Cad.Error);
        // At 1000 mm per unit the 3 by 2 outline becomes 3000 by 2000 mm. The origin shifts it to
        // start at X 1000, and Y is flipped from 5000, which gives the node positions checked
        // below.
        host.Pick(program.Cad.Units, 1000m);
        host.Type(Strings.CadOriginX, "1000");
        host.Type(Strings.CadOriginY, "5000");
        host.Type(Strings.CadThickness, "150");
        // Unchecking the Furniture layer records it in HiddenLayers.
        host.Find<CheckBox>(box => Equals(box.Content, "Furniture")).IsChecked = false;
        host.Click(Strings.CadApply);

        var reference = program.Document.Project.Floor(program.Document.Floor).CadReference!;
        Assert.Equal(1000m, reference.MillimetresPerUnit);
        Assert.Equal(["Furniture"], reference.HiddenLayers);
        // The drawing's bytes are stored as a project attachment that the floor's CAD reference
        // points to.
        Assert.Equal(File.ReadAllBytes(Drawing()), program.Document.Project.Attachments[reference.SourceAttachment!]);

        // Wall conversion finishes after the click, so the test waits and drains the UI queue
        // before counting walls.
        host.Click(Strings.CadConvertWalls);
        await Task.Delay(200);
        Dispatcher.UIThread.RunJobs();
        var walls = program.Document.Plan.Walls;
        Assert.Equal(4, walls.Walls.Count);
        // The four converted walls take the 150 mm thickness typed in the panel.
        Assert.All(walls.Walls.Values, wall => Assert.Equal(150m, wall.Thickness.Millimetres));
        Assert.Equal([(1000m, 3000m), (1000m, 5000m), (4000m, 3000m), (4000m, 5000m)],
            walls.Nodes.Values.Select(node => (node.Position.X, node.Position.Y)).Order());

        // Remove clears the floor's reference and the summary falls back to the no-drawing text.
        host.Click(Strings.CadRemove);
        Assert.Null(program.Document.Project.Floor(program.Document.Floor).CadReference);
        Assert.Equal(Strings.CadNoDrawing, program.Cad.Summary);
    }

    [AvaloniaFact]
    public async Task ADwgACurveWithoutChoiceOrAThinWallLeaveThePlanAsItWas()
    {
        var (program, shell) = AnsweringShell.Program();
        var dwg = Path.Combine(folder, "plan.dwg");
        // These few bytes in a .dwg file cannot be loaded: the error is set and no drawing is
        // held.
        File.WriteAllBytes(dwg, [0x41, 0x43, 0x31, 0x30, 0x33, 0x32]);
        shell.Paths[nameof(IShell.PickCadToOpen)] = dwg;
        await program.Cad.LoadCommand.ExecuteAsync(null);
        Assert.Equal(Strings.CadLoadFailed, program.Cad.Error);
        Assert.False(program.Cad.HasDrawing);

        shell.Paths[nameof(IShell.PickCadToOpen)] = Drawing();
        await program.Cad.LoadCommand.ExecuteAsync(null);
        Assert.True(program.Cad.HasDrawing);
        var before = program.Document.Project;
        // The circle on the Furniture layer is a curve, so conversion stops until approximation is
        // chosen.
        await program.Cad.ConvertWallsCommand.ExecuteAsync(null);
        Assert.Equal(Strings.CadCurvesNeedChoice, program.Cad.Error);
        program.Cad.ApproximateCurves = true;
        // With curves approximated, a 5 mm thickness is still refused, and the project is the same
        // instance as before both attempts.
        program.Cad.Thickness = "5";
        await program.Cad.ConvertWallsCommand.ExecuteAsync(null);
        Assert.Equal(Strings.CadInvalid, program.Cad.Error);
        Assert.Same(before, program.Document.Project);
    }
}
