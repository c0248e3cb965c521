/*
 * Drives the estimate sheet through a headless window, typing into its boxes and pressing its
 * buttons as a user would, then checks the figures against the view-model and the saved project.
 * Most tests start from a shared helper that draws one room and applies the cosmetic template.
 * Expected numbers are rebuilt from the same plan quantities the sheet shows. Each edit is
 * followed by Settle, so that bindings and layout catch up before any assertion. The catalogue and
 * price-list tests write real files under throwaway paths. They check that an update or an import
 * is one undoable step, and that refused input leaves the project instance untouched.
 */
using System.Globalization;
using System.Text;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;
using AppWindow = ZenriZo.App.MainWindow;

namespace ZenriZo.Tests.Estimate;

/// <summary>The estimate sheet: works and materials, the catalogue update, the price list and profile cutting.</summary>
public sealed class EstimateTests
{
    /// <summary>
    /// Expected texts are formatted in the current culture, the same one the sheet formats with, so
    /// that decimal separators and money strings match exactly.
    /// </summary>
    private static readonly CultureInfo Culture = CultureInfo.CurrentCulture;

    /// <summary>A 5 × 3 m room on the estimate sheet with the cosmetic template applied through the view.</summary>
    private static (AppWindow Window, EstimateView View, decimal FloorArea) EstimateOfARoom()
    {
        // The window, a 5000 × 3000 mm room and the estimate sheet are set up in this order. The
        // sheet must be showing before its view can be found.
        var window = EstimateDesk.Open();
        EstimateDesk.DrawRoom(window.ViewModel, 5000, 3000);
        EstimateDesk.Show(window, SheetKind.Estimate);
        var view = EstimateDesk.View<EstimateView>(window);
        // The first combo box in the view's logical tree is taken to be the template picker.
        var templates = view.GetLogicalDescendants().OfType<ComboBox>().First();
        templates.SelectedItem = window.ViewModel.Estimate.Templates.Single(template => template.Code == "cosmetic");
        // The command runs directly instead of a click. Settle afterwards lets the works list
        // rebuild from the applied template.
        Button(view, Strings.EstimateApplyTemplate).Command!.Execute(null);
        EstimateDesk.Settle(window);
        var wall = window.ViewModel.Tools.SelectedThickness.Thickness.Millimetres;
        // Each inside side loses one wall thickness. With a 100 mm wall this gives 4900 × 2900 / 1
        // 000 000 = 14.21 m².
        return (window, view, (5000 - wall) * (3000 - wall) / 1_000_000m);
    }

    /// <summary>
    /// Buttons are matched by their content against the localised string. First throws if no button
    /// carries that text.
    /// </summary>
    private static Button Button(Control view, string text) =>
        view.GetLogicalDescendants().OfType<Button>().First(button => Equals(button.Content, text));

    /// <summary>The drawn row of a work, as the estimate's line template shows it.</summary>
    private static Control Row(EstimateView view, string work) =>
        view.GetVisualDescendants().OfType<ContentPresenter>()
            .First(row => row.DataContext is EstimateWorkRow { Line.Work.Code: var code } && code == work);

    /// <summary>Types into a box of the view and leaves it, as the user does.</summary>
    private static void Type(AppWindow window, TextBox box, string text, Control next)
    {
        // Moving focus to another control is what leaves the box. Settle then lets the view react
        // before the caller asserts.
        box.Focus();
        box.Text = text;
        next.Focus();
        EstimateDesk.Settle(window);
    }

