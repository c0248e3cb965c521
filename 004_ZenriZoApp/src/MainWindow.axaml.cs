/*
 * Connects a plan view model to the drawing canvas and serves as the shell that the view model
 * calls for file pickers and questions. The constructor builds the view model with this window as
 * its shell. It hands the plan's scene, edit handler and selection to the canvas, then subscribes
 * to view-model, tool, layout and problem events, so that tool changes, restarts and focus
 * requests move the canvas tool or viewport. Two width fits tie the inspector and navigation panes
 * to minimum widths and are rerun on every size change. When a session is initialised, the Opened
 * handler confirms the licence before enabling the window, starting autosave and opening a file or
 * offering recovery.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using ForgeCanvas.Controls;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Tools;
using ZenriZo.App.Controls;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Geometry;
using PkUtils.UI.Controls;

namespace ZenriZo.App;

public partial class MainWindow : Window, IShell
{
    /// <summary>
    /// Margin added around a focus point or selection bounds before the viewport is fitted. A
    /// problem location alone gives a box of zero size, so without this margin the view would zoom
    /// onto a single point instead of its surroundings.
    /// </summary>
    private const double ProblemSurroundings = 2500;
    private readonly MainWindowViewModel viewModel;
    /// <summary>
    /// Ticks every 15 seconds, but only once started in the Opened handler, so a window built
    /// without a session never autosaves.
    /// </summary>
    private readonly DispatcherTimer autosave = new() { Interval = TimeSpan.FromSeconds(15) };
    /// <summary>
    /// Minimum widths handed to the inspector and navigation panel fits built in the constructor.
    /// </summary>
    private const double InspectorMinimumWidth = 1280;
    private const double NavigationMinimumWidth = 700;
    /// <summary>
    /// Starts set when no session is initialised, and cleared otherwise.
    /// </summary>
    private bool closeConfirmed;
    private readonly PanelWidthFit inspectorFit;
    private readonly PanelWidthFit navigationFit;
    private double fittedWidth = double.PositiveInfinity;

    /// <summary>
    /// Uses the default application paths and a full session, with licence check, autosave and
    /// startup file.
    /// </summary>
    public MainWindow()
    : this(AppPaths.Default)
{
}

    public MainWindow(AppPaths paths) : this(paths, true) { }

    /// <summary>
    /// With initializeSession false, construction stops before the Opened handler is attached, so
    /// no licence check, autosave start, crash report or startup file happens.
    /// </summary>
    internal MainWindow(AppPaths paths, bool initializeSession)
    {
        InitializeComponent();
        // The covering layout of a floor, a floor zone or the walls is built in code (MainWindow.3).
        DataTemplates.Add(new Avalonia.Controls.Templates.FuncDataTemplate<TilingViewModel>((_, _) => BuildTilingSection()));
        closeConfirmed = !initializeSession;

        // The language choice sits under the Help menu. `LanguageMenu` comes from PkUtils,
        // so that all programmes offer their languages in the same place and in the same way.
        HelpMenu.Items.Add(new Separator());
        // The language menu is built from the root path and calls OfferLanguageRestartAsync when
        // the user picks a language.
        HelpMenu.Items.Add(LanguageMenu.Create(paths.Root, OfferLanguageRestartAsync));

        // The view model receives this window as its shell, so its pickers and questions come back
        // to the methods further down.
        viewModel = new MainWindowViewModel(this, paths);
        DataContext = viewModel;

        // Each fit reads the panel's open state through the first delegate and writes it through
        // the second. The inspector goes through SetInspectorOpenFromFit, while navigation sets
        // the property directly.
        inspectorFit = new PanelWidthFit(InspectorMinimumWidth, () => viewModel.IsInspectorOpen,
            viewModel.SetInspectorOpenFromFit);
        navigationFit = new PanelWidthFit(NavigationMinimumWidth, () => viewModel.IsNavigationOpen,
            open => viewModel.IsNavigationOpen = open);

        Canvas.Scene = viewModel.Plan.Scene;
        Canvas.ErrorHandler = (exception, operation) =>
        {
            // Canvas input may run in more than one event handler. Dismissing the currently
            // active tool avoids retrying the same failing operation on later pointer movement.
            AppLog.Error(exception, "Canvas error: {Operation}", operation);
            // Posted rather than called, so the notice runs after the failing canvas call has
            // returned.
            Dispatcher.UIThread.Post(viewModel.NotifyRecoveredError);
            // Only pointer and keyboard operations drop the active tool. Other failing operations
            // are logged and reported but keep their tool.
            if (operation.StartsWith("Canvas pointer", StringComparison.Ordinal)
                || operation == "Canvas keyboard input")
                viewModel.Tools.Use(null);
        };
        // Checked once at construction: without edit rights the canvas gets neither an edit
        // handler nor a tool, so the plan can only be viewed.
        Canvas.EditHandler = viewModel.CanEdit ? viewModel.EditHandler : null;
        // With no drawing tool in use, a tap selects.
        Canvas.Tool = viewModel.CanEdit ? new SelectTool() : null;
        Canvas.Snapping.PolarTracking = true;
        viewModel.AttachSelection(Canvas.Selection);
        // View-model property changes are handled in OnViewModelChanged, and tool changes in
        // OnToolsChanged.
        viewModel.PropertyChanged += OnViewModelChanged;
        SizeChanged += (_, _) => FitWorkspacePanels();
        // Applied once now and then again after each preference change.
        ApplyUiPreferences();
        viewModel.Preferences.Changed += (_, _) =>
        {
            // A preference change may arrive off the UI thread.
            if (Dispatcher.UIThread.CheckAccess()) ApplyUiPreferences();
            else Dispatcher.UIThread.Post(ApplyUiPreferences);
        };
        viewModel.Tools.PropertyChanged += OnToolsChanged;

        // Going back to selecting puts a fresh selection tool on the canvas.
        viewModel.Tools.SelectionRestartRequested += (_, _) =>
        {
            Canvas.Tool = new SelectTool();
            FocusCanvasForTool();
        };

        // Restarting the same tool object: the canvas only starts a tool anew when it changes,
        // so it is taken off and put back.
        viewModel.Tools.ToolRestartRequested += (_, _) =>
        {
            // Only when the canvas still holds the very same object. Setting it to null first
            // makes the second assignment a real change.
            if (ReferenceEquals(Canvas.Tool, viewModel.Tools.ActiveTool))
            {
                Canvas.Tool = null;
                Canvas.Tool = viewModel.Tools.ActiveTool;
            }
        };

        // Escape returns from any active tool to the selection tool.
        Canvas.AddHandler(InputElement.KeyDownEvent, (_, e) =>
        {
            // Tunnel routing lets this handler see Escape before the canvas and its tool, and
            // marking it handled keeps it from reaching them. With no active tool, Escape passes
            // on unchanged.
            if (e.Key == Key.Escape && viewModel.Tools.ActiveTool is not null)
            {
                viewModel.Tools.SelectToolCommand.Execute(null);
                e.Handled = true;
            }
        }, RoutingStrategies.Tunnel);

        viewModel.Layout.PropertyChanged += (_, e) =>
        {
            // Only the north angle triggers a redraw, because the north arrow overlay reads that
            // angle.
            if (e.PropertyName == nameof(viewModel.Layout.NorthAngle))
                Canvas.InvalidateOverlay();
        };

        // A room that was just finished is fitted into view.
        viewModel.Tools.RoomAdded += (_, _) => Canvas.ZoomToExtents(30);

        // Choosing a problem brings its place and the surroundings into view.
        viewModel.Problems.FocusRequested += (_, where) =>
            Canvas.Viewport.Fit(Aabb.FromPoint(new Avalonia.Point(where.X, where.Y))
                .Inflate(ProblemSurroundings), 20);

        // Journal entries are focused the same way as problems, around a single point.
        viewModel.JournalFocusRequested += (_, where) =>
            Canvas.Viewport.Fit(Aabb.FromPoint(new Avalonia.Point(where.X, where.Y))
                .Inflate(ProblemSurroundings), 20);
        // Selection bounds are already a box, so they are only widened by the margin.
        viewModel.SelectionFocusRequested += (_, bounds) =>
            Canvas.Viewport.Fit(bounds.Inflate(ProblemSurroundings), 20);
        // Lets the view model commit the value of the field being edited before it acts on the
        // document.
        viewModel.CommitFocusedField = CommitFocusedField;

        // The arrow reads the angle on each draw and is hidden while an elevation is shown.
        Canvas.Overlays.Add(new NorthArrowOverlay(
            () => viewModel.Layout.NorthAngle,
            () => !viewModel.IsElevationView));

        // Another elevation shows other parts of the plan, so it is fitted into view at once.
        viewModel.Elevations.ViewChanged += (_, _) => Canvas.ZoomToExtents(30);

        // AppLog.Run wraps each autosave under the name "Autosave".
        autosave.Tick += (_, _) =>
            AppLog.Run("Autosave", viewModel.Autosave);
        if (!initializeSession) return;

        // The startup steps run in order: licence, crash report, autosave, update check, then
        // either the requested file or recovery and the start overview.
        Opened += async (_, _) =>
        {
            // The window stays disabled until the licence has been confirmed.
            IsEnabled = false;
            try
            {
                // A refused licence closes the window before anything is enabled or loaded.
                if (!await viewModel.EnsureLicensed()) { Close(); return; }
            }
            catch (Exception e)
            {
                AppLog.Error(e, "Cannot confirm the licence on startup");
                Close(); // without confirmation, rather not start than start unlocked
                return;
            }
            IsEnabled = true;
            // The crash report is awaited before autosave starts.
            await viewModel.ShowLastCrash();
            autosave.Start();
            viewModel.LookForUpdateQuietly();
            // OpenOnStart must be set after construction but before the window opens in order to
            // take effect.
            if (OpenOnStart is { } first)
                await viewModel.OpenFile(first, false);
            else
            {
                // Recovery comes first, so a restored document is no longer untitled and
                // unchanged, and the start overview is skipped.
                await viewModel.OfferRecovery();

                // Only an untitled, unchanged document gets the start overview.
                if (viewModel.Document.FilePath is null && !viewModel.Document.IsDirty)
                    viewModel.ShowStart();
            }
        };
    }

    public MainWindowViewModel ViewModel => viewModel;

    /// <summary>
    /// A file to open once the licence has been confirmed.
    /// </summary>
    public string? OpenOnStart { get; set; }

    /// <summary>
    /// All open pickers here allow a single file. A cancelled dialog returns an empty list, and a
    /// file without a local path also gives null.
    /// </summary>
    public async Task<string?> PickProjectToOpen()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [ProjectFileType]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    public async Task<string?> PickPlanToImport()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [RemplannerFileType]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    /// <summary>
    /// The extension is appended to the suggested name, so callers pass the bare document name.
    /// </summary>
    public async Task<string?> PickProjectToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName + ".zenrizo",
            DefaultExtension = ".zenrizo",
            FileTypeChoices = [ProjectFileType]
        });
        // Null when the dialog is cancelled or the chosen file has no local path.
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// Three answers are offered, and Cancel is passed as the fallback answer.
    /// </summary>
    public Task<SaveDecision> AskSaveChanges(string documentName)
        => MessageDialog.Ask(this, Strings.UnsavedTitle,
            string.Format(CultureInfo.CurrentCulture, Strings.UnsavedQuestion, documentName),
            [(Strings.Save, SaveDecision.Save), (Strings.DontSave, SaveDecision.DontSave),
                (Strings.Cancel, SaveDecision.Cancel)],
            SaveDecision.Cancel);

    /// <summary>
    /// The save time is shown in the current culture's short date and time form ("g"). Discard is
    /// passed as the fallback.
    /// </summary>
    public Task<bool> AskRestore(DateTime savedAt)
        => MessageDialog.Ask(this, Strings.RecoveryTitle,
            string.Format(CultureInfo.CurrentCulture, Strings.RecoveryQuestion,
                savedAt.ToString("g", CultureInfo.CurrentCulture)),
            [(Strings.Restore, true), (Strings.Discard, false)],
            false);

    public Task<RoomRequest?> AskRoom()
        => RoomInputDialog.Ask(this);

    /// <summary>
    /// Only the listed raster formats can be chosen. The filter name is localised.
    /// </summary>
    public async Task<string?> PickImage()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [new(Strings.ImageFileType)
                { Patterns = ["*.png", "*.jpg", "*.jpeg", "*.bmp", "*.webp"] }]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    public Task<string?> AskText(string title, string question)
        => TextInputDialog.Ask(this, title, question);

    /// <summary>
    /// One filter covers both DXF and DWG drawings.
    /// </summary>
    public async Task<string?> PickCadToOpen()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [new(Strings.CadFileType) { Patterns = ["*.dxf", "*.dwg"] }]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    /// <summary>
    /// The ".dxf" extension is appended to the suggested name.
    /// </summary>
    public async Task<string?> PickDxfToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName + ".dxf",
            DefaultExtension = "dxf",
            FileTypeChoices = [new(Strings.DxfFileType) { Patterns = ["*.dxf"] }]
        });
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// The filter label "CSV" is fixed and not localised.
    /// </summary>
    public async Task<string?> PickCsvToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName + ".csv",
            DefaultExtension = "csv",
            FileTypeChoices = [new("CSV") { Patterns = ["*.csv"] }]
        });
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// Template, settings and palette pickers share PickExchangeFile, each with a single pattern.
    /// </summary>
    public Task<string?> PickTemplateToOpen()
        => PickExchangeFile(Strings.TemplateFileType, "*.rftemplate");

    public Task<string?> PickSettingsToOpen()
        => PickExchangeFile(Strings.SettingsFileType, "*.rfsettings");

    public Task<string?> PickPaletteToOpen()
        => PickExchangeFile(Strings.PaletteFileType, "*.json");

    /// <summary>
    /// Always suggests the fixed name palette.json.
    /// </summary>
    public async Task<string?> PickPaletteToSave()
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = "palette.json",
            DefaultExtension = "json",
            FileTypeChoices = [new(Strings.PaletteFileType) { Patterns = ["*.json"] }]
        });
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// Builds a one-pattern filter from a display name and a glob, for example "*.rfsettings", and
    /// returns the local path of the single file chosen, or null.
    /// </summary>
    private async Task<string?> PickExchangeFile(string name, string pattern)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [new(name) { Patterns = [pattern] }]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    /// <summary>
    /// Always suggests the fixed name ZenriZo.rfsettings.
    /// </summary>
    public async Task<string?> PickSettingsToSave()
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = "ZenriZo.rfsettings",
            DefaultExtension = "rfsettings",
            FileTypeChoices = [new(Strings.SettingsFileType) { Patterns = ["*.rfsettings"] }]
        });
        return file?.TryGetLocalPath();
    }

    public async Task<string?> PickPriceListToOpen()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [PriceListFileType]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    /// <summary>
    /// Fixture catalogues are plain JSON files under their own localised filter name.
    /// </summary>
    public async Task<string?> PickFixtureCatalogToOpen()
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [new(Strings.FixtureCatalogFileType)
            {
                Patterns = ["*.json"]
            }]
        });
        return files.Count == 1 ? files[0].TryGetLocalPath() : null;
    }

    /// <summary>
    /// Always suggests fixtures.json.
    /// </summary>
    public async Task<string?> PickFixtureCatalogToSave()
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = "fixtures.json",
            DefaultExtension = ".json",
            FileTypeChoices = [new(Strings.FixtureCatalogFileType)
            {
                Patterns = ["*.json"]
            }]
        });
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// The suggested name is used as given, with no extension appended.
    /// </summary>
    public async Task<string?> PickPriceListToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName,
            DefaultExtension = ".csv",
            FileTypeChoices = [PriceListFileType]
        });
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// The ".pdf" extension is appended to the suggested name.
    /// </summary>
    public async Task<string?> PickPdfToSave(string suggestedName)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedName + ".pdf",
            DefaultExtension = ".pdf",
            FileTypeChoices = [new(Strings.PdfFileType) { Patterns = ["*.pdf"] }]
        });
        return file?.TryGetLocalPath();
    }
}
