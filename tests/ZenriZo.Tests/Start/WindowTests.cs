/*
 * Opens real main windows on the headless Avalonia platform and checks what the window and its
 * dialogs actually show. Small helpers walk the logical tree: Dialog finds the last owned window
 * of a type, Press clicks a labelled button through its automation peer and then runs the
 * dispatcher's queued jobs, and Shows looks for a text that is visible along its whole ancestor
 * chain. Tests that open a dialog start its command without awaiting it, act on the dialog, close
 * it and only then await the command.
 */
using System.Globalization;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using PkUtils.Platform.Localization;
using Xunit;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.Tests.Documents;
using AppWindow = ZenriZo.App.MainWindow;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Start;

/// <summary>The jobs whose result is what the window and its dialogs show.</summary>
public sealed class WindowTests : IDisposable
{
    private readonly AppPaths paths = new(Directory.CreateTempSubdirectory("zenrizo-window-").FullName);

    public void Dispose() => Directory.Delete(paths.Root, recursive: true);

    private AppWindow Open() => TestWindow.Open(paths);

    /// <summary>The dialog of type <typeparamref name="T"/> the window shows last.</summary>
    internal static T Dialog<T>(Window owner) where T : Window => owner.OwnedWindows.OfType<T>().Last();

    internal static IEnumerable<T> All<T>(ILogical root) => root.GetLogicalDescendants().OfType<T>();