    [AvaloniaFact]
    public void APriceTypedOnAWorkRowCostsItsQuantityFromThePlan()
    {
        var (window, view, floor) = EstimateOfARoom();
        var row = Row(view, "floor-laminate");
        // The row's first text box shows the quantity as "0.##", for example 14.21 for the 100 mm
        // wall case.
        Assert.Equal(floor.ToString("0.##", Culture), row.GetVisualDescendants().OfType<TextBox>().First().Text);

        // The row's last text box is the price. Focus moves to the apply-template button only to
        // leave the box.
        Type(window, row.GetVisualDescendants().OfType<TextBox>().Last(), "500", Button(view, Strings.EstimateApplyTemplate));

        var cost = EstimateWorkRow.Money(floor * 500);
        Assert.Contains(cost, EstimateDesk.Texts(Row(view, "floor-laminate")));
        // The totals line takes the work cost, a zero and the same cost again, since no material
        // has a price yet.
        Assert.Contains(string.Format(Culture, Strings.EstimateTotals, cost, EstimateWorkRow.Money(0), cost), EstimateDesk.Texts(view));
        // The typed price is stored in the project, keyed by the work's code.
        Assert.Equal(500m, window.ViewModel.Document.Project.Estimate.WorkPrices["floor-laminate"]);
    }

    [AvaloniaFact]
    public void TheRegionFactorOwnWorkAndNormSwitchesChangeTheTotalsAndAnUnreadablePriceChangesNothing()
    {
        var (window, view, floor) = EstimateOfARoom();
        var estimate = window.ViewModel.Estimate;
        // Prices are set on the view-model directly here. Only the region factor goes through the
        // view.
        estimate.Works.Single(row => row.Line?.Work.Code == "floor-laminate").PriceText = "500";
        estimate.Works.Single(row => row.Line?.Work.Code == "skirting").PriceText = "100";
        EstimateDesk.Settle(window);
        // The first text box in the view is taken to be the region factor.
        var region = view.GetLogicalDescendants().OfType<TextBox>().First();
        Type(window, region, "1,2", Button(view, Strings.EstimateApplyTemplate));
        var skirting = estimate.Works.Single(row => row.Line?.Work.Code == "skirting").Line!.Quantity;
        // At a factor of 1.2 the prices 500 and 100 become 600 and 120. Reading the factor back
        // from the project makes the equality hold only if "1,2" was parsed to exactly that value.
        Assert.Equal(floor * 600 + skirting * 120, window.ViewModel.Document.Project.Estimate.RegionFactor * (floor * 500 + skirting * 100));

        // Laminate laid by the owner leaves the works total and shows as a saving.
        Row(view, "floor-laminate").GetVisualDescendants().OfType<CheckBox>().Single().IsChecked = true;
        EstimateDesk.Settle(window);
        // Once the laminate is marked as the owner's work, the works total holds only the
        // skirting, at skirting × 120.
        Assert.Contains(EstimateWorkRow.Money(skirting * 120), estimate.Totals);
        Assert.Contains(string.Format(Culture, Strings.EstimateOwnTotals, EstimateWorkRow.Money(floor * 600), EstimateWorkRow.Money(0)),
            estimate.Totals);

        // Without its norm the laminate work buys no laminate.
        var laminate = CatalogFile.BuiltIn().Works.Single(work => work.Code == "floor-laminate").Materials[0].Material;
        Assert.Contains(estimate.Materials, row => row.Line.Material.Code == laminate);
        // A norm is found by the material's display name, not by its code, and switching it off
        // drops that material from the list.
        estimate.Norms.First(norm => norm.Material == CatalogFile.BuiltIn().Material(laminate).Name).IsOn = false;
        EstimateDesk.Settle(window);
        Assert.DoesNotContain(estimate.Materials, row => row.Line.Material.Code == laminate);

        var project = window.ViewModel.Document.Project;
        estimate.Works.Single(row => row.Line?.Work.Code == "skirting").PriceText = "a hundred";
        // Unreadable text only sets the error message. The project instance stays the same, so no
        // edit was recorded.
        Assert.Equal(string.Format(Culture, Strings.InvalidInput, "a hundred"), estimate.Error);
        Assert.Same(project, window.ViewModel.Document.Project);
    }

