/*
 * Drives the main window view model through start-up and shutdown jobs without a real window. A
 * ScriptedShell stands in for every dialog: the test sets answers by method name and then reads
 * the recorded calls and their arguments. Each test uses its own temporary AppPaths, so recovery
 * copies, preferences, licence files and reports written by one test never reach another.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Headless.XUnit;
using Xunit;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.Tests.Documents;

namespace ZenriZo.Tests.Start;

/// <summary>Recovery, updates, closing, the start overview, the tutorial and the help jobs, driven
/// through the main window's view model with the dialogs answered by the test.</summary>
public sealed class StartTests : IDisposable
{
    private readonly AppPaths paths = new(Directory.CreateTempSubdirectory("zenrizo-start-").FullName);
    private readonly IShell shell;
    private readonly ScriptedShell script;

    /// <summary>
    /// The shell is what the view models call; the script holds the answers given and the calls
    /// received by method name.
    /// </summary>
    public StartTests() => (shell, script) = ScriptedShell.Create();

    public void Dispose() => Directory.Delete(paths.Root, recursive: true);

    /// <summary>
    /// A 4000 by 3000 rectangle; drawing it yields the four walls counted below.
    /// </summary>
    private static readonly Point[] Room = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];

    [AvaloniaFact]
    public async Task AnAutosavedDocumentIsOfferedAtTheNextStartAndRestoredUnsaved()
    {
        // This view model is never closed, so its autosave stays behind as a crash would leave it.
        var crashed = new MainWindowViewModel(shell, paths);
        DocumentTests.Draw(crashed, Room);
        crashed.Autosave();

        var next = new MainWindowViewModel(shell, paths);
        script.Answers[nameof(IShell.AskRestore)] = true;
        await next.OfferRecovery();

        // Restored with all four walls, no file path and marked dirty, so the user must still save
        // it.
        Assert.Equal((4, null, true), (next.Document.Walls.Walls.Count, next.Document.FilePath, next.Document.IsDirty));
        // The first argument passed to AskRestore is a DateTime.
        Assert.IsType<DateTime>(script.Last(nameof(IShell.AskRestore))[0]);
        // The copy is taken: a third start has nothing to offer.
        script.Calls.Clear();
        await new MainWindowViewModel(shell, paths).OfferRecovery();
        Assert.DoesNotContain(script.Calls, call => call.Name == nameof(IShell.AskRestore));
    }

    [AvaloniaFact]
    public async Task AnActivationRequestCarriesTheKeyAndALicenceFileNotSignedByTheServiceIsRefused()
    {
        var window = new MainWindowViewModel(shell, paths);
        await window.ShowLicenseCommand.ExecuteAsync(null);
        var licence = Assert.IsType<LicenseViewModel>(script.Last(nameof(IShell.ShowLicense))[0]);
        // Saving a request with no key sets LicenseEnterKey as the error.
        await licence.SaveRequestCommand.ExecuteAsync(null);
        Assert.Equal(Strings.LicenseEnterKey, licence.Error);

        var request = Path.Combine(paths.Root, "request.json");
        script.Answers[nameof(IShell.PickLicenseRequestToSave)] = request;
        // The surrounding spaces are trimmed, as the key read back from the saved request shows.
        licence.KeyText = " ZRZ-1234 ";
        await licence.SaveRequestCommand.ExecuteAsync(null);
        // The expected outcome depends on whether this computer's Machine can tell computers
        // apart: only then is a request written.
        if (LicenseKeeper.ForThisComputer(paths).Machine.CanTellApart)
        {
            Assert.Equal("ZRZ-1234", JsonNode.Parse(File.ReadAllText(request))!["key"]!.GetValue<string>());
            Assert.Equal(Strings.LicenseRequestSaved, script.Last(nameof(IShell.ShowInfo))[0]);
        }
        else Assert.Equal(Strings.LicenseUnknownComputer, licence.Error);

        var foreign = Path.Combine(paths.Root, "foreign.lic");
        // A file shaped like a licence whose signature the service did not make; importing it must
        // fail without writing paths.License.
        File.WriteAllText(foreign, """{"token":"e30=","signature":"AAAA"}""");
        script.Answers[nameof(IShell.PickLicenseFileToOpen)] = foreign;
        await licence.ImportLicenseCommand.ExecuteAsync(null);
        Assert.Equal((Strings.LicenseBadFile, false), (licence.Error, licence.IsLicensed));
        Assert.False(File.Exists(paths.License));
    }

    [AvaloniaFact]
    public async Task TheUpdateServerIsOfflineTheQuietCheckSaysNothingAndTheAskedOneSaysSo()
    {
        var window = new MainWindowViewModel(shell, paths);

        // The quiet check and the asked check both meet no connection: only the asked one reports
        // it as an error, neither sets a notice, and nothing shows info or restarts.
        window.LookForUpdateQuietly();
        await window.CheckForUpdatesCommand.ExecuteAsync(null);

        Assert.Null(window.UpdateNotice);
        Assert.Equal([Strings.UpdatesNoConnection], script.All(nameof(IShell.ShowError)));
        Assert.DoesNotContain(script.Calls, call => call.Name is nameof(IShell.ShowInfo) or nameof(IShell.Restart));
    }

    [AvaloniaFact]
    public async Task ClosingAChangedProjectAsksToSaveAndCancelKeepsItOpen()
    {
        var window = new MainWindowViewModel(shell, paths);
        // An untouched window closes without asking.
        Assert.True(await window.CanClose());
        DocumentTests.Draw(window, Room);
        // Autosaving here leaves a recovery copy that OnClosed must remove at the end.
        window.Autosave();

        // Cancel keeps the window open, DontSave lets it close, and Save first asks for a path and
        // writes the project there.
        script.Answers[nameof(IShell.AskSaveChanges)] = SaveDecision.Cancel;
        Assert.False(await window.CanClose());
        script.Answers[nameof(IShell.AskSaveChanges)] = SaveDecision.DontSave;
        Assert.True(await window.CanClose());
        script.Answers[nameof(IShell.AskSaveChanges)] = SaveDecision.Save;
        var path = Path.Combine(paths.Root, "flat.zenrizo");
        script.Answers[nameof(IShell.PickProjectToSave)] = path;
        Assert.True(await window.CanClose());

        // The question names the project by its default name, since it was never saved under a
        // path before.
        Assert.Equal(Strings.DefaultProjectName, script.Last(nameof(IShell.AskSaveChanges))[0]);
        Assert.True(File.Exists(path));
        // Closing drops the recovery copy.
        window.OnClosed();
        Assert.Empty(Directory.GetFiles(paths.Recovery));
    }

    [AvaloniaFact]
    public void TheTutorialWaitsForEachStepAndKeepsItsStepInThePreferences()
    {
        var window = new MainWindowViewModel(shell, paths);
        // Showing the start overview and then beginning a new project hides the overview and opens
        // the tutorial at its first step, waiting for a room.
        window.ShowStart();
        window.BeginNewProjectCommand.Execute(null);
        Assert.Equal((false, true), (window.IsStartVisible, window.IsTutorialVisible));
        Assert.Equal((Strings.TutorialRoom, Strings.TutorialWaiting), (window.TutorialText, window.TutorialState));
        Assert.False(window.TutorialNextCommand.CanExecute(null));

        DocumentTests.Draw(window, Room);
        Assert.Equal(Strings.TutorialReady, window.TutorialState);
        window.TutorialNextCommand.Execute(null);
        // Advancing stores step 1 in the preferences file at once.
        Assert.Equal((1, Strings.TutorialName), (UiPreferenceFile.Load(paths.Preferences).TutorialStep, window.TutorialText));
        // Going back to step 0 and forward again returns to step 1, and the next advance is
        // refused there.
        window.TutorialPreviousCommand.Execute(null);
        window.TutorialNextCommand.Execute(null);
        window.TutorialNextCommand.Execute(null);
        // The room has no name yet, so the second step holds.
        Assert.Equal(1, window.TutorialStep);

        // Jumps straight to step 4 through the preferences; that step's action switches to the
        // estimate sheet, which lets the tutorial advance.
        window.Preferences.Apply(window.Preferences.Configuration with { TutorialStep = 4 });
        window.TutorialActionCommand.Execute(null);
        Assert.True(window.IsEstimateSheet);
        Assert.True(window.TutorialCanAdvance);

        // Skipping marks the tutorial completed, so a later new project does not open it, while
        // OpenTutorial still restarts it at step 1 of 8.
        window.SkipTutorialCommand.Execute(null);
        Assert.True(UiPreferenceFile.Load(paths.Preferences).TutorialCompleted);
        var later = new MainWindowViewModel(shell, paths);
        later.BeginNewProjectCommand.Execute(null);
        Assert.False(later.IsTutorialVisible);
        later.OpenTutorialCommand.Execute(null);
        Assert.Equal((true, string.Format(CultureInfo.CurrentCulture, Strings.TutorialHeading, 1, 8)),
            (later.IsTutorialVisible, later.TutorialHeading));
    }

    [AvaloniaFact]
    public async Task AProblemReportIsSavedCopiedAndSentToSupportAndTheLogsFolderOpens()
    {
        var window = new MainWindowViewModel(shell, paths);
        var saved = Path.Combine(paths.Root, "report.txt");
        // The save dialog is answered in advance with this path.
        script.Answers[nameof(IShell.PickReportToSave)] = saved;

        await window.ReportProblemCommand.ExecuteAsync(null);
        var report = Assert.IsType<ProblemReportViewModel>(script.Last(nameof(IShell.ShowProblemReport))[0]);
        await report.SaveCommand.ExecuteAsync(null);
        Assert.Equal(Strings.ReportSaved, report.Notice);
        await report.CopyCommand.ExecuteAsync(null);
        // WriteInMaxCommand leads to the OpenLink call with ProductIdentity.Support checked below.
        report.WriteInMaxCommand.Execute(null);
        window.OpenLogsCommand.Execute(null);

        Assert.Equal(Strings.ReportHeading, report.Heading);
        // The report text begins with "ZenriZo ", and the saved file and the copied text must
        // equal it exactly.
        Assert.StartsWith("ZenriZo ", report.Text);
        Assert.Equal(report.Text, File.ReadAllText(saved));
        Assert.Equal(report.Text, script.Last(nameof(IShell.CopyText))[0]);
        Assert.Equal(ProductIdentity.Support, script.Last(nameof(IShell.OpenLink))[0]);
        Assert.Equal(paths.Logs, script.Last(nameof(IShell.OpenFolder))[0]);
    }
}
