/*
 * Drives MainWindowViewModel through file workflows with a ScriptedShell standing in for every
 * dialog. Each test sets script.Answers, keyed by the IShell method name, before the command that
 * asks. It then reads what the shell was shown through script.Last and script.Calls. Helpers build
 * project files with a chosen number of walls and zip archives with given entries. Draw adds walls
 * through the tool layer as a user would, so each wall is its own undoable edit.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Xunit;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Import;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;
using ZenriZo.Tests.Start;
using AppWindow = ZenriZo.App.MainWindow;

namespace ZenriZo.Tests.Documents;

/// <summary>New, open, save, templates, settings, import and history, driven through the main
/// window's view model with the dialogs answered by the test.</summary>
public sealed class DocumentTests : IDisposable
{
    /// <summary>
    /// Each test instance gets a fresh temporary root, so backups, templates, recent projects and
    /// preferences start empty; Dispose deletes it with all its contents.
    /// </summary>
    private readonly AppPaths paths = new(Directory.CreateTempSubdirectory("zenrizo-documents-").FullName);
    private readonly IShell shell;
    private readonly ScriptedShell script;

    public DocumentTests()
    {
        (shell, script) = ScriptedShell.Create();
        // Any save-changes prompt is answered DontSave, so commands that replace the document
        // proceed without saving the current one.
        script.Answers[nameof(IShell.AskSaveChanges)] = SaveDecision.DontSave;
    }

    public void Dispose() => Directory.Delete(paths.Root, recursive: true);

    private string File(string name) => Path.Combine(paths.Root, name);

    /// <summary>
    /// Formats resource strings with the current culture, so expected messages match the ones the
    /// view model builds from the same strings.
    /// </summary>
    private static string F(string format, params object[] values) => string.Format(CultureInfo.CurrentCulture, format, values);

    /// <summary>A closed outline of <paramref name="corners"/>.Length walls.</summary>
    internal static void Draw(MainWindowViewModel window, params Point[] corners)
    {
        // The index wraps with modulo, so the last corner joins the first: four corners give four
        // walls.
        for (var i = 0; i < corners.Length; i++)
            window.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
    }

    private static readonly Point[] Room = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];

    /// <summary>
    /// The walls are parallel 3000 mm segments 1000 mm apart that never meet, so the saved plan
    /// holds exactly the requested count. The file is saved as name.zenrizo under the test root.
    /// </summary>
    private string ProjectWithWalls(string name, int walls)
    {
        var project = Project.Create(name, "Floor", "Variant", Length.Mm(2700));
        var floor = project.Floors[0];
        project = project.UpdateWalls(floor.Id, floor.ActiveVariant, graph =>
        {
            for (var i = 0; i < walls; i++)
                graph = graph.AddWall(PlanPoint.Mm(0, i * 1000), PlanPoint.Mm(3000, i * 1000),
                    new WallSpec(Length.Mm(100), WallAlignment.Center, WallMaterial.Block), Length.Mm(20), out _);
            return graph;
        });
        var path = File(name + ".zenrizo");
        ProjectFile.Save(project, path);
        return path;
    }

    /// <summary>
    /// Writes each (entry, text) pair as a UTF-8 entry of a new zip at path, and returns path so
    /// the call can be used inline.
    /// </summary>
    private static string Zip(string path, params (string Entry, string Text)[] entries)
    {
        using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (entry, text) in entries)
            using (var stream = archive.CreateEntry(entry).Open())
                stream.Write(Encoding.UTF8.GetBytes(text));
        return path;
    }

    [AvaloniaFact]
    public async Task OpeningAProjectShowsItAndEachFileErrorHasItsOwnText()
    {
        var window = new MainWindowViewModel(shell, paths);
        // The shell hands back this path when the view model asks which project to open.
        script.Answers[nameof(IShell.PickProjectToOpen)] = ProjectWithWalls("Flat", 3);

        await window.OpenCommand.ExecuteAsync(null);

        Assert.Equal(3, window.Document.Walls.Walls.Count);
        Assert.Equal($"Flat — {Strings.AppTitle}", window.Title);
        // A valid manifest with no other entries. On its own it serves the corrupted case;
        // followed by 70 000 spaces it serves the too-large case.
        var manifest = """{"format":"zenrizo-project","schemaVersion":1,"writtenBy":"x"}""";
        (string Path, string Text)[] broken =
        [
            (File("notes.zenrizo"), Strings.OpenNotAProject),
            (Zip(File("later.zenrizo"), ("manifest.json", """{"format":"zenrizo-project","schemaVersion":99,"writtenBy":"x"}""")), Strings.OpenNewerVersion),
            (Zip(File("empty.zenrizo"), ("manifest.json", manifest)), Strings.OpenCorrupted),
            (Zip(File("huge.zenrizo"), ("manifest.json", manifest + new string(' ', 70_000))), Strings.OpenTooLarge),
        ];
        // Plain text rather than a zip must produce the not-a-project message.
        System.IO.File.WriteAllText(broken[0].Path, "shopping list");
        // Each broken file shows its own error text while the project opened first stays loaded,
        // still with three walls.
        foreach (var (path, text) in broken)
        {
            await window.OpenFile(path);
            Assert.Equal(text, script.Last(nameof(IShell.ShowError))[0]);
        }
        Assert.Equal(3, window.Document.Walls.Walls.Count);
    }

    [AvaloniaFact]
    public async Task AProjectOpenedReadOnlyIsMarkedAndTakesNoEdit()
    {
        var window = new MainWindowViewModel(shell, paths);
        script.Answers[nameof(IShell.PickProjectToOpen)] = ProjectWithWalls("Shared", 2);

        // After a read-only open, Draw must leave the wall count at 2 and Save must be disabled.
        await window.OpenReadOnlyCommand.ExecuteAsync(null);
        Draw(window, Room);

        Assert.Equal($"Shared · {Strings.ReadOnlyTitle} — {Strings.AppTitle}", window.Title);
        Assert.Equal(2, window.Document.Walls.Walls.Count);
        Assert.False(window.SaveCommand.CanExecute(null));
        Assert.False(window.IsTutorialVisible);
    }

    [AvaloniaFact]
    public async Task SavingKeepsABackupOfTheFileItReplacesAndListsTheProjectAsRecent()
    {
        var window = new MainWindowViewModel(shell, paths);
        var path = File("home.zenrizo");
        script.Answers[nameof(IShell.PickProjectToSave)] = path;
        Draw(window, Room);
        // The trailing " *" in the caption marks unsaved edits.
        Assert.EndsWith(" *", window.ProjectCaption);

        // SaveAs asks for a path once and the later Save reuses it, as the single
        // PickProjectToSave call confirms.
        await window.SaveAsCommand.ExecuteAsync(null);
        window.Tools.AddWall(new(0, 1500), new(4000, 1500));
        await window.SaveCommand.ExecuteAsync(null);

        Assert.Equal("home", window.ProjectCaption);
        Assert.Equal(1, script.Calls.Count(call => call.Name == nameof(IShell.PickProjectToSave)));
        // The crossing wall splits the two side walls it meets.
        Assert.Equal(7, ProjectFile.Load(path).Floors[0].Active.Walls.Walls.Count);
        // The second save replaced the file the first one wrote, so the only backup holds the
        // four-wall version.
        var backup = Assert.Single(Directory.GetFiles(paths.Backups));
        Assert.Equal(4, ProjectFile.Load(backup).Floors[0].Active.Walls.Walls.Count);
        window.ShowStart();
        // The start view lists the saved project once, under its file name, and it still exists on
        // disk.
        Assert.Equal(("home", true), (Assert.Single(window.Recent).Name, window.Recent[0].Exists));
    }

    [AvaloniaFact]
    public async Task ARecentProjectThatIsGoneIsDroppedWithANotice()
    {
        var path = ProjectWithWalls("Old", 1);
        var window = new MainWindowViewModel(shell, paths);
        await window.OpenFile(path);
        // Deleting the file after opening leaves a recent entry pointing at nothing. Opening that
        // entry shows RecentMissing with the path and drops the entry.
        System.IO.File.Delete(path);
        window.ShowStart();

        await window.OpenRecentCommand.ExecuteAsync(window.Recent[0]);

        Assert.Equal(F(Strings.RecentMissing, path), script.Last(nameof(IShell.ShowError))[0]);
        Assert.Empty(window.Recent);
    }

    [AvaloniaFact]
    public async Task TemplatesMakeProjectsAndUserTemplatesAreKeptImportedAndShown()
    {
        var window = new MainWindowViewModel(shell, paths);
        // The three built-in templates come first, in this order; user templates follow from index
        // 3.
        Assert.Equal([Strings.TemplateStudio, Strings.TemplateOneBedroom, Strings.TemplateTwoBedrooms],
            window.Templates.Select(template => template.Name));

        window.SelectedTemplate = window.Templates[2];
        await window.CreateFromTemplateCommand.ExecuteAsync(null);
        // Two bedrooms: the outline, the corner room and two partitions.
        Assert.Equal(Strings.TemplateTwoBedrooms, window.Document.Project.Name);
        Assert.Equal(4, window.Document.Plan.Rooms.Count);
        // A project made from a template starts dirty, so it is not treated as already saved.
        Assert.True(window.Document.IsDirty);

        script.Answers[nameof(IShell.AskText)] = "Mine";
        await window.SaveTemplateCommand.ExecuteAsync(null);
        script.Answers[nameof(IShell.PickTemplateToOpen)] = ProjectWithWalls("Imported", 2);
        await window.ImportTemplateCommand.ExecuteAsync(null);
        // The saved and the imported templates both follow the built-ins; Order makes the check
        // independent of their listed order.
        Assert.Equal(["Imported", "Mine"], window.Templates.Skip(3).Select(template => template.Name).Order());

        window.SelectedTemplate = window.Templates.Single(template => template.Name == "Mine");
        await window.CreateFromTemplateCommand.ExecuteAsync(null);
        // A project made from the saved template has the four rooms of the two-bedroom plan it
        // came from.
        Assert.Equal(4, window.Document.Plan.Rooms.Count);
        // The folder command passes paths.Templates to the shell rather than opening anything
        // itself.
        window.OpenTemplatesFolderCommand.Execute(null);
        Assert.Equal(paths.Templates, script.Last(nameof(IShell.OpenFolder))[0]);

        // A blank name is refused: no template is kept.
        script.Answers[nameof(IShell.AskText)] = " ";
        await window.SaveTemplateCommand.ExecuteAsync(null);
        Assert.Equal(Strings.TemplateFailed, script.Last(nameof(IShell.ShowError))[0]);
        // Three built-ins plus the two user templates: the blank name added none.
        Assert.Equal(5, window.Templates.Count);
    }

    [AvaloniaFact]
    public async Task ASettingsBundleCarriesProjectSettingsAndPreferencesIntoAnotherProject()
    {
        var window = new MainWindowViewModel(shell, paths);
        // Apply with a label makes the scale change an undoable project edit; the theme goes
        // through Preferences instead.
        window.Document.Apply(window.Document.Project with
        {
            Settings = window.Document.Project.Settings with { DrawingScale = 100 },
        }, "scale");
        window.Preferences.Apply(window.Preferences.Configuration with { Theme = UiTheme.Dark });
        var bundle = File("mine.rfsettings");
        script.Answers[nameof(IShell.PickSettingsToSave)] = bundle;
        await window.ExportSettingsCommand.ExecuteAsync(null);
        Assert.Equal(Strings.SettingsExported, script.Last(nameof(IShell.ShowInfo))[0]);

        // A second view model on a different root, so the imported values can only come from the
        // bundle.
        var other = new MainWindowViewModel(shell, new AppPaths(File("other")));
        script.Answers[nameof(IShell.PickSettingsToOpen)] = bundle;
        // True answers the import's confirmation so the settings are applied.
        script.Answers[nameof(IShell.AskYesNo)] = true;
        await other.ImportSettingsCommand.ExecuteAsync(null);

        Assert.Equal((100, UiTheme.Dark), (other.Document.Project.Settings.DrawingScale, other.Preferences.Configuration.Theme));
        // The import is one undoable project edit: a single undo returns DrawingScale to 50, the
        // new project's starting value.
        other.UndoCommand.Execute(null);
        Assert.Equal(50, other.Document.Project.Settings.DrawingScale);

        // A file that is no bundle changes nothing.
        script.Answers[nameof(IShell.PickSettingsToOpen)] = File("notes.rfsettings");
        // "{}" parses as JSON but is no bundle, so import reports SettingsFailed and the scale
        // stays 50.
        System.IO.File.WriteAllText(File("notes.rfsettings"), "{}");
        await other.ImportSettingsCommand.ExecuteAsync(null);
        Assert.Equal(Strings.SettingsFailed, script.Last(nameof(IShell.ShowError))[0]);
        Assert.Equal(50, other.Document.Project.Settings.DrawingScale);
    }

    [AvaloniaFact]
    public async Task ARemplannerPlanIsImportedOnceItsSummaryIsAccepted()
    {
        var window = new MainWindowViewModel(shell, paths);
        var plan = Zip(File("flat.plan"), (ReMappNativeReader.PlanEntry, """
            { "version": 1, "name": "Bought flat",
              "walls": [ { "id": "a", "start": [0, 0], "end": [5000, 0], "thickness": 200 },
                         { "id": "b", "start": [5000, 0], "end": [5000, 4000], "thickness": 200 },
                         { "id": "c", "start": [5000, 4000], "end": [0, 4000], "thickness": 200 },
                         { "id": "d", "start": [0, 4000], "end": [0, 0], "thickness": 200 } ],
              "rooms": [ { "point": [2500, 2000], "name": "Hall" } ], "stairs": [ {} ] }
            """));
        script.Answers[nameof(IShell.PickPlanToImport)] = plan;
        // The first import's summary is declined, so nothing is loaded; the second run accepts it.
        script.Answers[nameof(IShell.AskYesNo)] = false;

        await window.ImportRemplannerCommand.ExecuteAsync(null);
        Assert.Empty(window.Document.Walls.Walls);
        script.Answers[nameof(IShell.AskYesNo)] = true;
        await window.ImportRemplannerCommand.ExecuteAsync(null);

        // AskYesNo's second argument carries the summary text.
        var summary = (string)script.Last(nameof(IShell.AskYesNo))[1]!;
        // The counts 4, 0, 1, 0, 0 match four walls and one room with nothing else placed; the
        // single stair is listed last as skipped.
        Assert.StartsWith(F(Strings.ImportDone, 4, 0, 1, 0, 0), summary);
        Assert.EndsWith("• stairs — 1", summary);
        Assert.Equal(("Bought flat", 4, "Hall"), (window.Document.Project.Name, window.Document.Walls.Walls.Count,
            window.Document.Plan.Rooms.Values.Single().Name));
        // The imported plan counts as unsaved, like a template-made project.
        Assert.True(window.Document.IsDirty);

        // A project file is a zip but not a plan archive, so import fails with ImportFailed and
        // the plan already imported stays.
        script.Answers[nameof(IShell.PickPlanToImport)] = ProjectWithWalls("NotAPlan", 1);
        await window.ImportRemplannerCommand.ExecuteAsync(null);
        Assert.StartsWith(F(Strings.ImportFailed, ""), (string)script.Last(nameof(IShell.ShowError))[0]!);
        Assert.Equal("Bought flat", window.Document.Project.Name);
    }

    [AvaloniaFact]
    public async Task TheProjectCardRenamesTheProjectInOneStepAndRefusesAYearThatIsNoNumber()
    {
        // The real window is shown; the card dialog is then found and filled in through its
        // controls. The command's task is awaited only after the second Save, since it runs until
        // the dialog closes.
        var window = TestWindow.Open(paths);
        var shown = window.ViewModel.OpenProjectCardCommand.ExecuteAsync(null);
        var card = WindowTests.Dialog<ProjectCardWindow>(window);
        var boxes = WindowTests.All<TextBox>(card).ToArray();
        boxes[0].Text = "Dacha";
        // The third box holds the year, as the final 1975 check shows; "19x0" is not a number.
        boxes[2].Text = "19x0";
        // Index 2 of the house-type list is HouseType.Brick, as the final assertion checks.
        WindowTests.All<ComboBox>(card).Single().SelectedIndex = 2;

        WindowTests.Press(card, Strings.Save);
        // The first Save is refused: an error line naming the bad text is shown and the project
        // name is still the default.
        Assert.Contains(WindowTests.All<TextBlock>(card), block => block.Text == F(Strings.InvalidInput, "19x0") && block.IsVisible);
        Assert.Equal(Strings.DefaultProjectName, window.ViewModel.Document.Project.Name);
        boxes[2].Text = "1975";
        WindowTests.Press(card, Strings.Save);
        await shown;

        var project = window.ViewModel.Document.Project;
        Assert.Equal(("Dacha", 1975, HouseType.Brick), (project.Name, project.Card.YearBuilt, project.Card.HouseType));
        // All card fields change in one undo step named UndoCard.
        Assert.Equal(F(Strings.UndoNamed, Strings.UndoCard), window.ViewModel.UndoHint);
        Assert.StartsWith("Dacha * — ", window.Title);
    }

    [AvaloniaFact]
    public void UndoAndRedoStepThroughTheEditsAndTheStatusLineSaysSo()
    {
        var window = new MainWindowViewModel(shell, paths);
        Draw(window, Room);
        // Each of the four walls is its own undo step named UndoAddWall.
        Assert.Equal(F(Strings.UndoNamed, Strings.UndoAddWall), window.UndoHint);

        // Two undos leave two of the four walls, and one redo brings back the third.
        window.UndoCommand.Execute(null);
        window.UndoCommand.Execute(null);
        Assert.Equal(2, window.Document.Walls.Walls.Count);
        Assert.EndsWith(F(Strings.UndoneNotice, Strings.UndoAddWall), window.StatusText);
        window.RedoCommand.Execute(null);
        Assert.Equal(3, window.Document.Walls.Walls.Count);
        Assert.EndsWith(F(Strings.RedoneNotice, Strings.UndoAddWall), window.StatusText);

        // A new edit clears the notice and the redo step.
        window.Tools.AddWall(new(0, 1500), new(4000, 1500));
        Assert.DoesNotContain(F(Strings.RedoneNotice, Strings.UndoAddWall), window.StatusText);
        Assert.False(window.RedoCommand.CanExecute(null));
    }

    [AvaloniaFact]
    public void CtrlZAndCtrlYUndoAndRedoWithoutOpeningTheEditMenu()
    {
        var window = TestWindow.Open(paths);
        Draw(window.ViewModel, Room);

        // The key gestures reach the view model from the window: Ctrl+Z takes four walls to three
        // and Ctrl+Y restores the fourth.
        window.KeyPress(Key.Z, RawInputModifiers.Control, PhysicalKey.Z, "z");
        Assert.Equal(3, window.ViewModel.Document.Walls.Walls.Count);
        window.KeyPress(Key.Y, RawInputModifiers.Control, PhysicalKey.Y, "y");
        Assert.Equal(4, window.ViewModel.Document.Walls.Walls.Count);
    }
}