    /// <summary>Clicks the button labelled <paramref name="label"/>, as a user does.</summary>
    internal static void Press(ILogical root, string label)
    {
        // Takes the first button whose content equals the label and invokes it as a click would;
        // running the dispatcher's jobs afterwards lets the click's effects show before the caller
        // checks them.
        var button = All<Button>(root).First(item => Equals(item.Content, label));
        ((IInvokeProvider)ControlAutomationPeer.CreatePeerForElement(button)).Invoke();
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// A control counts as visible only if it and every logical ancestor have IsVisible set.
    /// </summary>
    private static bool Visible(Control control) =>
        control.GetSelfAndLogicalAncestors().OfType<Control>().All(item => item.IsVisible);

    private static bool Shows(ILogical root, string text) =>
        All<TextBlock>(root).Any(block => block.Text == text && Visible(block));

    [AvaloniaFact]
    public async Task TheLicenceWindowSaysTheLicenceServerRefusesTheKey()
    {
        var window = Open();
        var shown = window.ViewModel.ShowLicenseCommand.ExecuteAsync(null);
        var licence = Dialog<LicenseWindow>(window);
        Assert.True(Shows(licence, Strings.LicenseInvalid));

        All<TextBox>(licence).Single().Text = "ZRZ-1234-5678-9012";
        Press(licence, Strings.LicenseActivate);
        // Waits for the activation to finish, then runs the dispatcher jobs so the resulting error
        // text shows.
        await ((LicenseViewModel)licence.DataContext!).ActivateCommand.ExecutionTask!;
        Dispatcher.UIThread.RunJobs();

        var machine = LicenseKeeper.ForThisComputer(paths).Machine;
        // Without a connection the expected text is LicenseNoConnection, unless Machine cannot
        // tell computers apart, in which case it is LicenseUnknownComputer.
        Assert.True(Shows(licence, machine.CanTellApart ? Strings.LicenseNoConnection : Strings.LicenseUnknownComputer));
        Assert.False(File.Exists(paths.License));
        Press(licence, Strings.Close);
        await shown;
    }

    [AvaloniaFact]
    public async Task ARecoveredErrorIsMarkedAndTheMarkOpensAProblemReport()
    {
        var window = Open();
        // Calls the canvas's error handler directly with an exception and a context text, as a
        // failed pointer move would.
        window.GetControl<CanvasControl>("Canvas").ErrorHandler!(new InvalidOperationException("lost"), "Canvas pointer move");
        Dispatcher.UIThread.RunJobs();

        Press(window, Strings.RecoveredErrorReport);
        var report = Dialog<ProblemReportWindow>(window);

        Assert.True(Shows(report, Strings.ReportHeading));
        Assert.StartsWith("ZenriZo ", All<TextBox>(report).Single().Text);
        Press(report, Strings.Close);
        await Task.Yield();
    }

    [AvaloniaFact]
    public void TheStartOverviewCoversTheWorkspaceUntilANewProjectIsBegun()
    {
        var window = Open();
        window.ViewModel.ShowStart();
        // Before a project is begun, the overview shows its empty recent list and the sheet tabs
        // are hidden.
        Assert.True(Shows(window, Strings.StartNoRecent));
        Assert.False(Visible(window.GetControl<ListBox>("SheetTabs")));

        Press(window, Strings.StartNew);

        Assert.False(Shows(window, Strings.StartNoRecent));
        Assert.True(Visible(window.GetControl<ListBox>("SheetTabs")));
        Assert.True(Shows(window, string.Format(CultureInfo.CurrentCulture, Strings.TutorialHeading, 1, 8)));
    }

    [AvaloniaFact]
    public void TheTitleMarksUnsavedChangesAndTheStatusLineCountsTheWalls()
    {
        var window = Open();
        // The status text must start with the formatted wall count 3 followed by " · ".
        DocumentTests.Draw(window.ViewModel, new(0, 0), new(3000, 0), new(3000, 3000));

        // The title is the project name, a " * " mark for unsaved changes, an em dash and the app
        // title.
        Assert.Equal($"{Strings.DefaultProjectName} * — {Strings.AppTitle}", window.Title);
        Assert.StartsWith(string.Format(CultureInfo.CurrentCulture, Strings.StatusWalls, 3) + " · ",
            All<TextBlock>(window).Single(block => block.Text == window.ViewModel.StatusText).Text);
    }

    [AvaloniaFact]
    public async Task PreferencesChangeTheThemeTheScaleAndTheHandlesAtOnce()
    {
        var window = Open();
        var shown = window.ViewModel.OpenPreferencesCommand.ExecuteAsync(null);
        var dialog = window.OwnedWindows.Last();
        var boxes = All<ComboBox>(dialog).ToArray();
        try
        {
            // The first combo box sets the theme and the second the scale: index 2 gives Dark and
            // 150 percent, and the last check box turns on large handles.
            boxes[0].SelectedIndex = 2;
            boxes[1].SelectedIndex = 2;
            All<CheckBox>(dialog).Last().IsChecked = true;

            Assert.Equal(ThemeVariant.Dark, Avalonia.Application.Current!.RequestedThemeVariant);
            var scale = Assert.IsType<ScaleTransform>(All<LayoutTransformControl>(window).Single().LayoutTransform);
            Assert.Equal(1.5, scale.ScaleX);
            Assert.True(window.GetControl<CanvasControl>("Canvas").LargeHandles);
            // All three choices are already written to the preferences file while the dialog is
            // still open.
            Assert.Equal((UiTheme.Dark, 150, true), UiPreferenceFile.Load(paths.Preferences) is var kept
                ? (kept.Theme, kept.ScalePercent, kept.LargeHandles) : default);
        }
        finally
        {
            // The theme is set on the shared Application, so the defaults are restored even when
            // an assertion fails.
            window.ViewModel.Preferences.Apply(new UiPreferences());
        }
        dialog.Close();
        await shown;
    }

    [AvaloniaFact]
    public async Task TheLanguageMenuAsksToRestartAndAChangedProjectMayStillBeKept()
    {
        var window = Open();
        window.ViewModel.Tools.AddWall(new(0, 0), new(3000, 0));
        // The language submenu is the last item of the Help menu.
        var languages = (MenuItem)window.GetControl<MenuItem>("HelpMenu").Items[^1]!;

        languages.Items.OfType<MenuItem>().First(item => (string?)item.Header == "Русский")
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(MenuItem.ClickEvent));
        var question = Dialog<MessageDialog>(window);
        Assert.Equal(PkUtils.UI.Resources.Strings.LanguageRestartTitle, question.Title);
        // Yes accepts the restart; because a wall was added, an unsaved-changes question follows,
        // and Cancel answers it.
        Press(question, Strings.Yes);
        await Task.Yield();
        var unsaved = Dialog<MessageDialog>(window);
        Assert.Equal(Strings.UnsavedTitle, unsaved.Title);
        Press(unsaved, Strings.Cancel);
        await Task.Yield();

        // Even after the cancel, "ru" is written as the language preference, while the window
        // stays open and keeps its wall.
        Assert.Equal("ru", LanguagePreference.Read(paths.Root));
        Assert.True(window.IsVisible);
        Assert.Single(window.ViewModel.Document.Walls.Walls);
    }
}
