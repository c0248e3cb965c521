/*
 * Serves as the view model of the editor's main window. It owns the open ProjectDocument, the list
 * of sheets and the selected sheet, and it hands a shared EditorContext to the child panels so
 * that they read the same document and canvas selection. Each document change, sheet switch or
 * plan-to-be toggle goes through ShowCurrent. ShowCurrent rebuilds the sheet list and the
 * elevations, redraws the plan, and then refreshes every panel and the properties of the
 * selection. Replace and Attach are the one route by which a new, opened, imported, restored or
 * template document takes over from the current one. The methods for save, recovery, update,
 * licence, template, settings and tutorial wrap shell dialogs around the document and log their
 * failures instead of throwing.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ForgeCanvas.Scene;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using Avalonia;
using PkUtils.Platform.Updates;
using PkUtils.Platform.Diagnostics;
using PkUtils.Platform.Licensing;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Printing;
using ZenriZo.App.Resources;
using ZenriZo.App.Rendering;
using ZenriZo.App.Sheets;
using ZenriZo.App.Services;
using ZenriZo.Export;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Import;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>Главное окно: документ, просмотр чертежа и все действия меню.</summary>
public sealed partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// Shared with the child view models; its Document stays null until Attach runs, and the
    /// sheet-change hooks use that null to skip their work during construction.
    /// </summary>
    private readonly EditorContext context;
    private readonly AppPaths paths;
    private readonly RecoveryStore recovery;
    private readonly RecentProjects recent;
    private readonly ProgramUpdater updates;
    private readonly CatalogLibrary catalogs;
    /// <summary>
    /// Lazy, so the licence keeper is built on first use; EnsureLicensed returns before touching it
    /// when the updater cannot update.
    /// </summary>
    private readonly Lazy<LicenseKeeper> license;
    /// <summary>
    /// The fixed built-in sheets in display order; RefreshSheets splits this list into the sheets
    /// that go before the custom sheets and the trailing estimate and control sheets.
    /// </summary>
    private readonly IReadOnlyList<SheetInfo> builtInSheets;
    /// <summary>
    /// True while RefreshSheets rewrites Sheets. It makes the SelectedSheet hooks skip the tool
    /// reset, the fixture-type memory and the nested ShowCurrent, and it keeps RefreshSheets from
    /// re-entering itself.
    /// </summary>
    private bool refreshingSheets;
    /// <summary>
    /// Set when ShowPlan last drew an elevation page, so the next plan drawing can select the room
    /// of that elevation; cleared after each plan drawing.
    /// </summary>
    private bool showingElevation;
    /// <summary>
    /// Undo/redo message appended to StatusText; RefreshHistory clears it on any document change
    /// made outside StepHistory.
    /// </summary>
    private string? historyNotice;
    /// <summary>
    /// True only while StepHistory runs an undo or redo step, so RefreshHistory keeps historyNotice
    /// during that step.
    /// </summary>
    private bool steppingHistory;
    /// <summary>
    /// Width in pixels of the exported sheet image; the margin below is taken from each side,
    /// leaving 2500 pixels of drawing area across.
    /// </summary>
    private const int SheetImageWidth = 3500;
    private const double SheetImageMargin = 500d;

    public MainWindowViewModel(IShell shell, AppPaths paths)
    {
        this.paths = paths;
        // Preferences is assigned before IsInspectorOpen because OnIsInspectorOpenChanged writes
        // through Preferences; a stored false is therefore written back to the preferences here.
        Preferences = new PreferencesViewModel(paths);
        IsInspectorOpen = Preferences.Configuration.InspectorOpen;
        // Created before every child view model that takes it, because they all share this one
        // instance.
        context = new EditorContext(shell);
        recovery = new RecoveryStore(paths.Recovery);
        recent = new RecentProjects(paths.RecentProjects);
        // The first two arguments identify the program to the update service; downloaded files go
        // under the updates folder of the application root.
        updates = ProgramUpdater.ForThisProgram(
            "zenrizo",
            ProductIdentity.Web,
            Path.Combine(paths.Root, "updates"));

        // Defers LicenseKeeper.ForThisComputer until EnsureLicensed, ShowLicense or
        // CheckForUpdates asks for it.
        license = new Lazy<LicenseKeeper>(() => LicenseKeeper.ForThisComputer(paths));
        catalogs = new CatalogLibrary(paths.Catalogs);
        Tools = new SurveyToolsViewModel(context);
        Underlay = new UnderlayViewModel(context, Tools);
        Cad = new CadViewModel(context, paths);
        Layout = new LayoutViewModel(context);
        // The property editors get a lambda instead of the document, so after Replace swaps
        // Document they read the new document without being rebuilt.
        Properties = new WallPropertiesViewModel(() => Document, Tools.Materials);
        OpeningProperties = new OpeningPropertiesViewModel(() => Document);
        ObjectProperties = new ObjectPropertiesViewModel(() => Document);
        FixtureTools = new FixtureToolsViewModel(context, Tools);
        FixtureProperties = new FixturePropertiesViewModel(() => Document);
        Electrical = new ElectricalViewModel(context, Tools);
        LowVoltage = new LowVoltageViewModel(context, Tools);
        Services = new ServiceToolsViewModel(context, Tools);
        Hydraulics = new HydraulicsViewModel(context);
        HeightMarkProperties = new HeightMarkPropertiesViewModel(() => Document);
        NoteProperties = new NotePropertiesViewModel(() => Document);
        RoomProperties = new RoomPropertiesViewModel(() => Document);
        // Last floor-heating zone id passed to Hydraulics, captured by the handler below so that
        // repeated Selected notifications for the same zone do not reopen its circuit.
        var hydraulicFloorSelection = default(Guid?);
        RoomProperties.Climate.FloorHeating.PropertyChanged += (_, args) =>
        {
            // Reacts only to a Selected change that carries a zone id other than the last one
            // sent; a cleared selection leaves hydraulicFloorSelection unchanged.
            if (args.PropertyName == nameof(FloorHeatingViewModel.Selected)
                && RoomProperties.Climate.FloorHeating.Selected?.Value.Id is { } floorId
                && hydraulicFloorSelection != floorId)
            {
                hydraulicFloorSelection = floorId;
                Hydraulics.ShowFloorCircuit(floorId);
            }
        };
        // The palette reads the wall-finish section selected in room properties at the moment it
        // needs it, not a value fixed at construction.
        Palette = new PaletteViewModel(context, () => RoomProperties.WallFinishes.SelectedSection);
        // Each zone editor gets its own polyline tool. When a polygon is finished, it goes to the
        // matching room-properties editor, and AppLog.Run logs the action under a name.
        var roughTool = new PolylineTool(Strings.PromptWorkZone);
        roughTool.Completed += (_, points) => AppLog.Run("Draw rough work zone", () => RoomProperties.Rough.CompletePolygon(points));
        var floorZoneTool = new PolylineTool(Strings.PromptFloorZone);
        floorZoneTool.Completed += (_, points) => AppLog.Run("Draw floor finish zone", () => RoomProperties.FloorZones.CompletePolygon(points));
        var ceilingTool = new PolylineTool(Strings.PromptCeilingZone);
        ceilingTool.Completed += (_, points) => AppLog.Run("Draw ceiling level", () => RoomProperties.CeilingZones.CompletePolygon(points));
        // Created after the room tools and before the DrawRequested handlers that turn it off.
        Elevations = new ElevationViewModel(context);
        // Switching to another elevation redraws through the same path as a document change.
        Elevations.ViewChanged += (_, _) => ShowCurrent();
        var heatingTool = new PolylineTool(Strings.HeatFloorPrompt);
        heatingTool.Completed += (_, points) => AppLog.Run("Draw floor heating zone", () => RoomProperties.Climate.FloorHeating.CompletePolygon(points));
        Explication = new ExplicationViewModel(() => Document);
        Quantities = new WallQuantitiesViewModel(() => Document, Tools.Materials);
        Problems = new ProblemsViewModel(context, () => Plan.SelectableItems);
        CheckSettings = new CheckSettingsViewModel(context);
        Estimate = new EstimateViewModel(context, catalogs);
        Renovation = new RenovationControlViewModel(context);
        // Each built-in sheet has one SheetKind; the handlers below rely on that, since
        // Sheets.Single would throw if a kind appeared twice.
        builtInSheets =
        [
            new SheetInfo(SheetKind.Survey, Strings.SheetSurvey),
            new SheetInfo(SheetKind.Demolition, Strings.SheetDemolition),
            new SheetInfo(SheetKind.Partitions, Strings.SheetPartitions),
            new SheetInfo(SheetKind.Rooms, Strings.SheetRooms),
            new SheetInfo(SheetKind.Furniture, Strings.SheetFurniture),
            new SheetInfo(SheetKind.Plumbing, Strings.SheetPlumbing),
            new SheetInfo(SheetKind.Electrics, Strings.SheetElectrics),
            new SheetInfo(SheetKind.Lighting, Strings.SheetLighting),
            new SheetInfo(SheetKind.Rough, Strings.SheetRough),
            new SheetInfo(SheetKind.Flooring, Strings.SheetFlooring),
            new SheetInfo(SheetKind.WallFinish, Strings.SheetWallFinish),
            new SheetInfo(SheetKind.Ceilings, Strings.SheetCeilings),
            new SheetInfo(SheetKind.Estimate, Strings.SheetEstimate),
            new SheetInfo(SheetKind.Control, Strings.ControlSheet),
        ];
        // Sheets starts as a copy of the built-in list; custom sheets are inserted only later, by
        // RefreshSheets.
        Sheets = [.. builtInSheets];
        // Set while context.Document is still null, so both SelectedSheet hooks return early and
        // nothing is drawn before a document exists.
        SelectedSheet = Sheets[0];
        // NewDocument needs catalogs, so this comes after the catalog library is built; Attach
        // then connects the document and draws it for the first time.
        Document = NewDocument();
        Attach(Document);
        // Preferences.Changed runs RefreshTutorial because the tutorial step and its completion
        // flag live in the preferences.
        RefreshTemplates();
        Preferences.Changed += (_, _) => RefreshTutorial();
        // Placing a journal point hands the canvas point to Renovation, which records it.
        var journalPointTool = new PlacePointTool(Strings.ControlPointPrompt);
        journalPointTool.Placed += (_, point) => AppLog.Run("Place renovation journal point", () => Renovation.CompletePoint(point));
        Renovation.PointRequested += (_, _) =>
        {
            // The sheet is switched before the tool is activated: a change to another sheet kind
            // runs Tools.SelectToolCommand in OnSelectedSheetChanging, which would follow an
            // activated tool.
            SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Survey);
            Tools.Use(journalPointTool);
        };
        Renovation.ShowPointRequested += (_, entry) =>
        {
            // The journal entry must name a floor and a variant that still exist in the project;
            // if not, a warning is logged and the view stays where it is.
            if (entry.Floor is not { } floor || entry.Variant is not { } variant
                || !Document.Project.Floors.Any(item => item.Id == floor
                    && item.Variants.Any(plan => plan.Id == variant)))
            {
                AppLog.Warning("Journal location belongs to a removed floor or variant");
                return;
            }

            // The floor is shown before the variant, because the variant id is checked as a
            // variant of that floor.
            Document.ShowFloor(floor);
            Document.ShowVariant(variant);
            SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Survey);
            // Asks the view to centre on the entry's point once the survey sheet is showing.
            JournalFocusRequested?.Invoke(this, entry.Point.Value.ToVec2());
        };
        // The four zone draw requests follow one pattern: turn off elevation view so the plan is
        // drawn, switch to the sheet for that zone kind, then activate its polyline tool last for
        // the reason given above.
        RoomProperties.Climate.FloorHeating.DrawRequested += (_, _) =>
        {
            Elevations.IsActive = false;
            SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Rooms);
            Tools.Use(heatingTool);
        };
        RoomProperties.Rough.DrawRequested += (_, _) =>
        {
            Elevations.IsActive = false;
            SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Rough);
            Tools.Use(roughTool);
        };
        RoomProperties.FloorZones.DrawRequested += (_, _) =>
        {
            Elevations.IsActive = false;
            SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Flooring);
            Tools.Use(floorZoneTool);
        };
        RoomProperties.CeilingZones.DrawRequested += (_, _) =>
        {
            Elevations.IsActive = false;
            SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Ceilings);
            Tools.Use(ceilingTool);
        };
    }

    /// <summary>Сцена текущего чертежа.</summary>
    public PlanSceneBuilder Plan { get; } = new PlanSceneBuilder();

    /// <summary>Инструменты обмерного чертежа.</summary>
    public SurveyToolsViewModel Tools { get; }

    /// <summary>Управление чертежом-подложкой.</summary>
    public UnderlayViewModel Underlay { get; }

    /// <summary>Пошаговый импорт чертежа CAD.</summary>
    public CadViewModel Cad { get; }

    /// <summary>Необязательные цвета интерфейса.</summary>
    public PaletteViewModel Palette { get; }

    /// <summary>Настройки программы.</summary>
    public PreferencesViewModel Preferences { get; }

    /// <summary>Соотношение бумаги и моделей.</summary>
    public LayoutViewModel Layout { get; }

    /// <summary>Редактор стен выбранного чертежа.</summary>
    public WallPropertiesViewModel Properties { get; }

    /// <summary>Редактор доступа через стену.</summary>
    public OpeningPropertiesViewModel OpeningProperties { get; }

    /// <summary>Редактор выбранного предмета мебели.</summary>
    public ObjectPropertiesViewModel ObjectProperties { get; }

    /// <summary>Библиотека и свойства трассировки инженерных сетей.</summary>
    public FixtureToolsViewModel FixtureTools { get; }

    /// <summary>Редактор выбранного устройства сантехники или отопления.</summary>
    public FixturePropertiesViewModel FixtureProperties { get; }

    /// <summary>Библиотека и свойства электрических сетей.</summary>
    public ElectricalViewModel Electrical { get; }

    /// <summary>Low-voltage lines, shown with the electrical work.</summary>
    public LowVoltageViewModel LowVoltage { get; }

    public ServiceToolsViewModel Services { get; }
    public HydraulicsViewModel Hydraulics { get; }

    /// <summary>
    /// IsPlumbingSheet and the other sheet flags are computed; OnSelectedSheetChanged raises their
    /// change notifications.
    /// </summary>
    public bool IsPlumbingSheet => SelectedSheet.Kind == SheetKind.Plumbing;

    /// <summary>Ручная высотная отметка.</summary>
    public HeightMarkPropertiesViewModel HeightMarkProperties { get; }

    /// <summary>Подпись чертежа.</summary>
    public NotePropertiesViewModel NoteProperties { get; }

    /// <summary>Свойства помещения.</summary>
    public RoomPropertiesViewModel RoomProperties { get; }

    /// <summary>Ведомость помещений текущего плана.</summary>
    public ExplicationViewModel Explication { get; }

    /// <summary>Черновая грубая спецификация стен и проёмов.</summary>
    public WallQuantitiesViewModel Quantities { get; }

    /// <summary>Проверка геометрии и совместимости дисциплин.</summary>
    public ProblemsViewModel Problems { get; }

    /// <summary>Выбор проверок замечаний и значений по умолчанию.</summary>
    public CheckSettingsViewModel CheckSettings { get; }

    /// <summary>Черновая смета и обязательный реестр.</summary>
    public EstimateViewModel Estimate { get; }

    /// <summary>Точки и состав ремонта.</summary>
    public RenovationControlViewModel Renovation { get; }

    /// <summary>
    /// Raised with the plan position of a journal entry after ShowPointRequested has switched
    /// floor, variant and sheet.
    /// </summary>
    public event EventHandler<Vec2>? JournalFocusRequested;

    /// <summary>Whether the renovation journal sheet is selected.</summary>
    public bool IsControlSheet => SelectedSheet.Kind == SheetKind.Control;

    /// <summary>Right properties pane belongs only to canvas sheets.
    /// Start/Control/Estimate manage their own lists and inspector space.</summary>
    public bool ShowsProperties => !IsStartVisible && !IsControlSheet && !IsEstimateSheet;

    /// <summary>The inspector may still be hidden by the user.</summary>
    public bool ShowsInspector => ShowsProperties && IsInspectorOpen;

    /// <summary>
    /// Stored as the user's choice through OnIsInspectorOpenChanged unless SetInspectorOpenFromFit
    /// is setting it.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowsInspector))]
    public partial bool IsInspectorOpen { get; set; } = true;

    /// <summary>True while the window's width fit opens or closes the inspector.</summary>
    private bool fittingInspector;

    /// <summary>
    /// Opens or closes the inspector for the window's width; unlike the user's own choice, this
    /// is not kept in the preferences.
    /// </summary>
    public void SetInspectorOpenFromFit(bool open)
    {
        // The try/finally keeps the flag from staying true if a change handler throws; a stuck
        // flag would stop every later toggle from being saved.
        fittingInspector = true;
        try
        {
            IsInspectorOpen = open;
        }
        finally
        {
            fittingInspector = false;
        }
    }

    /// <summary>
    /// Called after each real change of IsInspectorOpen; width-driven changes are skipped so that a
    /// narrow window does not overwrite the user's saved preference.
    /// </summary>
    partial void OnIsInspectorOpenChanged(bool value)
    {
        if (!fittingInspector)
            Preferences.SetInspectorOpen(value);
    }

    /// <summary>Asks the view to bring a selection's extent into view.</summary>
    public event EventHandler<Aabb>? SelectionFocusRequested;

    /// <summary>Brings what was just selected for the user into view.</summary>
    private void FocusSelection()
    {
        // The boxes of all selected items are merged, starting from Aabb.Empty; with no selection,
        // or only items without extent, the result stays empty and no focus event is raised.
        var bounds = context.Selection?.Items.Aggregate(Aabb.Empty, (box, item) => box.Union(item.Bounds)) ?? Aabb.Empty;
        if (!bounds.IsEmpty)
            SelectionFocusRequested?.Invoke(this, bounds);
    }

    /// <summary>Set by the view: commits a field that is still being edited, before saving.</summary>
    public Action? CommitFocusedField { get; set; }

    /// <summary>Left navigation may be hidden.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowsNavigation))]
    public partial bool IsNavigationOpen { get; set; } = true;

    /// <summary>Whether navigation should be laid out.</summary>
    public bool ShowsNavigation => !IsStartVisible && IsNavigationOpen;

    /// <summary>Инструменты и свойства конструктива показываются на обмерном чертеже, демонтаже и перегородках.</summary>
    public bool IsArchitectureSheet => SelectedSheet.Kind is SheetKind.Survey or SheetKind.Demolition or SheetKind.Partitions;

    /// <summary>Инструменты и свойства электрики показываются на его учётном листе и планах.</summary>
    public bool IsElectricalSheet => PresentationOf(SelectedSheet).ShowsElectrical;

    /// <summary>Whether estimating tools and settings are shown.</summary>
    public bool IsEstimateSheet => SelectedSheet.Kind == SheetKind.Estimate;

    /// <summary>Survey drawing tools apply to the big plan sheets only —
    /// not to the estimate grid, the control journal and never to a
    /// dedicated elevation page.</summary>
    public bool ShowsSurveyTools =>
        !IsEstimateSheet && !IsControlSheet && !IsStartVisible && !IsElevationView;

    /// <summary>Категорийные интерьерные чертежи с собственными подсчётами.</summary>
    public bool IsRemodellingSheet => SelectedSheet.Kind is SheetKind.Demolition or SheetKind.Partitions;

    /// <summary>План помещений со штампом.</summary>
    public bool IsRoomsSheet => SelectedSheet.Kind == SheetKind.Rooms;

    /// <summary>Automatically generated room elevations on their own page.</summary>
    public ElevationViewModel Elevations { get; }

    /// <summary>Whether the wall finish sheet is selected.</summary>
    public bool IsWallFinishSheet => SelectedSheet.Kind == SheetKind.WallFinish;

    /// <summary>Whether a named custom sheet is selected.</summary>
    public bool IsCustomSheet => SelectedSheet.Custom is not null;

    public bool IsElevationView => IsWallFinishSheet && Elevations.IsActive;

    [ObservableProperty]
    public partial bool ShowPlanToBe { get; set; }

    partial void OnShowPlanToBeChanged(bool value) => ShowCurrent();

    /// <summary>Прокладка активного инструмента и выделение холста.</summary>
    public PlanEditHandler? EditHandler { get; private set; }

    /// <summary>Доступные листы текущего чертежа.</summary>
    public ObservableCollection<SheetInfo> Sheets { get; }

    /// <summary>Показан ли стартовый экран.</summary>
    [ObservableProperty]
    public partial bool IsStartVisible { get; set; }

    /// <summary>
    /// The four computed layout flags depend on IsStartVisible, so they are re-announced together
    /// whenever it changes.
    /// </summary>
    partial void OnIsStartVisibleChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowsSurveyTools));
        OnPropertyChanged(nameof(ShowsProperties));
        OnPropertyChanged(nameof(ShowsInspector));
        OnPropertyChanged(nameof(ShowsNavigation));
    }

    /// <summary>Текущий документ.</summary>
    [ObservableProperty]
    public partial ProjectDocument Document { get; private set; }

    /// <summary>Выбранный левый лист.</summary>
    [ObservableProperty]
    public partial SheetInfo SelectedSheet { get; set; }

    /// <summary>
    /// Runs before the new sheet takes effect, while oldValue still names the sheet being left.
    /// </summary>
    partial void OnSelectedSheetChanging(SheetInfo? oldValue, SheetInfo newValue)
    {
        // Skips construction (no document), rebuilds of the list, and a switch to an equal sheet.
        // A custom sheet is told apart by Custom as well as Kind, so moving between two custom
        // sheets still counts as a change.
        if (context.Document is null || refreshingSheets || newValue is null
            || oldValue?.Kind == newValue.Kind && oldValue.Custom == newValue.Custom)
        {
            return;
        }

        // Remembers the fixture type chosen on the sheet being left, keyed by kind and custom id,
        // so OnSelectedSheetChanged can bring it back on the next visit.
        if (oldValue is not null && FixtureTools.SelectedType is { } selected)
        {
            selectedFixtureTypes[(oldValue.Kind, oldValue.Custom)] = selected.Value.Code;
        }

        // Resets the active tool so that a tool started on one sheet never receives clicks on
        // another.
        Tools.SelectToolCommand.Execute(null);
    }

    /// <summary>
    /// Runs after SelectedSheet has changed; every flag below that depends on SelectedSheet must be
    /// re-announced here, or bound panels keep the previous sheet's layout.
    /// </summary>
    partial void OnSelectedSheetChanged(SheetInfo value)
    {
        if (value is null)
        {
            return;
        }

        // During construction the document is not attached yet, so the first assignment only
        // stores the value.
        if (context.Document is not null)
        {
            // Selections belong to the previous sheet's scene, so they are cleared before the new
            // sheet is shown.
            context.Selection?.Clear();
            OnPropertyChanged(nameof(IsRoomsSheet));
            OnPropertyChanged(nameof(IsPlumbingSheet));
            OnPropertyChanged(nameof(IsRemodellingSheet));
            OnPropertyChanged(nameof(IsEstimateSheet));
            OnPropertyChanged(nameof(IsControlSheet));
            OnPropertyChanged(nameof(ShowsProperties));
            OnPropertyChanged(nameof(ShowsInspector));
            OnPropertyChanged(nameof(IsArchitectureSheet));
            OnPropertyChanged(nameof(IsElectricalSheet));
            OnPropertyChanged(nameof(ShowsSurveyTools));
            OnPropertyChanged(nameof(IsCustomSheet));
            OnPropertyChanged(nameof(IsWallFinishSheet));
            // Tools and fixture trades follow the new sheet: a custom sheet id or null, and the
            // fixture trades its presentation allows.
            Tools.ActiveCustomSheet = value.Custom;
            FixtureTools.ShowTrades(PresentationOf(value).Fixtures);
            // Visiting the estimate sheet is what step 4 of the tutorial waits for.
            if (value.Kind == SheetKind.Estimate)
            {
                tutorialEstimateVisited = true;
                RefreshTutorial();
            }

            // While RefreshSheets is rewriting the list, remembered fixture types and the redraw
            // are left to the ShowCurrent already in progress.
            if (!refreshingSheets)
            {
                // The remembered fixture code is applied only if the current fixture library still
                // has that code; otherwise the present choice is kept.
                if (selectedFixtureTypes.TryGetValue((value.Kind, value.Custom), out var code)
                    && FixtureTools.Types.FirstOrDefault(type => type.Value.Code == code) is { } rememberedType)
                {
                    FixtureTools.SelectedType = rememberedType;
                }

                ShowCurrent();
            }
        }
    }

    /// <summary>Можно ли менять открытый документ.</summary>
    public bool CanEdit => !Document.IsReadOnly;

    /// <summary>
    /// Window title made of the project caption and the application title.
    /// </summary>
    public string Title => $"{ProjectCaption} — {Strings.AppTitle}";

    /// <summary>
    /// Read-only takes priority over unsaved changes: a read-only document shows the read-only mark
    /// and never the asterisk, even when dirty.
    /// </summary>
    public string ProjectCaption =>
        Document.DisplayName +
        (Document.IsReadOnly ? " · " + Strings.ReadOnlyTitle : Document.IsDirty ? " *" : "");

    /// <summary>
    /// Built from the wall count and the estimate status, then the history and update notices when
    /// present, each joined by a centred dot; for example "12 walls · &lt;estimate status&gt; ·
    /// &lt;undo notice&gt;".
    /// </summary>
    public string StatusText =>
        string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            Strings.StatusWalls,
            Document.Walls.Walls.Count)
        + " · " + EstimateViewModel.StatusOf(Document)
        + (historyNotice is null ? "" : " · " + historyNotice)
        + (UpdateNotice is null ? "" : " · " + UpdateNotice);

    [ObservableProperty]
    public partial bool HasRecoveredError { get; private set; }

    /// <summary>
    /// Lets the window raise the recovered-error flag; RefreshCurrent also sets it when drawing the
    /// plan fails.
    /// </summary>
    public void NotifyRecoveredError() => HasRecoveredError = true;

    /// <summary>На сцене что-то выделено.</summary>
    public bool HasSelection =>
        context.Selection is { Count: > 0 };

    /// <summary>Подключает выделение холста; свойства всегда отражают выделение.</summary>
    public void AttachSelection(SelectionSet canvasSelection)
    {
        // Holds the last tag set sent to Hydraulics, captured by the handler so it is compared
        // across selection changes.
        var hydraulicSelection = new HashSet<object>();
        // The canvas owns this selection set; from here on the child view models see it through
        // context.Selection.
        context.Selection = canvasSelection;
        canvasSelection.Changed += (_, _) =>
        {
            AppLog.Information("Selection changed: {Tags}", string.Join(",", context.SelectedTags<object>()));
            AppLog.Run("Refresh selected object properties", RefreshProperties);
            OnPropertyChanged(nameof(HasSelection));
            var tags = context.SelectedTags<object>().ToHashSet();
            // Hydraulics follows the selection only when the set of selected tags actually
            // differs, whatever the order, so repeated Changed events with the same items cost
            // nothing.
            if (!hydraulicSelection.SetEquals(tags))
            {
                hydraulicSelection = tags;
                AppLog.Run("Follow hydraulic selection", () => Hydraulics.FollowSelection(tags));
            }
        };
    }
    [RelayCommand]
    private Task OpenPreferences() => context.Shell.ShowPreferences(Preferences);

    /// <summary>
    /// Undo and redo run through StepHistory, which checks CanEdit and the action description again
    /// before the step.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanUndo))]
    private void Undo() => StepHistory(Document.History.UndoDescription, Document.History.Undo, Strings.UndoneNotice);

    [RelayCommand(CanExecute = nameof(CanRedo))]
    private void Redo() => StepHistory(Document.History.RedoDescription, Document.History.Redo, Strings.RedoneNotice);

    /// <summary>
    /// Both commands stay disabled on read-only documents even when history exists; RefreshHistory
    /// re-evaluates them after each change.
    /// </summary>
    public bool CanUndo => CanEdit && Document.History.CanUndo;
    public bool CanRedo => CanEdit && Document.History.CanRedo;

    /// <summary>
    /// Names the action to undo when the history has one, for example "Undo Move"; otherwise it
    /// falls back to the plain menu text.
    /// </summary>
    public string UndoHint => Document.History.UndoDescription is { } action
        ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.UndoNamed, action)
        : Strings.MenuUndo;

    public string RedoHint => Document.History.RedoDescription is { } action
        ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.RedoNamed, action)
        : Strings.MenuRedo;

    /// <summary>
    /// Does nothing if the document is read-only or the history has no description for this
    /// direction. After the step, the notice is formatted with the action name and shown in the
    /// status bar.
    /// </summary>
    private void StepHistory(string? action, Action step, string noticeFormat)
    {
        if (!CanEdit || action is null)
        {
            return;
        }

        // The flag is reset in finally so that a failing step does not make later edits keep an
        // old notice.
        steppingHistory = true;
        try
        {
            step();
        }
        finally
        {
            steppingHistory = false;
        }

        // Written after the step, so it is what the status bar shows next, whatever RefreshHistory
        // did while the step ran.
        historyNotice = string.Format(System.Globalization.CultureInfo.CurrentCulture, noticeFormat, action);
        OnPropertyChanged(nameof(StatusText));
    }

    /// <summary>
    /// Called on attach and after every document change: the notice is cleared unless the change
    /// came from StepHistory, and the undo/redo commands and hints are re-announced.
    /// </summary>
    private void RefreshHistory()
    {
        if (!steppingHistory)
        {
            historyNotice = null;
        }

        UndoCommand.NotifyCanExecuteChanged();
        RedoCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(UndoHint));
        OnPropertyChanged(nameof(RedoHint));
    }

    [RelayCommand]
    private async Task SaveSheetImage()
    {
        var project = Document.ViewProject;
        var size = PaperFormat.A4Portrait;
        // Fits the page into the 2500-pixel drawing area by the tighter of the two ratios. For a
        // page 200 by 400 units: min(2500/200, 2500/400) = 6.25.
        var factor = Math.Min(
            (SheetImageWidth - SheetImageMargin * 2) / size.Width,
            (SheetImageWidth - SheetImageMargin * 2) / size.Height);
        // The image height follows the page shape; in that example 400 × 6.25 + 1000 = 3500
        // pixels, so a portrait page gives a square image, 3500 by 3500.
        var height = (int)Math.Round(size.Height * factor + SheetImageMargin * 2);
        // With a default floor id, a default PixelSize is passed in place of the computed size.
        var pixel = Document.Floor == default ? default : new PixelSize(SheetImageWidth, height);
        // The PNG is rendered before the save dialog opens, so cancelling the dialog throws the
        // render away.
        var result = PlanExport.RenderPng(project, Document.Floor, Document.Variant, pixel);
        var path = await context.Shell.PickPngToSave(
            Document.DisplayName + " — " + Sheets.First(sheet => sheet.Kind == SheetKind.Survey).Name);
        if (path is null) return;
        try
        {
            await System.IO.File.WriteAllBytesAsync(path, result.Bytes);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot export sheet image");
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SaveFailed, exception.Message));
        }
    }

    [RelayCommand]
    private Task ExportWorkbook() => WriteWorkbook(true, Document.DisplayName);

    [RelayCommand]
    private Task ExportCrewWorkbook() => WriteWorkbook(
        false,
        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.CrewWorkbookName, Document.DisplayName));

    /// <summary>
    /// Shared by the full workbook and the crew workbook; withPrices decides whether the tables
    /// carry prices. A cancelled file dialog writes nothing.
    /// </summary>
    private async Task WriteWorkbook(bool withPrices, string suggestedName)
    {
        var path = await context.Shell.PickWorkbookToSave(suggestedName);
        if (path is null)
        {
            return;
        }

        try
        {
            // File.Create truncates an existing file, and the await using disposes the stream even
            // when writing throws.
            await using var stream = File.Create(path);
            Spreadsheet.Write(stream, AlbumContent.Tables(Document.ViewProject, withPrices, Tools.Materials));
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot export workbook");
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SaveFailed, exception.Message));
        }
    }

    [RelayCommand]
    private async Task AddSheet()
    {
        // A cancelled dialog and a blank name both abort; the name is trimmed before it is stored.
        var title = await context.Shell.AskText(Strings.SheetAddTitle, Strings.SheetNameQuestion);
        if (title is null || string.IsNullOrWhiteSpace(title))
        {
            return;
        }

        // New custom sheets get a fresh id and start on the to-be plan view.
        var sheet = new CustomSheet(CustomSheetId.New(), title.Trim(), PlanView.ToBe);
        Document.Apply(Document.Project with { CustomSheets = Document.Project.CustomSheets.Add(sheet) }, Strings.UndoAddSheet);
        // Sheets.First throws if no entry has the new id, so the entry must already be in Sheets
        // here; custom entries are added by RefreshSheets, which runs from ShowCurrent after a
        // document change.
        SelectedSheet = Sheets.First(info => info.Custom == sheet.Id);
    }

    [RelayCommand]
    private async Task RenameSheet()
    {
        if (SelectedSheet.Custom is not { } id)
        {
            return;
        }

        var title = await context.Shell.AskText(Strings.SheetRenameTitle, Strings.SheetNameQuestion);
        if (title is null || string.IsNullOrWhiteSpace(title))
        {
            return;
        }

        // Renaming only applies to custom sheets, which is why a built-in sheet returns earlier;
        // the change goes into the history as one undoable step.
        Document.Apply(CustomSheets.RenameSheet(Document.Project, id, title.Trim()), Strings.UndoRenameSheet);
    }

    [RelayCommand]
    private void RemoveSheet()
    {
        if (SelectedSheet.Custom is not { } id)
        {
            return;
        }

        // Selection moves to the first sheet before the custom sheet is removed, so SelectedSheet
        // never names a sheet missing from the list.
        SelectedSheet = Sheets[0];
        Document.Apply(CustomSheets.RemoveSheet(Document.Project, id), Strings.UndoRemoveSheet);
    }

    /// <summary>Проверяет лицензию перед работой; сборка без обновлений активации не требует.</summary>
    public async Task<bool> EnsureLicensed()
    {
        // A build that cannot update counts as licensed without a check.
        if (!updates.CanUpdate)
        {
            return true;
        }

        // RenewIfDue is awaited first; only a status other than Licensed opens the licence dialog.
        if (await license.Value.RenewIfDue() == LicenseStatus.Licensed)
        {
            return true;
        }

        // After the dialog closes, the keeper's status decides, so activating inside the dialog
        // lets work go on.
        await context.Shell.ShowLicense(new LicenseViewModel(license.Value, context.Shell));
        return license.Value.Status == LicenseStatus.Licensed;
    }

    /// <summary>Тихая фоновая проверка новой версии и справочника.</summary>
    public async void LookForUpdateQuietly()
    {
        // As an async void method, any exception left uncaught here would escape to the
        // synchronization context; every failure is therefore caught and only logged.
        try
        {
            // A newer program version only sets the status notice; nothing is installed without
            // the user's command.
            var update = await updates.Check();
            if (update is not null)
            {
                UpdateNotice = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.UpdateNotice,
                    update.Version);
            }

            // Asks for reference data newer than the catalog version in use; when a package
            // arrives, its bytes are kept and the estimate is recalculated with it.
            var data = await updates.DownloadNewerData("zenrizo-catalog-ru-base", catalogs.Current.Version);
            if (data is (var package, var bytes))
            {
                catalogs.Keep(bytes, package.Name);
                AppLog.Information("Reference {Version} downloaded", package.Version);
                Estimate.Refresh();
            }
        }
        catch (UpdateException exception)
        {
            AppLog.Warning(exception, "Update check failed");
        }
        catch (Domain.Estimating.CatalogException exception)
        {
            AppLog.Warning(exception, "Downloaded reference is refused");
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Unexpected background update check failure");
        }
    }

    /// <summary>
    /// Changing the notice re-announces StatusText, which is why the progress callback below
    /// updates the status bar by setting this property.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(StatusText))]
    public partial string? UpdateNotice { get; private set; }

    [RelayCommand]
    private Task ShowLicense() => context.Shell.ShowLicense(new LicenseViewModel(license.Value, context.Shell));

    [RelayCommand]
    private async Task CheckForUpdates()
    {
        // The steps run in order, and each can stop the update: an updatable build, an available
        // release, a licence covering its release date, the user's consent, and leave to discard
        // unsaved work.
        if (!updates.CanUpdate)
        {
            await context.Shell.ShowInfo(Strings.UpdatesDevBuild);
            return;
        }

        try
        {
            var update = await updates.Check();
            if (update is null)
            {
                await context.Shell.ShowInfo(Strings.UpdatesNone);
                return;
            }

            // A missing token and a token that does not cover the release date are both refused;
            // the message then shows the covered-until date, or a dash when there is no token.
            if (license.Value.Token?.CoversRelease(update.ReleasedAt) != true)
            {
                await context.Shell.ShowInfo(string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.UpdatesNotCovered,
                    update.Version,
                    license.Value.Token?.UpdatesUntil.ToString("d", System.Globalization.CultureInfo.CurrentCulture) ?? "—",
                    ProductIdentity.BuyPage));
                return;
            }

            if (!await context.Shell.AskYesNo(Strings.UpdatesTitle, string.Format(
                    System.Globalization.CultureInfo.CurrentCulture, Strings.UpdatesAsk, update.Version)))
            {
                return;
            }

            // Unsaved changes are settled before download, because a successful install ends in a
            // restart.
            if (!await ConfirmDiscard())
            {
                return;
            }

            UpdateNotice = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.UpdateDownloading,
                update.Version);
            // Progress reports a share that is formatted into the status notice; the value
            // returned by Install is handed to Restart.
            var restart = await updates.Install(
                update,
                new Progress<double>(share => UpdateNotice = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.UpdateProgress,
                    update.Version,
                    share)));
            // The recovery copy is discarded before restart so the next start does not offer to
            // restore this session.
            recovery.Discard(Document.RecoveryKey);
            context.Shell.Restart(restart);
        }
        catch (UpdateException exception)
        {
            AppLog.Warning(exception, "Update failed");
            // After a failure the progress notice is cleared; offline, untrusted or unsupported
            // updates get their own messages, and any other error shows its text.
            UpdateNotice = null;
            await context.Shell.ShowError(exception.Error switch
            {
                UpdateError.Offline => Strings.UpdatesNoConnection,
                UpdateError.Untrusted or UpdateError.Unsupported => Strings.UpdatesNotTrusted,
                _ => string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.UpdatesFailed, exception.Message),
            });
        }
    }

    /// <summary>Ретроспективная самопроверка предыдущего аварийного запуска.</summary>
    public async Task ShowLastCrash()
    {
        // Unseen crash reports from every log location, oldest first by last write time.
        var crashes = AppLog.ReportsFor(paths).SelectMany(ProblemReport.UnseenCrashes)
            .OrderBy(File.GetLastWriteTimeUtc).ToArray();
        if (crashes.Length == 0) return;
        string report;
        try
        {
            // Only the newest report is shown, but all of them are marked seen, so older crashes
            // are not shown on a later start; marking happens only after the read succeeded.
            report = await File.ReadAllTextAsync(crashes[^1]);
            foreach (var crash in crashes) ProblemReport.MarkSeen(crash);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot read the crash report");
            return;
        }

        await context.Shell.ShowProblemReport(new ProblemReportViewModel(report, true, context.Shell));
    }

    [RelayCommand]
    private Task ReportProblem() => context.Shell.ShowProblemReport(new ProblemReportViewModel(
        ProblemReport.Compose(AppLog.Facts, null, AppLog.LogsFor(paths), DateTimeOffset.Now),
        false, context.Shell));

    [RelayCommand]
    private void OpenLogs() => context.Shell.OpenFolder(AppLog.LogsFor(paths));

    [RelayCommand]
    private Task ShowAbout() => context.Shell.ShowAbout();

    [RelayCommand]
    private Task OpenProjectCard() => context.Shell.ShowProjectCard(new ProjectCardViewModel(context));

    [RelayCommand]
    private async Task OpenAlbum()
    {
        tutorialAlbumVisited = true;
        RefreshTutorial();
        await context.Shell.ShowAlbum(new AlbumViewModel(context, Tools.Materials));
    }

    [RelayCommand]
    private async Task NewProject()
    {
        if (!await ConfirmDiscard())
        {
            return;
        }

        Replace(NewDocument());
        IsStartVisible = false;
        StartTutorial();
    }

    [RelayCommand]
    private async Task Open()
    {
        if (!await ConfirmDiscard())
        {
            return;
        }

        var path = await context.Shell.PickProjectToOpen();
        if (path is not null)
        {
            await OpenFile(path);
        }
    }

    [RelayCommand]
    private async Task ImportRemplanner()
    {
        if (!await ConfirmDiscard())
        {
            return;
        }

        var path = await context.Shell.PickPlanToImport();
        if (path is null)
        {
            return;
        }

        try
        {
            using var stream = File.OpenRead(path);
            var result = ReMappNativeReader.Read(stream);
            // When the file yields no walls, openings, rooms, fixtures or panels, the ||
            // short-circuits and the project is replaced without the summary question; otherwise
            // the user confirms after reading the counts.
            if (result.Walls + result.Openings + result.Rooms + result.Fixtures + result.Panels == 0
                || await context.Shell.AskYesNo(Strings.ImportTitle, ImportSummary(result)))
            {
                // The imported project becomes the document through Replace, so recovery data and
                // hooks move to it as for any other document.
                Replace(ProjectDocument.Imported(result.Project));
                IsStartVisible = false;
            }
        }
        catch (Exception exception) when (exception is RemplannerImportException or IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot import {Path}", path);
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ImportFailed, exception.Message));
        }
    }

    /// <summary>
    /// Counts in the order walls, openings, rooms, fixtures, panels; skipped kinds follow after a
    /// blank line, one per line, as "• code — count", for example "• XYZ — 3".
    /// </summary>
    private static string ImportSummary(RemplannerImportResult result)
    {
        var summary = string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            Strings.ImportDone,
            result.Walls,
            result.Openings,
            result.Rooms,
            result.Fixtures,
            result.Panels);
        return result.Skipped.IsEmpty
            ? summary
            : summary + Environment.NewLine + Environment.NewLine + Strings.ImportSkipped + Environment.NewLine
                + string.Join(Environment.NewLine, result.Skipped.Select(kind => $"• {kind.Code} — {kind.Count}"));
    }

    // --- Стартовый экран ----------------------------------------------------

    public IReadOnlyList<RecentProjectRow> Recent { get; private set; } = Array.Empty<RecentProjectRow>();

    public void ShowStart()
    {
        RefreshRecent();
        IsStartVisible = true;
    }

    [RelayCommand]
    private void BeginNewProject()
    {
        IsStartVisible = false;
        StartTutorial();
    }

    [RelayCommand]
    private async Task OpenRecent(RecentProjectRow row)
    {
        // A recent entry whose file has vanished is dropped from the list, and the list is rebuilt
        // before the error is shown.
        if (!File.Exists(row.Path))
        {
            recent.Remove(row.Path);
            RefreshRecent();
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.RecentMissing, row.Path));
            return;
        }

        await OpenFile(row.Path);
    }

    public async Task OpenFile(string path, bool readOnly = false)
    {
        try
        {
            // A project is only added to the recent list once it has opened; on failure the
            // current document stays.
            Replace(ProjectDocument.Open(path, readOnly));
            recent.Add(path, DateTime.Now);
            IsStartVisible = false;
        }
        catch (ProjectFileException exception)
        {
            AppLog.Warning(exception, "Cannot open {Path}", path);
            await context.Shell.ShowError(MessageFor(exception));
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot open {Path}", path);
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.OpenFailed, exception.Message));
        }
    }

    [RelayCommand]
    private async Task OpenReadOnly()
    {
        if (!await ConfirmDiscard())
        {
            return;
        }

        var path = await context.Shell.PickProjectToOpen();
        if (path is not null)
        {
            await OpenFile(path, readOnly: true);
        }
    }

    // --- Сохранение ---------------------------------------------------------

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private Task<bool> Save() =>
        Document.FilePath is { } path ? SaveTo(path) : SaveAs();

    /// <summary>
    /// Returns false when the dialog is cancelled or saving fails, which lets ConfirmDiscard stop a
    /// close or a replace.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanEdit))]
    private async Task<bool> SaveAs()
    {
        var path = await context.Shell.PickProjectToSave(Document.DisplayName);
        return path is not null && await SaveTo(path);
    }

    /// <summary>
    /// Closing is allowed on the same terms as replacing the document.
    /// </summary>
    public Task<bool> CanClose() => ConfirmDiscard();

    /// <summary>
    /// A clean close removes the recovery copy, so only an abandoned session leaves one for
    /// OfferRecovery.
    /// </summary>
    public void OnClosed() => recovery.Discard(Document.RecoveryKey);

    /// <summary>
    /// Autosave failures are only logged, so a timer-driven save never interrupts the user.
    /// </summary>
    public void Autosave()
    {
        try
        {
            Document.Autosave(recovery);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ProjectFileException)
        {
            AppLog.Warning(exception, "Autosave failed");
        }
    }

    /// <summary>Предлагает восстановить брошенный документ, если такой есть.</summary>
    public async Task OfferRecovery()
    {
        // Entries are offered one by one: a declined entry is deleted and the next is offered,
        // while the first entry taken, whether it loads or fails, ends the loop.
        foreach (var entry in recovery.FindRecoverable())
        {
            if (!await context.Shell.AskRestore(entry.SavedAt))
            {
                recovery.Discard(entry.Key);
                continue;
            }

            try
            {
                // The recovery copy is deleted only after the restored document has replaced the
                // current one.
                Replace(ProjectDocument.Restored(recovery.Load(entry)));
                recovery.Discard(entry.Key);
                IsStartVisible = false;
                return;
            }
            catch (ProjectFileException exception)
            {
                AppLog.Warning(exception, "Cannot restore {Key}", entry.Key);
                // An unreadable recovery copy is deleted as well, so it is not offered again.
                recovery.Discard(entry.Key);
                return;
            }
        }
    }

    // --- Управление вкладками -----------------------------------------------

    private SheetPresentation PresentationOf(SheetInfo sheet)
    {
        // A custom sheet uses its own stored settings. If its id is no longer in the project, it
        // falls back to the built-in presentation of its kind, here SheetKind.Custom.
        if (sheet.Custom is { } id
            && Document.Project.CustomSheets.FirstOrDefault(item => item.Id == id) is { } custom)
        {
            return SheetPresentation.ForCustom(custom);
        }

        // Built-in sheets depend on the plan-to-be toggle, which is why OnShowPlanToBeChanged
        // redraws.
        return SheetPresentation.For(sheet.Kind, ShowPlanToBe);
    }

    /// <summary>Estimate and control sheets follow the custom sheets.</summary>
    private static bool IsTrailingSheet(SheetKind kind) =>
        kind is SheetKind.Estimate or SheetKind.Control;

    /// <summary>
    /// Rebuilds the sheet list in place so bound views keep their collection: built-in sheets, then
    /// custom sheets in project order, then estimate and control.
    /// </summary>
    private void RefreshSheets()
    {
        var custom = Document.Project.CustomSheets
            .Select(sheet => new SheetInfo(SheetKind.Custom, sheet.Name, Custom: sheet.Id))
            .ToArray();
        var ordered = builtInSheets.Where(sheet => !IsTrailingSheet(sheet.Kind))
            .Concat(custom).Concat(builtInSheets.Where(sheet => IsTrailingSheet(sheet.Kind))).ToArray();
        // Nothing to do when called again while rebuilding, or when the list already equals the
        // target item by item.
        if (refreshingSheets || ordered.SequenceEqual(Sheets))
        {
            return;
        }

        var selected = SelectedSheet;
        refreshingSheets = true;
        try
        {
            // When the selected sheet will vanish, the tool is reset here, since
            // OnSelectedSheetChanging skips that while refreshingSheets is true.
            if (!ordered.Any(sheet => sheet.Kind == selected.Kind && sheet.Custom == selected.Custom))
            {
                Tools.SelectToolCommand.Execute(null);
            }

            // Inserts each target item where the current list disagrees, without removing anything
            // yet. Example: [A,B,X,E,C] with target [A,B,E,C] becomes [A,B,E,C,X,E,C]; the first
            // four items now match the target.
            for (var index = 0; index < ordered.Length; index++)
            {
                if (index >= Sheets.Count || Sheets[index] != ordered[index])
                {
                    Sheets.Insert(index, ordered[index]);
                }
            }

            // Selection moves onto the matching item in the kept prefix, or onto the first sheet,
            // before the leftovers are cut off.
            SelectedSheet = ordered.FirstOrDefault(sheet => sheet.Kind == selected.Kind && sheet.Custom == selected.Custom)
                ?? ordered[0];
            // Removes the leftovers after the target length; in the example this drops X, E and C,
            // leaving [A,B,E,C].
            while (Sheets.Count > ordered.Length)
            {
                Sheets.RemoveAt(ordered.Length);
            }

            // Selection is set again once the tail is gone, to the same match or the first sheet.
            SelectedSheet = ordered.FirstOrDefault(sheet => sheet.Kind == selected.Kind && sheet.Custom == selected.Custom)
                ?? ordered[0];
        }
        finally
        {
            refreshingSheets = false;
        }
    }

    /// <summary>
    /// Recent rows show file name, folder, localized open time, and whether the file still exists
    /// at this moment.
    /// </summary>
    private void RefreshRecent()
    {
        var rows = new List<RecentProjectRow>();
        rows.AddRange(recent.Load().Select(entry => new RecentProjectRow(
            entry.Path,
            Path.GetFileNameWithoutExtension(entry.Path),
            Path.GetDirectoryName(entry.Path) ?? "",
            entry.OpenedAt.ToString("g", System.Globalization.CultureInfo.CurrentCulture),
            File.Exists(entry.Path))));
        Recent = rows;
        OnPropertyChanged(nameof(Recent));
    }

    /// <summary>
    /// New projects use localized default names, a 2700 mm ceiling height, and the reference
    /// catalog in use.
    /// </summary>
    private ProjectDocument NewDocument() =>
        new(Project.Create(
            Strings.DefaultProjectName,
            Strings.DefaultFloorName,
            Strings.DefaultVariantName,
            DefaultCeilingHeight) with { Catalog = catalogs.Current });

    /// <summary>
    /// The order matters. The old document's recovery copy is discarded and its Changed handler is
    /// removed before the new one is attached, so that late events from the old document cannot
    /// redraw the new one.
    /// </summary>
    private void Replace(ProjectDocument next)
    {
        recovery.Discard(Document.RecoveryKey);
        Document.Changed -= OnDocumentChanged;

        // Remembered fixture types belong to the old document's sheets, so they are cleared.
        selectedFixtureTypes.Clear();
        Document = next;
        Attach(next);
        context.Selection?.Clear();
    }

    private void Attach(ProjectDocument attached)
    {
        // context.Document is set before the rest so that panels and hooks reading the context see
        // the new document during the first ShowCurrent.
        context.Document = attached;
        OnPropertyChanged(nameof(CanEdit));
        // Save, Save As and Import Settings depend on CanEdit, which changes with the document's
        // read-only state.
        SaveCommand.NotifyCanExecuteChanged();
        SaveAsCommand.NotifyCanExecuteChanged();
        ImportSettingsCommand.NotifyCanExecuteChanged();
        // Recovery is switched on and change handling is subscribed before the first redraw.
        attached.EnableRecovery(recovery);
        attached.Changed += OnDocumentChanged;
        RefreshHistory();
        // A new edit handler per document: it edits the attached document and calls back into
        // ShowPlan and ShowCurrent to redraw; the texts name its undo entries.
        EditHandler = new PlanEditHandler(
            attached,
            ShowPlan,
            ShowCurrent,
            new PlanEditTexts(Strings.UndoMove, Strings.UndoMoveCorner, Strings.UndoDelete, Strings.UndoAddWall));
        OnPropertyChanged(nameof(EditHandler));
        ShowCurrent();
    }

    private void OnDocumentChanged(object? sender, EventArgs e)
    {
        RefreshHistory();
        ShowCurrent();
    }

    /// <summary>
    /// The single redraw entry point. A call arriving while a refresh runs is logged and dropped,
    /// and any failure is logged so the document stays open.
    /// </summary>
    private void ShowCurrent()
    {
        if (refreshingCurrent)
        {
            AppLog.Information("Nested editor refresh skipped");
            return;
        }

        refreshingCurrent = true;
        try
        {
            // Sheets are rebuilt before drawing so that SelectedSheet and PresentationOf already
            // reflect added or removed custom sheets.
            AppLog.Run("Refresh sheets", RefreshSheets);
            AppLog.Run("Refresh elevations", Elevations.Refresh);
            RefreshCurrent();
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot refresh the editor; document remains available");
        }
        finally
        {
            refreshingCurrent = false;
        }
    }

    private bool refreshingCurrent;
    private bool tutorialEstimateVisited;
    private bool tutorialAlbumVisited;

    /// <summary>
    /// Cancels a plan tool when showing an elevation, announces the view flags, draws, then
    /// refreshes each panel and the caption, status and tutorial. Each panel refresh is wrapped in
    /// AppLog.Run, so one failing panel does not stop the others.
    /// </summary>
    private void RefreshCurrent()
    {
        if (IsElevationView)
        {
            // Elevation drawing owns a canvas kind absent from the standard
            // tool table; cancel a stale plan tool before it receives clicks.
            Tools.Use(null);
        }

        OnPropertyChanged(nameof(IsElevationView));
        OnPropertyChanged(nameof(ShowsSurveyTools));
        FixtureTools.ShowTrades(PresentationOf(SelectedSheet).Fixtures);
        // A failed drawing is logged and raises the recovered-error flag instead of stopping the
        // refresh.
        if (!AppLog.Run("Refresh drawing", () => ShowPlan(Document.Plan)))
        {
            NotifyRecoveredError();
        }
        AppLog.Run("Refresh layout properties", Layout.Refresh);
        AppLog.Run("Refresh electrical properties", Electrical.Refresh);
        AppLog.Run("Refresh low-voltage lines", LowVoltage.Refresh);
        AppLog.Run("Refresh building services", Services.Refresh);
        AppLog.Run("Refresh hydraulics", Hydraulics.Refresh);
        AppLog.Run("Refresh underlay properties", Underlay.Refresh);
        AppLog.Run("Refresh CAD reference", Cad.Refresh);
        AppLog.Run("Refresh color palettes", Palette.Refresh);
        AppLog.Run("Refresh project checks", Problems.Refresh);
        AppLog.Run("Refresh check settings", CheckSettings.Refresh);
        // Sheet-specific lists are only recalculated while their sheet is shown.
        if (IsRoomsSheet)
        {
            AppLog.Run("Refresh rooms schedule", Explication.Refresh);
        }

        if (IsEstimateSheet)
        {
            AppLog.Run("Refresh estimate", Estimate.Refresh);
        }

        if (IsControlSheet)
        {
            AppLog.Run("Refresh renovation control", Renovation.Refresh);
        }

        // Demolition counts demolished elements; the partitions sheet counts new ones.
        if (IsRemodellingSheet)
        {
            Quantities.Refresh(SelectedSheet.Kind == SheetKind.Demolition
                ? ElementStatus.Demolished
                : ElementStatus.New);
        }

        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(ProjectCaption));
        OnPropertyChanged(nameof(StatusText));
        RefreshTutorial();
    }

    /// <summary>
    /// Redraws the scene for one plan variant and keeps the selection across the rebuild by
    /// matching item tags.
    /// </summary>
    private void ShowPlan(PlanVariant plan)
    {
        // Remember the current selection so it can be restored on the rebuilt scene.
        var selected = context.SelectedTags<object>().ToHashSet();
        // The floor is looked up before the elevation branch, although only the plan branch below
        // uses it.
        var floor = Document.Project.Floor(Document.Floor);
        // An elevation page has no plan items to keep, so the selection is cleared and the flag is
        // set for the next plan drawing.
        if (IsElevationView)
        {
            showingElevation = true;
            Plan.ShowElevation(Elevations.Page);
            context.Selection?.Clear();
            RefreshProperties();
            return;
        }

        Plan.Show(
            plan,
            PresentationOf(SelectedSheet),
            floor.CeilingHeight,
            Document.Project.Settings,
            CatalogFile.Of(Document.Project),
            FixtureCatalog.Of(Document.Project));
        Plan.Underlay.Show(floor.Underlay, Document.Project.Attachments);
        Plan.CadReference.Show(floor.CadReference);
        Plan.ShowJournal(
            Document.Project.Control.Journal.Where(entry => entry.Floor == Document.Floor && entry.Variant == Document.Variant),
            Document.Project.Settings.DrawingScale);
        // Tags picked before the rebuild are mapped onto the new scene items; items without a tag
        // are never picked.
        if (context.Selection is { } selection && selected.Count > 0)
        {
            selection.Replace(Plan.SelectableItems.Where(item => item.Tag is not null && selected.Contains(item.Tag)));
        }
        else if (showingElevation && Elevations.Selected is { } elevation)
        {
            // After leaving an elevation with nothing else selected, the room of the last
            // elevation is selected on the plan and brought into view.
            context.Selection?.Replace(Plan.Rooms.Items.Where(item => Equals(item.Tag, elevation.Room)));
            FocusSelection();
        }

        showingElevation = false;
        RefreshProperties();
    }

    /// <summary>
    /// Sends each selected tag type to its editor: walls, openings, objects, fixtures, height marks
    /// and notes by type, while the trade panels get the whole selection.
    /// </summary>
    private void RefreshProperties()
    {
        var selected = context.SelectedTags<object>().ToArray();
        Properties.Show(selected.OfType<WallId>());
        OpeningProperties.Show(selected.OfType<OpeningId>());
        ObjectProperties.Show(selected.OfType<PlanObjectId>());
        FixtureProperties.Show(selected.OfType<FixtureId>());
        Services.ShowSelection(selected);
        Electrical.ShowSelection(selected);
        LowVoltage.ShowSelection(selected);
        HeightMarkProperties.Show(selected.OfType<HeightMarkId>());
        NoteProperties.Show(selected.OfType<PlanNoteId>());
        // In elevation view the room editor shows the room of the chosen elevation instead of any
        // canvas selection.
        RoomProperties.Show(IsElevationView && Elevations.Selected is { } elevation
            ? [elevation.Room]
            : selected.OfType<RoomId>());
        // The wall-finish face is chosen from the shown wall and side; FirstOrDefault sets it to
        // null when no face matches.
        if (IsElevationView && Elevations.Selected is { } shown)
        {
            RoomProperties.WallFinishes.Face = RoomProperties.WallFinishes.Faces
                .FirstOrDefault(face => face.Wall == shown.Wall && face.Side == shown.Side);
        }
    }

    private async Task<bool> SaveTo(string path)
    {
        // A field still being edited is committed first so its value goes into the file.
        CommitFocusedField?.Invoke();
        try
        {
            // Backups go to the application's backups folder, and the file records the writing
            // version.
            Document.Save(path, new ProjectFileOptions
            {
                BackupDirectory = paths.Backups,
                WrittenBy = "ZenriZo " + AppLog.Version,
            });
            // After a successful save the recovery copy is deleted, the path goes to the recent
            // list, and the caption drops its asterisk.
            recovery.Discard(Document.RecoveryKey);
            recent.Add(path, DateTime.Now);
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(ProjectCaption));
            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ProjectFileException)
        {
            AppLog.Warning(exception, "Cannot save {Path}", path);
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SaveFailed, exception.Message));
            return false;
        }
    }

    /// <summary>
    /// Returns true when there is nothing to lose or the user chose not to save; Save returns only
    /// after a successful save, and Cancel or closing the dialog returns false.
    /// </summary>
    private async Task<bool> ConfirmDiscard()
    {
        if (!Document.IsDirty)
        {
            return true;
        }

        return await context.Shell.AskSaveChanges(Document.DisplayName) switch
        {
            SaveDecision.Save => await Save(),
            SaveDecision.DontSave => true,
            _ => false,
        };
    }

    /// <summary>
    /// Maps a project-file error to a message; any error other than the three listed is reported as
    /// a corrupted file.
    /// </summary>
    private static string MessageFor(ProjectFileException exception) => exception.Error switch
    {
        ProjectFileError.NotAFile => Strings.OpenNotAProject,
        ProjectFileError.NewerVersion => Strings.OpenNewerVersion,
        ProjectFileError.TooLarge => Strings.OpenTooLarge,
        _ => Strings.OpenCorrupted,
    };

    // --- Project settings and templates -----------------------------------

    /// <summary>Selected project template in a new-project sheet.</summary>
    [ObservableProperty]
    public partial ProjectTemplateEntry? SelectedTemplate { get; set; }

    public IReadOnlyList<ProjectTemplateEntry> Templates { get; private set; } = Array.Empty<ProjectTemplateEntry>();

    /// <summary>
    /// The template list is reloaded from disk, and the first template is selected; Templates[0]
    /// requires at least one entry.
    /// </summary>
    private void RefreshTemplates()
    {
        Templates = new TemplateLibrary(paths.Templates).List();
        SelectedTemplate = Templates[0];
        OnPropertyChanged(nameof(Templates));
    }

    [RelayCommand]
    private async Task CreateFromTemplate()
    {
        // The template is captured before the discard dialog so that selection changes meanwhile
        // do not alter what is created.
        var template = SelectedTemplate;
        if (template is null || !await ConfirmDiscard())
        {
            return;
        }

        try
        {
            // A template with a file is loaded off the UI thread; a built-in template is generated
            // from its bedroom count, which must then be set, and takes the current catalog.
            var project = template.Path is { } path
                ? await Task.Run(() => ProjectFile.Load(path))
                : ProjectTemplates.Example(
                    template.Bedrooms!.Value,
                    template.Name,
                    Strings.DefaultFloorName,
                    Strings.DefaultVariantName) with { Catalog = catalogs.Current };
            // The result is brought in as an imported document with the template name, and the
            // tutorial is offered as for a new project.
            Replace(ProjectDocument.Imported(ProjectTemplates.FromProject(project, template.Name)));
            IsStartVisible = false;
            StartTutorial();
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot create project from template");
            await context.Shell.ShowError(Strings.TemplateFailed);
        }
    }

    [RelayCommand]
    private async Task SaveTemplate()
    {
        var source = Document.Project;
        var name = await context.Shell.AskText(Strings.TemplateSave, Strings.TemplateQuestion);
        // Only a cancelled dialog stops here; the name entered goes to the template library as it
        // is.
        if (name is null)
        {
            return;
        }

        try
        {
            await Task.Run(() => new TemplateLibrary(paths.Templates).Keep(source, name));
            RefreshTemplates();
            await context.Shell.ShowInfo(Strings.TemplateSaved);
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot save local project template");
            await context.Shell.ShowError(Strings.TemplateFailed);
        }
    }

    [RelayCommand]
    private void OpenTemplatesFolder() => context.Shell.OpenFolder(paths.Templates);

    [RelayCommand]
    private async Task ImportTemplate()
    {
        var path = await context.Shell.PickTemplateToOpen();
        if (path is null)
        {
            return;
        }

        try
        {
            // 8388608 bytes is 8 × 1024 × 1024, the 8 MiB in the message; larger files are
            // rejected before being read, and the catch shows the template error.
            if (new FileInfo(path).Length > 8388608L)
            {
                throw new InvalidDataException("Template file exceeds 8 MiB.");
            }

            var project = await Task.Run(() => ProjectFile.Load(path));
            // An imported template is stored under the name saved in the project file.
            await Task.Run(() => new TemplateLibrary(paths.Templates).Keep(project, project.Name));
            RefreshTemplates();
            await context.Shell.ShowInfo(Strings.TemplateSaved);
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot import project template");
            await context.Shell.ShowError(Strings.TemplateFailed);
        }
    }

    [RelayCommand]
    private async Task ExportSettings()
    {
        // The project and preferences are read before the file dialog, so the file holds the state
        // from the moment of the command.
        var source = Document.Project;
        var preferences = Preferences.Configuration;
        var path = await context.Shell.PickSettingsToSave();
        if (path is null)
        {
            return;
        }

        try
        {
            await Task.Run(() => SettingsTransferFile.Save(source, preferences, path));
            await context.Shell.ShowInfo(Strings.SettingsExported);
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot export project settings");
            await context.Shell.ShowError(Strings.SettingsFailed);
        }
    }

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private async Task ImportSettings()
    {
        // The document and its project are captured before any dialog, so later steps can tell
        // whether they changed meanwhile.
        var document = Document;
        var before = document.Project;
        var path = await context.Shell.PickSettingsToOpen();
        if (path is null)
        {
            return;
        }

        try
        {
            // Same 8 MiB limit as template import, checked before reading.
            if (new FileInfo(path).Length > 8388608L)
            {
                throw new InvalidDataException("Settings file exceeds 8 MiB.");
            }

            var source = await Task.Run(() => SettingsTransferFile.Read(path));

            var next = ProjectTemplates.ApplySettings(before, source.Project);
            // The merged project is written to a throwaway memory stream first, so a result that
            // cannot be written fails before the user is asked.
            using (var probe = new MemoryStream())
            {
                ProjectFile.Write(next, probe);
            }

            if (!await context.Shell.AskYesNo(Strings.SettingsImport, Strings.SettingsConfirm))
            {
                return;
            }

            // Окно предупреждения занимает экран; к этому времени документ уже
            // могли заменить или изменить — не перетираем чужую работу настройками.
            if (!ReferenceEquals(document, Document) || !ReferenceEquals(before, Document.Project))
            {
                await context.Shell.ShowError(Strings.AccessDrawingChanged);
                return;
            }

            // Applied to the captured document as one undoable step; preferences from the file,
            // when present, are applied after the project.
            document.Apply(next, Strings.SettingsUndo);
            if (source.Preferences is { } preferences)
            {
                Preferences.Apply(preferences);
            }
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot import project settings");
            await context.Shell.ShowError(Strings.SettingsFailed);
        }
    }

    // --- First-run scenario ---------------------------------------------

    /// <summary>Non-modal checklist must not obstruct canvas work.</summary>
    [ObservableProperty]
    public partial bool IsTutorialVisible { get; set; }

    /// <summary>
    /// The step is stored in the preferences, so it survives restarts; steps run 0 to 7, and the
    /// heading shows it as 1 to 8 of 8.
    /// </summary>
    public int TutorialStep => Preferences.Configuration.TutorialStep;
    public string TutorialHeading => string.Format(
        System.Globalization.CultureInfo.CurrentCulture, Strings.TutorialHeading, TutorialStep + 1, 8);
    public string TutorialText => TutorialStep switch
    {
        0 => Strings.TutorialRoom,
        1 => Strings.TutorialName,
        2 => Strings.TutorialFurniture,
        3 => Strings.TutorialFinish,
        4 => Strings.TutorialEstimate,
        5 => Strings.TutorialSave,
        6 => Strings.TutorialAlbum,
        _ => Strings.TutorialDone,
    };
    /// <summary>
    /// Each step waits for its own condition; steps 4 and 6 rely on flags set by visiting the
    /// estimate sheet and the album in this session, step 5 on a saved and clean file, and step 7
    /// is always ready.
    /// </summary>
    public bool TutorialCanAdvance => IsTutorialVisible && TutorialStep switch
    {
        0 => Document.Plan.Rooms.Count > 0,
        1 => Document.Plan.Rooms.Values.Any(room => !string.IsNullOrWhiteSpace(room.Name)),
        2 => Document.Plan.Fixtures.Values.Any(fixture =>
            FixtureCatalog.Of(Document.Project).Type(fixture.Type)?.Discipline is FixtureDiscipline.Plumbing or FixtureDiscipline.Heating),
        3 => Document.Plan.Rooms.Values.Any(room =>
            Enum.GetValues<FinishSurface>().Any(surface => room.Finish.For(surface) is not null)),
        4 => tutorialEstimateVisited,
        5 => Document.FilePath is not null && !Document.IsDirty,
        6 => tutorialAlbumVisited,
        _ => true,
    };
    public string TutorialState => TutorialCanAdvance ? Strings.TutorialReady : Strings.TutorialWaiting;

    /// <summary>
    /// The checklist opens only if it was never completed and the document can be edited.
    /// </summary>
    private void StartTutorial()
    {
        if (!Preferences.Configuration.TutorialCompleted && CanEdit)
        {
            IsTutorialVisible = true;
            RefreshTutorial();
        }
    }

    [RelayCommand]
    private void OpenTutorial()
    {
        // Reopening a finished tutorial resets it to the first step.
        if (Preferences.Configuration.TutorialCompleted)
        {
            Preferences.Apply(Preferences.Configuration with { TutorialCompleted = false, TutorialStep = 0 });
        }

        IsTutorialVisible = true;
        RefreshTutorial();
    }

    [RelayCommand]
    private void SkipTutorial()
    {
        Preferences.Apply(Preferences.Configuration with { TutorialCompleted = true });
        IsTutorialVisible = false;
        RefreshTutorial();
    }

    [RelayCommand(CanExecute = nameof(TutorialCanAdvance))]
    private void TutorialNext()
    {
        // Checked again because the command can be run while its CanExecute state is stale.
        if (!TutorialCanAdvance)
        {
            return;
        }

        // Step 7 is the last one, so moving on from it marks the tutorial complete and hides it.
        if (TutorialStep == 7)
        {
            SkipTutorial();
            return;
        }

        Preferences.Apply(Preferences.Configuration with { TutorialStep = TutorialStep + 1 });
        RefreshTutorial();
    }

    [RelayCommand]
    private void TutorialPrevious()
    {
        // Step 0 is the floor; going back from it does nothing.
        if (TutorialStep > 0)
        {
            Preferences.Apply(Preferences.Configuration with { TutorialStep = TutorialStep - 1 });
            RefreshTutorial();
        }
    }

    [RelayCommand]
    private async Task TutorialAction()
    {
        if (!CanEdit)
        {
            return;
        }

        // Each step runs the action it asks for: add a room on the survey sheet, select the first
        // room on the rooms sheet, place a fixture, open the estimate sheet, save, or open the
        // album.
        switch (TutorialStep)
        {
            case 0:
                SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Survey);
                await Tools.AddRoomCommand.ExecuteAsync(null);
                break;
            case 1 or 3:
                SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Rooms);
                // Nothing is selected when the rooms sheet has no rooms.
                if (Plan.Rooms.Items.FirstOrDefault() is { } room)
                {
                    context.Selection?.Replace([room]);
                    FocusSelection();
                }

                break;
            case 2:
                SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Furniture);
                FixtureTools.PlaceCommand.Execute(null);
                break;
            case 4:
                SelectedSheet = Sheets.Single(sheet => sheet.Kind == SheetKind.Estimate);
                break;
            case 5:
                await Save();
                break;
            case 6:
                await OpenAlbum();
                break;
            default:
                SkipTutorial();
                break;
        }

        RefreshTutorial();
    }

    /// <summary>
    /// Re-announces every tutorial property and the Next command, because they all depend on
    /// preferences, visit flags and document state that change elsewhere.
    /// </summary>
    private void RefreshTutorial()
    {
        OnPropertyChanged(nameof(TutorialStep));
        OnPropertyChanged(nameof(TutorialHeading));
        OnPropertyChanged(nameof(TutorialText));
        OnPropertyChanged(nameof(TutorialState));
        OnPropertyChanged(nameof(TutorialCanAdvance));
        TutorialNextCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Ceiling height given to new projects by NewDocument: 2700 mm.
    /// </summary>
    private static readonly Length DefaultCeilingHeight = Length.Mm(2700);

    // Picking a separate fixture kind for every drawing and custom page is a
    // bookkeeping burden; keep the last explicit type per page without
    // persisting transient selection state in the project.
    private readonly Dictionary<(SheetKind Kind, CustomSheetId? Custom), string> selectedFixtureTypes = [];
}
