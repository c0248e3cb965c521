/*
 * Headless UI tests that drive the main window's fixture tools on the lighting and furniture
 * sheets, then read back the plan and project they leave behind. Most tests open a window with the
 * shared Inspector helpers and switch sheet with OnSheet. Place picks a catalogue tile and adds it
 * at a point. A refused entry is checked twice: through the Error text, and by Assert.Same on the
 * project instance to show that nothing was applied. TestShell answers the shell's interface calls
 * with fixed values keyed by method name, so prompts and file pickers complete without dialogs.
 */
using System.Globalization;
using System.Reflection;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using static ZenriZo.Tests.Inspectors.Inspector;
using AppWindow = ZenriZo.App.MainWindow;

namespace ZenriZo.Tests.Fixtures;

/// <summary>Fixtures and furniture from the catalogue, custom types, the catalogue file, the kitchen run,
/// fixture properties and openings, and passages.</summary>
public sealed class FixtureTests
{
    /// <summary>
    /// Opens a fresh window and selects the one sheet of the given kind; Single throws unless
    /// exactly one sheet has that kind. UpdateLayout runs last so the views bound to that sheet
    /// exist before a test looks for them with Shown.
    /// </summary>
    private static AppWindow OnSheet(SheetKind kind)
    {
        var window = Open();
        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(sheet => sheet.Kind == kind);
        window.UpdateLayout();
        return window;
    }

    /// <summary>
    /// Selects the tile with this code and adds it at the point, then returns the placed fixture.
    /// The tile must be in the current sheet's filtered Types, or the first Single throws. The last
    /// Single assumes no other fixture of that code is on the plan yet, so each test places a given
    /// code only once.
    /// </summary>
    private static Fixture Place(AppWindow window, string code, Point at)
    {
        var tools = window.ViewModel.FixtureTools;
        tools.SelectedType = tools.Types.Single(tile => tile.Value.Code == code);
        tools.Add(at);
        return window.ViewModel.Document.Plan.Fixtures.Values.Single(fixture => fixture.Type == code);
    }

    [AvaloniaFact]
    public void TheCatalogueFiltersItsTilesAndPlacesTheChosenType()
    {
        // On the lighting sheet, every tile shown has the lighting discipline and a non-empty
        // preview.
        var window = OnSheet(SheetKind.Lighting);
        var tools = window.ViewModel.FixtureTools;
        Shown<FixtureToolsView>(window);
        Assert.All(tools.Types, tile => Assert.Equal(FixtureDiscipline.Lighting, tile.Value.Discipline));
        Assert.All(tools.Types, tile => Assert.NotEmpty(tile.Preview));
        // Choosing the "spot" group narrows the tiles to that group's single type.
        tools.SelectedGroup = tools.Groups.Single(group => group.Value == "spot");
        Assert.Equal(["spot-light"], tools.Types.Select(tile => tile.Value.Code));

        // Switching to the furniture sheet changes the discipline filter, and the upper-case
        // search text still finds the wardrobe tile.
        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(sheet => sheet.Kind == SheetKind.Furniture);
        tools.SearchText = "WARDROBE";
        Assert.Equal(["wardrobe"], tools.Types.Select(tile => tile.Value.Code));
        // The search is cleared first so that the sofa tile is back in Types before it is
        // selected.
        tools.SearchText = "";
        tools.SelectedType = tools.Types.Single(tile => tile.Value.Code == "sofa");
        // The favourite toggle acts on the selected type, so with FavoritesOnly set the sofa is
        // the only tile left.
        tools.ToggleFavoriteCommand.Execute(null);
        tools.FavoritesOnly = true;
        Assert.Equal(["sofa"], tools.Types.Select(tile => tile.Value.Code));

        // PlaceCommand makes the placement tool the active tool. The point passed to Add lands as
        // the same plan millimetres: (1200, 800) becomes PlanPoint.Mm(1200, 800).
        tools.PlaceCommand.Execute(null);
        Assert.Same(tools.PlacementTool, window.ViewModel.Tools.ActiveTool);
        tools.Add(new Point(1200, 800));
        var sofa = window.ViewModel.Document.Plan.Fixtures.Values.Single();
        Assert.Equal(("sofa", PlanPoint.Mm(1200, 800)), (sofa.Type, sofa.Position));
        // The canvas item for the new fixture carries the fixture id as its tag, which ties the
        // drawing to the model.
        Assert.Contains(window.ViewModel.Plan.Fixtures.Items, item => Equals(item.Tag, sofa.Id));
    }