    [AvaloniaFact]
    public async Task AnOlderProjectIsMovedToTheNewerCatalogueAsOneStep()
    {
        var paths = EstimateDesk.Paths();
        var builtIn = CatalogFile.BuiltIn();
        // The newer catalogue differs only in its version and one added material, so the offer
        // should report exactly one addition.
        var newer = builtIn with
        {
            Version = builtIn.Version + "-next",
            Materials = builtIn.Materials.Add(new CatalogMaterial("sealant", "Sealant", "л", 1m, "tube", 0m)),
        };
        Directory.CreateDirectory(paths.Catalogs);
        // The newer catalogue is written into the catalogues folder before the window opens, so
        // the window can find it when the project loads.
        using (var stream = File.Create(Path.Combine(paths.Catalogs, "newer.json"))) CatalogFile.Write(newer, stream);
        var file = Path.Combine(paths.Root, "flat" + ProjectFile.Extension);
        using (var stream = File.Create(file))
            ProjectFile.Write(Project.Create("Flat", "Floor", "Variant", Length.Mm(2700)) with { Catalog = builtIn }, stream);

        var window = EstimateDesk.Open(paths);
        await window.ViewModel.OpenFile(file);
        EstimateDesk.Show(window, SheetKind.Estimate);
        var view = EstimateDesk.View<EstimateView>(window);
        // The offer text names both versions and the count of added materials, here 1.
        var offer = string.Format(Culture, Strings.CatalogUpdateAvailable, builtIn.Version, newer.Version,
            string.Format(Culture, Strings.CatalogMaterialsAdded, 1));
        Assert.Contains(offer, EstimateDesk.Texts(view));

        Button(view, Strings.CatalogUpdateButton).Command!.Execute(null);
        EstimateDesk.Settle(window);
        Assert.Equal(newer.Version, window.ViewModel.Document.Project.Catalog!.Version);
        // After the update the offer disappears, because the project's catalogue now matches the
        // newest one.
        Assert.DoesNotContain(offer, EstimateDesk.Texts(view));

        window.ViewModel.UndoCommand.Execute(null);
        // A single undo brings back the old version, so the update was recorded as one step.
        Assert.Equal(builtIn.Version, window.ViewModel.Document.Project.Catalog!.Version);
    }

