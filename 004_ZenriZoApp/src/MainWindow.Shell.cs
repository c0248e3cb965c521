using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ForgeCanvas.Editing;
using ForgeCanvas.Tools;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.VisualTree;
using PkUtils.Platform.Updates;
using PkUtils.UI;
using PkUtils.UI.Localization;

namespace ZenriZo.App;

/// <summary>
/// The one window you work in — all you see is the plan and the tools; labels
/// and menus occupy no more room than they need. The chrome menu
/// carries everything that is not a day-to-day action, and the ribbon hides
/// tools that do not fit.
/// </summary>
public partial class MainWindow : Window, IShell
{
    private static readonly FilePickerFileType PriceListFileType = new(Strings.PriceListFileType)
    {
        Patterns = ["*.csv"],
    };

    private static readonly FilePickerFileType ProjectFileType = new(Strings.FileTypeName)
    {
        Patterns = ["*.zenrizo"],
    };

    private static readonly FilePickerFileType RemplannerFileType = new(Strings.FileTypeRemplanner)
    {
        Patterns = ["*.plan"],
    };

    public async Task<string?> PickPngToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName + ".png",
            DefaultExtension = ".png",
            FileTypeChoices =
            [
                new FilePickerFileType(Strings.PngFileType)
                {
                    Patterns = ["*.png"],
                },
            ],
        });
        // Null when the user cancels, and also when the chosen item has no local path.
        return file?.TryGetLocalPath();
    }

    public async Task<string?> PickWorkbookToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName + ".xlsx",
            DefaultExtension = ".xlsx",
            FileTypeChoices =
            [
                new FilePickerFileType(Strings.WorkbookFileType)
                {
                    Patterns = ["*.xlsx"],
                },
            ],
        });
        return file?.TryGetLocalPath();
    }

    public Task ShowProjectCard(ProjectCardViewModel card) =>
        ProjectCardWindow.Show(this, card);

    public Task ShowAbout() => new AboutWindow().ShowDialog(this);

    public Task<bool> AskYesNo(string title, string question) =>
        MessageDialog.Ask(
            this,
            title,
            question,
            [(Strings.Yes, true), (Strings.No, false)],
            false);

    public Task ShowLicense(LicenseViewModel license) =>
        LicenseWindow.Show(this, license);

    public async Task<string?> PickLicenseRequestToSave()
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = "zenrizo-activation.json",
            DefaultExtension = ".json",
            FileTypeChoices =
            [
                new FilePickerFileType(Strings.LicenseFileType)
                {
                    Patterns = ["*.json"],
                },
            ],
        });
        return file?.TryGetLocalPath();
    }

    public async Task<string?> PickLicenseFileToOpen()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType(Strings.LicenseFileType)
                {
                    Patterns = ["*.json", "*.lic"],
                },
            ],
        });
        // A cancelled picker returns no files, which gives null here.
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    public void Restart(string executable)
    {
        // Hand the relaunch to the updater, which waits for this process to
        // exit, applies the staged files, and starts the executable it was
        // given — the one this process launched, so the new language holds
        // whichever way ZenriZo was started.
        ProgramUpdater.Start(executable);
        // Shutdown runs only under the classic desktop lifetime. Any other lifetime keeps this
        // process running after the updater starts.
        if (Application.Current?.ApplicationLifetime
            is IClassicDesktopStyleApplicationLifetime lifetime)
            lifetime.Shutdown();
    }

    /// <summary>
    /// Chrome interface language is applied on rebuild. When software restart is available,
    /// ZenriZo can relaunch itself instead of asking the user to close it manually.
    /// </summary>
    private async Task OfferLanguageRestartAsync()
    {
        var restart = await AskYesNo(
            PkUtils.UI.Resources.Strings.LanguageRestartTitle,
            PkUtils.UI.Resources.Strings.LanguageRestartQuestion);
        // CanClose is asked only once the user has agreed to restart. Declining either question
        // leaves the app running.
        if (restart)
            restart = await viewModel.CanClose();
        if (!restart)
            return;

        // Without a process path there is nothing to relaunch, so the app stays open.
        var executable = Environment.ProcessPath;
        if (executable is null)
            return;
        closeConfirmed = true; // the restart discharges the close request
        autosave.Stop();
        viewModel.OnClosed();
        Restart(executable);
    }

    public Task ShowProblemReport(ProblemReportViewModel report) =>
        ProblemReportWindow.Show(this, report);

    public async Task<string?> PickReportToSave()
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = "zenrizo-report.txt",
            DefaultExtension = ".txt",
            FileTypeChoices =
            [
                new FilePickerFileType(Strings.ReportFileType)
                {
                    Patterns = ["*.txt"],
                },
            ],
        });
        return file?.TryGetLocalPath();
    }

    public async Task CopyText(string text)
    {
        // Without a clipboard the text is dropped and no error is raised.
        if (Clipboard is { } clipboard)
            await clipboard.SetTextAsync(text);
    }

    public void OpenLink(Uri address) =>
        AboutWindow.OpenWithSystem(address.ToString());

    public void OpenFolder(string path)
    {
        // The folder is created first so the system has something to open. An existing folder is
        // left as it is.
        Directory.CreateDirectory(path);
        AboutWindow.OpenWithSystem(path);
    }

    public Task ShowAlbum(AlbumViewModel album)
    {
        var window = new AlbumWindow { DataContext = album };
        return window.ShowDialog(this);
    }


    public Task ShowPreferences(PreferencesViewModel preferences)
    {
        var window = new Window
        {
            Title = Strings.PreferencesTitle,
            Width = 540,
            Height = 540,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = new Controls.PreferencesPanel { DataContext = preferences },
        };
        return window.ShowDialog(this);
    }

    public Task ShowInfo(string message) =>
        MessageDialog.Ask(
            this,
            Strings.AppTitle,
            message,
            [(Strings.Ok, true)],
            true);

    public Task ShowError(string message) =>
        MessageDialog.Ask(
            this,
            Strings.ErrorTitle,
            message,
            [(Strings.Ok, true)],
            true);

    protected override async void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        // The second pass, started by Close() after confirmation or after a language restart, must
        // go through without asking again.
        if (closeConfirmed)
            return;

        // Cancel first: this handler is async void, so the window has finished its closing check
        // before CanClose returns. A confirmed close is started again with Close() below.
        e.Cancel = true;
        if (!await viewModel.CanClose())
            return;
        // Set before Close() so the re-entered OnClosing returns at the check above.
        closeConfirmed = true;
        autosave.Stop();
        viewModel.OnClosed();
        Close();
    }

    private void OnViewModelChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MainWindowViewModel.EditHandler)
            || e.PropertyName == nameof(MainWindowViewModel.IsElevationView))
        {
            // The edit handler and the tool follow one rule: no editing in the elevation view or
            // when CanEdit is false. OnToolsChanged repeats the tool half of it, so both places
            // must change together.
            Canvas.EditHandler = (viewModel.IsElevationView || !viewModel.CanEdit)
                ? null
                : viewModel.EditHandler;
            Canvas.Tool = viewModel.IsElevationView || !viewModel.CanEdit
                ? null
                : viewModel.Tools.ActiveTool ?? Canvas.Tool as SelectTool ?? new SelectTool();
        }
        else if (e.PropertyName == nameof(MainWindowViewModel.Document))
            Canvas.ZoomToExtents();
    }

    /// <summary>
    /// Applies end-user Preferences to the interface that reacts immediately:
    /// theme, touch navigation, large handles and the panel fit.
    /// </summary>
    private void ApplyUiPreferences()
    {
        if (Application.Current is { } application)
            application.RequestedThemeVariant = viewModel.Preferences.Configuration.Theme switch
            {
                UiTheme.Light => ThemeVariant.Light,
                UiTheme.Dark => ThemeVariant.Dark,
                _ => ThemeVariant.Default,
            };
        Canvas.TouchNavigationEnabled = viewModel.Preferences.TouchNavigation;
        Canvas.LargeHandles = viewModel.Preferences.LargeHandles;
        // Redraws the overlay so a change to the handle size shows at once.
        Canvas.InvalidateOverlay();
        FitWorkspacePanels();
    }

    /// <summary>
    /// Installs an edit in flight in a Preferences numeric field — it may
    /// change its layout — before the scale reflow sizes the view.
    /// </summary>
    private void CommitFocusedField()
    {
        // Taking focus from the field ends its edit, so the typed value reaches the preferences
        // before layout uses it.
        if (this.GetVisualDescendants().OfType<TextBox>().FirstOrDefault(
                box => box.IsFocused) is not null)
            Focus(); // the window takes the focus from the field
    }

    /// <summary>
    /// Fits the side panels' widths — the explicit widths the workspace split
    /// gave them — to the logical client width, after the split move.
    /// </summary>
    private void FitWorkspacePanels()
    {
        // ClientSize.Width is zero before the first layout, so the window width stands in.
        // Dividing by the interface scale gives logical units: 1920 at scale 1.5 fits the panels
        // to 1280.
        var width = (ClientSize.Width > 0 ? ClientSize.Width : Width)
                    / viewModel.Preferences.InterfaceScale;
        // Written as !(width > 0) so that NaN fails along with zero and negative widths.
        if (!(width > 0))
            return;
        // Both panels fit from the same previous width. fittedWidth moves on only after both have
        // used it.
        inspectorFit.Fit(fittedWidth, width);
        navigationFit.Fit(fittedWidth, width);
        fittedWidth = width;
    }

    private void OnToolsChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SurveyToolsViewModel.ActiveTool))
        {
            Canvas.Tool = viewModel.IsElevationView || !viewModel.CanEdit
                ? null
                : viewModel.Tools.ActiveTool ?? Canvas.Tool as SelectTool ?? new SelectTool();
            // The check for a non-null tool stops the cleared selection from being cleared again.
            if (viewModel.IsElevationView && viewModel.Tools.ActiveTool is not null)
                viewModel.Tools.Use(null); // wall tools live in the plan only
            FocusCanvasForTool();
        }
    }

    /// <summary>
    /// Drawing tools and openings draw on the canvas; focus it so the
    /// pointer does not take focus away from the tool. Sheet tabs keep focus
    /// when the user is filing a sheet with the toolbar or keyboard.
    /// </summary>
    private void FocusCanvasForTool()
    {
        // While the sheet tabs hold keyboard focus, the canvas does not take it.
        if (!this.GetControl<ListBox>("SheetTabs").IsKeyboardFocusWithin)
            Canvas.Focus();
    }

    private void OnExitClick(object? sender, RoutedEventArgs e) => Close();

    private void OnZoomExtentsClick(object? sender, RoutedEventArgs e)
        => Canvas.ZoomToExtents();

    /// <summary>Edit → Delete does what the Delete key does on the canvas.</summary>
    private void OnDeleteClick(object? sender, RoutedEventArgs e)
    {
        if (Canvas.Selection.Count == 0 || Canvas.EditHandler is not { } handler) return;
        handler.DeleteItems(Canvas.Selection.Items.ToArray());
        Canvas.Selection.Clear();
    }
}