    [AvaloniaFact]
    public async Task CustomTypesComeFromADrawnShapeOrTheSelectedFixture()
    {
        var window = OnSheet(SheetKind.Furniture);
        var tools = window.ViewModel.FixtureTools;
        // Answer supplies the type name to the prompt that the awaited shape creation raises. The
        // points span 0..1200 by 0..900, which gives the width and depth below and a centre at
        // (600, 450).
        await Answer(window, tools.CreateShape([new(0, 0), new(1200, 0), new(1200, 600), new(600, 900)]), "Corner desk");
        var desk = window.ViewModel.Document.Project.CustomFixtureTypes.Single();
        Assert.Equal(("Corner desk", Length.Mm(1200), Length.Mm(900)), (desk.Name, desk.Width, desk.Depth));
        // The outline is kept around the centre of its bounds, where its first copy is placed.
        Assert.Equal(PlanPoint.Mm(-600, -450), desk.Outline[0]);
        Assert.Equal(PlanPoint.Mm(600, 450), window.ViewModel.Document.Plan.Fixtures.Values.Single(item => item.Type == desk.Code).Position);
        // The new custom type becomes the selected tile, ready for further placement.
        Assert.Equal(desk.Code, tools.SelectedType?.Value.Code);

        // The second custom type comes from a placed wardrobe that was widened to 1400 mm. It
        // keeps that width and records the wardrobe code in EstimateAs.
        var wardrobe = Place(window, "wardrobe", new Point(3000, 500));
        Select(window, wardrobe.Id);
        window.ViewModel.FixtureProperties.WidthText = "1400";
        await Answer(window, tools.CreateTypeCommand.ExecuteAsync(null), "Wide wardrobe");
        var wide = window.ViewModel.Document.Project.CustomFixtureTypes.Single(type => type.Name == "Wide wardrobe");
        Assert.Equal((Length.Mm(1400), "wardrobe"), (wide.Width, wide.EstimateAs));
    }

    [AvaloniaFact]
    public void AShapeOfTooFewPointsIsRefusedAndAddsNoType()
    {
        var window = OnSheet(SheetKind.Furniture);
        var project = window.ViewModel.Document.Project;
        // Two points cannot form a shape, so the returned task is already complete: no name prompt
        // is awaited and only the error is set.
        var asking = window.ViewModel.FixtureTools.CreateShape([new(0, 0), new(1200, 0)]);
        Assert.True(asking.IsCompleted);
        Assert.Equal(Strings.FixtureShapeInvalid, window.ViewModel.FixtureTools.Error);
        Assert.Same(project, window.ViewModel.Document.Project);
    }

    [AvaloniaFact]
    public async Task TheCatalogueIsExportedAndImportedAsJson()
    {
        // Each run writes the catalogue file into its own new temporary folder.
        var file = Path.Combine(Directory.CreateTempSubdirectory("zenrizo-fixtures-").FullName, "fixtures.json");
        // One shell serves both models. It answers the name prompt, and both the save and open
        // pickers get the same path, so the import reads exactly what the export wrote.
        var shell = TestShell.Answering(("AskText", "Shelf"), ("PickFixtureCatalogToSave", file), ("PickFixtureCatalogToOpen", file));
        var source = Model(shell);
        // A three-point outline spanning 800 by 300 becomes the custom type "Shelf".
        await source.FixtureTools.CreateShape([new(0, 0), new(800, 0), new(800, 300)]);
        await source.FixtureTools.ExportCatalogCommand.ExecuteAsync(null);

        // A second view model has a separate document, so the type can only reach it through the
        // file.
        var target = Model(shell);
        await target.FixtureTools.ImportCatalogCommand.ExecuteAsync(null);
        var shelf = target.Document.Project.CustomFixtureTypes.Single(type => type.Name == "Shelf");
        // The imported outline matches the exported one point for point.
        Assert.Equal(source.Document.Project.CustomFixtureTypes.Single().Outline, shelf.Outline);
        Assert.Null(target.FixtureTools.Error);

        // A file that is not a catalogue is refused and leaves the project as it was.
        File.WriteAllText(file, "{\"types\": 3}");
        // This instance is held so that Assert.Same can prove the refused import replaced nothing.
        var project = target.Document.Project;
        await target.FixtureTools.ImportCatalogCommand.ExecuteAsync(null);
        Assert.Equal(Strings.FixtureCatalogInvalid, target.FixtureTools.Error);
        Assert.Same(project, target.Document.Project);
    }