    [AvaloniaFact]
    public async Task APriceListIsExportedAndAnEditedOneMergedAsOneStepWithAReport()
    {
        var (shell, record) = PriceShell.Create();
        var paths = EstimateDesk.Paths();
        var viewModel = new MainWindowViewModel(shell, paths);
        var estimate = viewModel.Estimate;
        record.PriceListPath = Path.Combine(paths.Root, "prices.csv");
        var catalog = viewModel.Document.Project.Catalog!;

        await estimate.ExportPricesCommand.ExecuteAsync(null);
        var written = File.ReadAllBytes(record.PriceListPath);
        // The test checks the exported file's first three bytes.
        Assert.Equal([0xEF, 0xBB, 0xBF], written[..3]);
        // Non-empty lines are one header plus one row for each catalogue work and each material.
        Assert.Equal(1 + catalog.Works.Length + catalog.Materials.Length,
            File.ReadAllLines(record.PriceListPath).Count(line => line.Length > 0));

        // Priced in an older spreadsheet (Windows-1251): one price, one that does not read, one unknown code.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        File.WriteAllBytes(record.PriceListPath, Encoding.GetEncoding(1251).GetBytes(
            "kind;code;name;unit;price\r\nwork;floor-laminate;Ламинат;м²;1 234,50\r\nmaterial;primer;Грунтовка;канистра;двести\r\nwork;gilding;Золочение;м²;900\r\n"));
        await estimate.ImportPricesCommand.ExecuteAsync(null);

        // Only the laminate row lands. "1 234,50", with a space between groups and a comma for
        // decimals, reads as 1234.50.
        Assert.Equal(1234.50m, Assert.Single(viewModel.Document.Project.Estimate.WorkPrices).Value);
        Assert.Empty(viewModel.Document.Project.Estimate.MaterialPrices);
        // The report is the read counts (one work price, no material price), then the unknown
        // code, then the unreadable row. Counting the header as row 1, the primer row is row 3.
        Assert.Equal(string.Format(Culture, Strings.PriceListRead, 1, 0)
            + Environment.NewLine + string.Format(Culture, Strings.PriceListUnknown, "gilding")
            + Environment.NewLine + string.Format(Culture, Strings.PriceListUnreadable, "3"), Assert.Single(record.Told));
        viewModel.UndoCommand.Execute(null);
        Assert.Empty(viewModel.Document.Project.Estimate.WorkPrices);

        // A table that is not a price list is refused with its reason and the project stays.
        File.WriteAllText(record.PriceListPath, "room;area\r\nkitchen;12\r\n");
        var project = viewModel.Document.Project;
        await estimate.ImportPricesCommand.ExecuteAsync(null);
        // Only the text before the first placeholder is compared, because the reason filled into
        // the message is not fixed here.
        Assert.StartsWith(Strings.PriceListFailed[..Strings.PriceListFailed.IndexOf('{')], record.Told[^1]);
        Assert.Same(project, viewModel.Document.Project);
    }

    [AvaloniaFact]
    public void ProfileDetailsAreCutFromStockBarsWithTheKerfAndABadRowIsRefused()
    {
        var window = EstimateDesk.Open();
        EstimateDesk.Show(window, SheetKind.Estimate);
        var panel = EstimateDesk.View<ProfileCuttingPanel>(window);
        ((Expander)panel.GetLogicalParent()!).IsExpanded = true;
        EstimateDesk.Settle(window);
        var cuts = window.ViewModel.Estimate.ProfileCuts;
        panel.GetLogicalDescendants().OfType<ComboBox>().Single().SelectedItem = cuts.Materials.Single(choice => choice.Value == "profile-ps");
        // Text boxes are taken by position: the first holds the kerf and the third holds the
        // detail lines.
        var boxes = panel.GetLogicalDescendants().OfType<TextBox>().ToArray();
        boxes[0].Text = "4";
        // Each detail line is name; length in mm; count, and lines are separated by newlines.
        boxes[2].Text = "Stud; 2700; 4\nNoggin; 592; 5";
        Button(panel, Strings.ProfileApply).Command!.Execute(null);
        EstimateDesk.Settle(window);

        // A 3 m bar holds one stud and a 4 mm cut (296 mm over), or five noggins, each with its cut (20 mm over).
        var floor = window.ViewModel.Document.Project.Floors[0];
        string Piece(string name, int millimetres) => $"{floor.Name} / {floor.Active.Name} / {name}: {millimetres}";
        // Five 3000 mm bars are needed: four for the four studs and one for all five noggins.
        Assert.StartsWith(string.Format(Culture, Strings.ProfileResult, CatalogFile.BuiltIn().Material("profile-ps").Name, 5, 3000), cuts.Result);
        // One stud plus one 4 mm cut uses 2704 mm, leaving 3000 − 2704 = 296 mm on each of the
        // four bars.
        Assert.Contains(string.Format(Culture, Strings.ProfilePattern, 4, Piece("Stud", 2700), 4, 296), cuts.Result);
        // Five noggins use 5 × 592 = 2960 mm and five cuts use 20 mm, leaving 3000 − 2980 = 20 mm.
        Assert.Contains(string.Format(Culture, Strings.ProfilePattern, 1, string.Join("; ", Enumerable.Repeat(Piece("Noggin", 592), 5)), 20, 20),
            cuts.Result);
        Assert.Contains(cuts.Result, EstimateDesk.Texts(panel));

        var plan = window.ViewModel.Document.Plan;
        boxes[2].Text = "Stud; two metres; 4";
        Button(panel, Strings.ProfileApply).Command!.Execute(null);
        // A length that does not read as a number refuses the whole input, and the plan instance
        // is left unchanged.
        Assert.Equal(Strings.ProfileInvalid, cuts.Error);
        Assert.Same(plan, window.ViewModel.Document.Plan);
    }
}