    /// <summary>
    /// Builds a view model without a window, using the given shell and a fresh temporary folder for
    /// AppPaths. It starts on the furniture sheet, where custom types are made.
    /// </summary>
    private static MainWindowViewModel Model(IShell shell)
    {
        var model = new MainWindowViewModel(shell, new AppPaths(Directory.CreateTempSubdirectory("zenrizo-model-").FullName));
        model.SelectedSheet = model.Sheets.Single(sheet => sheet.Kind == SheetKind.Furniture);
        return model;
    }

    [AvaloniaFact]
    public void AKitchenRunPutsItsModulesAlongTheLineInOneStep()
    {
        var window = OnSheet(SheetKind.Furniture);
        var tools = window.ViewModel.FixtureTools;
        // Spaces and semicolons both separate widths, giving modules of 600, 450 and 800 mm, 1850
        // mm in all, along a 2000 mm line.
        tools.KitchenWidthsText = "600 450;800";
        // The backsplash is turned off, so only base modules and countertops are expected.
        tools.KitchenBacksplash = false;
        tools.DrawKitchenCommand.Execute(null);
        Assert.NotNull(window.ViewModel.Tools.ActiveTool);
        // Modules are laid end to end from the line's start, each centred on its span: 600/2 =
        // 300, 600 + 450/2 = 825, 1050 + 800/2 = 1450.
        tools.AddKitchen(new Point(0, 0), new Point(2000, 0));

        var fixtures = window.ViewModel.Document.Plan.Fixtures.Values;
        var modules = fixtures.Where(item => item.Type == "kitchen-base").OrderBy(item => item.Position.X).ToArray();
        Assert.Equal([300m, 825m, 1450m], modules.Select(item => item.Position.X));
        // There is one countertop for each of the three modules.
        Assert.Equal(3, fixtures.Count(item => item.Type == "kitchen-countertop"));
        // The whole run is a single history step with the kitchen undo description.
        Assert.Equal(Strings.UndoKitchen, window.ViewModel.Document.History.UndoDescription);

        // Widths longer than the line, or one that does not read, add nothing.
        var project = window.ViewModel.Document.Project;
        // A 1000 mm line is shorter than the 1850 mm of modules, so nothing is added.
        tools.AddKitchen(new Point(0, 1000), new Point(1000, 1000));
        tools.KitchenWidthsText = "600 six";
        // The last entry contains "six", which does not read as a width; the error is checked
        // after this call.
        tools.AddKitchen(new Point(0, 2000), new Point(3000, 2000));
        Assert.Equal(Strings.KitchenDoesNotFit, tools.Error);
        Assert.Same(project, window.ViewModel.Document.Project);
    }

    [AvaloniaFact]
    public void TheFixtureInspectorEditsTheSelectedFixtures()
    {
        var window = OnSheet(SheetKind.Furniture);
        // Both pieces are placed first so that the chair can later be attached to the table
        // through the Owner list.
        var table = Place(window, "dining-table", new Point(1000, 1000));
        var chair = Place(window, "chair", new Point(1000, 1600));
        Select(window, chair.Id);
        Shown<FixturePropertiesView>(window);
        var properties = window.ViewModel.FixtureProperties;
        // Each setter is applied as soon as it is set. The rotation -90 is stored as 270, the
        // label is trimmed to "C1", and the price is read as a decimal.
        properties.WidthText = "480";
        properties.RotationText = "-90";
        properties.LabelText = " C1 ";
        properties.PriceText = "49.90";
        // Choosing the table as owner stores its id in the chair's AttachedTo.
        properties.Owner = properties.Owners.Single(owner => owner.Value == table.Id);

        var stored = window.ViewModel.Document.Plan.Fixtures[chair.Id];
        Assert.Equal((Length.Mm(480), 270d, "C1", 49.90m, (FixtureId?)table.Id),
            (stored.Width, stored.Rotation, stored.Label, stored.PurchasePrice, stored.AttachedTo));

        // The table cannot hang off the chair that hangs off it; ten places are more than a fixture has.
        var project = window.ViewModel.Document.Project;
        Select(window, table.Id);
        // The table's owner list still offers the chair, and choosing it is refused with the cycle
        // error instead of being applied.
        properties.Owner = properties.Owners.Single(owner => owner.Value == chair.Id);
        Assert.Equal(Strings.FixtureOwnerCycle, properties.Error);
        // A places count of 13 is refused with the InvalidInput message that quotes the entry.
        properties.PlacesText = "13";
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, "13"), properties.Error);
        // Neither refused entry replaced the project.
        Assert.Same(project, window.ViewModel.Document.Project);
    }

    [AvaloniaFact]
    public void TheOpeningsOfAPieceOfFurnitureAreAddedAndRemoved()
    {
        var window = OnSheet(SheetKind.Furniture);
        var wardrobe = Place(window, "wardrobe", new Point(1000, 1000));
        Select(window, wardrobe.Id);
        Shown<FixtureOpeningsPanel>(window);
        var openings = window.ViewModel.FixtureProperties.Openings;
        // Choosing the drawer kind makes the opening extended, which is what the travel field
        // applies to.
        openings.Kind = openings.Kinds.Single(kind => kind.Value == FixtureOpeningKind.Drawer);
        Assert.True(openings.IsExtended);
        openings.Width = "abc";
        // An unreadable width is refused with the access error, and the wardrobe keeps no
        // openings.
        openings.ApplyCommand.Execute(null);
        Assert.Equal(Strings.AccessInvalid, openings.Error);
        Assert.Empty(window.ViewModel.Document.Plan.Fixtures[wardrobe.Id].Openings);

        openings.Name = "Drawer";
        openings.Width = "500";
        openings.Travel = "450";
        // With valid name, width and travel, Apply adds one opening and selects it.
        openings.ApplyCommand.Execute(null);
        var drawer = Assert.Single(window.ViewModel.Document.Plan.Fixtures[wardrobe.Id].Openings);
        Assert.Equal(("Drawer", FixtureOpeningKind.Drawer, 500m, 450m), (drawer.Name, drawer.Kind, drawer.Width, drawer.Travel));
        Assert.Equal(drawer.Id, openings.Selected?.Value.Id);
        // Remove acts on the selected opening, so the wardrobe is left with none.
        openings.RemoveCommand.Execute(null);
        Assert.Empty(window.ViewModel.Document.Plan.Fixtures[wardrobe.Id].Openings);
    }

    [AvaloniaFact]
    public void APassageIsDrawnAndItsClearWidthMeasured()
    {
        var window = OnSheet(SheetKind.Furniture);
        // The room's axes run 4000 by 3000 mm with walls 100 mm thick, so its inner faces lie 50
        // mm inside each axis.
        DrawRoom(window, 4000, 3000);
        var passages = window.ViewModel.FixtureTools.Passages;
        Shown<PassagesView>(window);
        // A width that does not read is refused when drawing starts, and no tool is armed.
        passages.Width = "wide";
        passages.DrawCommand.Execute(null);
        Assert.Equal(Strings.AccessInvalid, passages.Error);

        // Using the first example fills in the width that the drawn passage then carries.
        passages.Example = passages.Examples[0];
        passages.UseExampleCommand.Execute(null);
        passages.DrawCommand.Execute(null);
        Assert.NotNull(window.ViewModel.Tools.ActiveTool);
        // The corridor runs along y = 1500 from x = 1500 to x = 2500, in the middle of the room.
        passages.Complete(new Point(1500, 1500), new Point(2500, 1500));

        // The measurement gives the clear width, the passage's own width and a verdict; 2900 mm
        // clear is more than 914.4, which gives AccessEnough.
        Assert.Equal(914.4m, window.ViewModel.Document.Plan.Passages.Single().Width);
        // The nearest walls are 1450 mm from the corridor's axis all round: 2900 mm are clear.
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.AccessMeasurement, "2900 мм", 914.4m, Strings.AccessEnough),
            passages.Measurement);
    }
}

/// <summary>A shell that answers the program's questions with set answers, and nothing else.</summary>
public class TestShell : DispatchProxy
{
    /// <summary>
    /// Answers are keyed by interface method name, so overloads of one name share an answer, and an
    /// unset name looks up as null.
    /// </summary>
    private readonly Dictionary<string, object?> answers = [];

    /// <summary>
    /// Create builds a proxy that implements IShell and routes every call to Invoke. The cast
    /// through object reaches the proxy instance to fill its answers. A repeated method name keeps
    /// its last answer.
    /// </summary>
    public static IShell Answering(params (string Method, object? Answer)[] answers)
    {
        var shell = Create<IShell, TestShell>();
        foreach (var (method, answer) in answers)
            ((TestShell)(object)shell).answers[method] = answer;
        return shell;
    }

    /// <summary>
    /// A method returning Task gets a completed task. A method returning Task&lt;T&gt; gets
    /// Task.FromResult&lt;T&gt; built by reflection around the stored answer, so the answer must
    /// fit T or the reflective call throws. Any other method gets null.
    /// </summary>
    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var type = method!.ReturnType;
        var answer = answers.GetValueOrDefault(method.Name);
        if (type == typeof(Task)) return Task.CompletedTask;
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>)
            ? typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()).Invoke(null, [answer])
            : null;
    }
}
