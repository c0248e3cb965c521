/*
 * Lets the user put fixtures on the plan canvas, turning canvas gestures into undoable document
 * edits. ShowTrades, the search text and the favourites filter all go through RefreshTypes, which
 * rebuilds Types and keeps SelectedType pointing at the same code where it can. Place, DrawShape
 * and DrawKitchen arm one of three tools through the shared survey tools. Their events then call
 * Add, CreateShape and AddKitchen. Every operation reports through the single Error property, and
 * each successful path clears it.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace ZenriZo.App.ViewModels;

public sealed partial class FixtureToolsViewModel : ObservableObject
{
    /// <summary>
    /// Document and project are read through context each time they are used; this class never
    /// keeps its own copy.
    /// </summary>
    private readonly EditorContext context;
    /// <summary>
    /// Shared with survey, so ActiveTool is the only armed gesture; Use(null) disarms whatever is
    /// active.
    /// </summary>
    private readonly SurveyToolsViewModel tools;
    private readonly PlacePointTool placeTool;
    private readonly PolylineTool shapeTool;
    private readonly TwoPointTool kitchenTool;
    /// <summary>
    /// Set only by ShowTrades. It filters the type list, drives IsAvailable and CanBuildKitchen,
    /// and supplies the fallback discipline for new custom types.
    /// </summary>
    private ImmutableHashSet<FixtureDiscipline> trades = ImmutableHashSet<FixtureDiscipline>.Empty;
    [ObservableProperty]
    private string kitchenWidthsText = "600 600 600 600";
    [ObservableProperty]
    private bool kitchenWallMounted;
    [ObservableProperty]
    private bool kitchenCountertop = true;
    [ObservableProperty]
    private bool kitchenBacksplash = true;
    [ObservableProperty]
    private bool kitchenFrontOnRight = true;
    [RelayCommand]
    private void DrawKitchen() => tools.Use(kitchenTool);
    /// <summary>Places the selected module set; a full history item covers every generated fixture and attachment.</summary>
    /// <param name="start">First cabinet centre.</param>
    /// <param name="end">Last cabinet centre; the line direction becomes the wall/front rotation.</param>
    public void AddKitchen(Avalonia.Point start, Avalonia.Point end)
    {
        // Example: "600;450 900" yields 600, 450 and 900 mm. Text with no tokens gives an empty
        // list, which is still passed to Build.
        List<Length> widths = [];
        foreach (var text in KitchenWidthsText.Split([' ', ';', '\t'], StringSplitOptions.RemoveEmptyEntries))
        {
            // A single unparseable or non-positive token aborts the whole kitchen before anything
            // is built, reusing the fit message.
            if (!Length.TryParse(text, LengthUnit.Mm, out var width) || !width.IsPositive)
            {
                Error = Strings.KitchenDoesNotFit;
                return;
            }
            widths.Add(width);
        }
        try
        {
            // Any exception from Build, such as modules that cannot be laid out, is caught below
            // and reported as a fit error.
            var built = KitchenLayout.Build(Catalog,
                                            PlanPoint.FromComputed(new Vec2(start.X, start.Y)),
                                            PlanPoint.FromComputed(new Vec2(end.X, end.Y)),
                                            widths,
                                            KitchenWallMounted,
                                            KitchenCountertop,
                                            KitchenBacksplash,
                                            KitchenFrontOnRight);
            // Every generated fixture is added in one EditPlan call, keyed by its id, so one undo
            // removes the whole kitchen.
            context.Document.EditPlan(plan => plan with { Fixtures = plan.Fixtures.AddRange(built.Select(fixture => KeyValuePair.Create(fixture.Id, fixture))) },
                                      Strings.UndoKitchen);
            Error = null;
        }
        catch (Exception error)
        {
            AppLog.Warning(error, "Cannot build modular kitchen");
            Error = Strings.KitchenDoesNotFit;
        }
    }
    [ObservableProperty]
    public partial string? Error { get; private set; }
    [ObservableProperty]
    private string searchText = "";
    [ObservableProperty]
    private bool favoritesOnly;
    [ObservableProperty]
    public partial IReadOnlyList<Choice<FixtureType>> Types { get; private set; } = [];
    /// <summary>
    /// True while a click in a view adds an instance. The selection and keyboard stay active, so
    /// one type can be placed repeatedly.
    /// </summary>
    public bool IsPlacementActive => ReferenceEquals(tools.ActiveTool, placeTool);
    /// <summary>Prompt shown while the selected type is being placed.</summary>
    public string PlacementHint => string.Format(CultureInfo.CurrentCulture, Strings.FixturePlacementHint, SelectedType?.Label ?? "");
    public PassagesViewModel Passages { get; }
    /// <param name="context">The current project being edited.</param>
    /// <param name="tools">Map tools shared with survey so only one canvas gesture is active.</param>
    public FixtureToolsViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        this.context = context;
        this.tools = tools;
        // Passages gets a getter rather than a document, so it always works on the current one.
        Passages = new PassagesViewModel(() => context.Document, tools);
        // The prompt is a lambda, so RefreshPrompt picks up the hint for the selection current at
        // that moment.
        placeTool = new PlacePointTool(() => PlacementHint);
        placeTool.Placed += (_, point) => Add(point);
        // IsPlacementActive is computed from the shared tools, so its change must be relayed
        // whenever ActiveTool changes there.
        tools.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(SurveyToolsViewModel.ActiveTool))
                OnPropertyChanged(nameof(IsPlacementActive));
        };
        shapeTool = new PolylineTool(Strings.PromptCustomFixture);
        // The event handler awaits CreateShape inside AppLog.RunAsync under a descriptive label.
        shapeTool.Completed += async (_, points) => await AppLog.RunAsync("Create custom fixture shape", () => CreateShape(points));
        kitchenTool = new TwoPointTool(Strings.PromptKitchenStart, Strings.PromptKitchenEnd);
        // The two clicked points become the first and last cabinet centres.
        kitchenTool.Placed += (_, points) => AddKitchen(points.Item1, points.Item2);
    }
    /// <summary>Project + custom catalogue exactly as the selected levels consume it.</summary>
    public FixtureCatalog Catalog => FixtureCatalog.Of(context.Document.Project);
    /// <summary>True after selected categories expose an exact kitchen module.</summary>
    public bool CanBuildKitchen => trades.Contains(FixtureDiscipline.Furniture);
    /// <summary>Project-scoped star label; the catalogue value remains language-neutral.</summary>
    public string FavoriteButtonText => SelectedType is not null && context.Document.Project.FavoriteFixtures.Contains(SelectedType.Value.Code)
        ? Strings.FixtureUnfavorite : Strings.FixtureFavorite;
    [RelayCommand(CanExecute = nameof(CanUseSelectedType))]
    private void ToggleFavorite()
    {
        if (SelectedType is null)
            return;
        var document = context.Document;
        var favorites = document.Project.FavoriteFixtures;
        // Adds the code if absent and removes it if present, as one undoable project change.
        document.Apply(document.Project with { FavoriteFixtures = favorites.Contains(SelectedType.Value.Code)
            ? favorites.Remove(SelectedType.Value.Code) : favorites.Add(SelectedType.Value.Code) },
                       Strings.UndoFixtureCatalog);
    }
    [RelayCommand]
    private void DrawShape() => tools.Use(shapeTool);
    /// <summary>Stores an actual outline; therefore the symbol follows walls/openings and estimation can cut it.</summary>
    public async Task CreateShape(IReadOnlyList<Avalonia.Point> points)
    {
        // Fewer than three points cannot enclose an area.
        if (points.Count < 3)
        {
            Error = Strings.FixtureShapeInvalid;
            return;
        }
        var coordinates = points.Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y))).ToArray();
        // Size comes from the bounding box and the centre is the box centre. Example: (0,0),
        // (1000,0), (1000,500) gives width 1000, depth 500 and centre (500,250).
        var width = coordinates.Max(point => point.X) - coordinates.Min(point => point.X);
        var depth = coordinates.Max(point => point.Y) - coordinates.Min(point => point.Y);
        var center = PlanPoint.Mm((coordinates.Max(point => point.X) + coordinates.Min(point => point.X)) / 2,
                                  (coordinates.Max(point => point.Y) + coordinates.Min(point => point.Y)) / 2);
        // Points that all lie on one horizontal or vertical line give zero width or depth.
        if (width <= 0 || depth <= 0)
        {
            Error = Strings.FixtureShapeInvalid;
            return;
        }
        // The name is asked only after the geometry passes. Cancelling or entering blank text
        // stops quietly without setting Error.
        var name = await context.Shell.AskText(Strings.FixtureCustomType, Strings.FixtureShapeName);
        if (name is null || string.IsNullOrWhiteSpace(name))
            return;
        // The code is "custom-" plus a 32-hex-digit GUID. The discipline is the selected type's,
        // else the lowest trade in sort order, else the enum default when trades is empty.
        var type = new FixtureType("custom-" + Guid.NewGuid().ToString("N"), name.Trim(),
                                   SelectedType?.Value.Discipline ?? trades.Order().FirstOrDefault(),
                                   FixtureSymbol.WorkTopCounter, Length.Mm(width), Length.Mm(depth), Length.Zero, Length.Zero,
                                   ImmutableArray<string>.Empty)
        { Outline = ImmutableCollectionsMarshal.AsImmutableArray(coordinates.Select(point => PlanPoint.Mm(
            point.X - center.X, point.Y - center.Y)).ToArray()) };
        // The new type is validated alone in a throwaway catalogue, so a bad outline never reaches
        // the document.
        try { new FixtureCatalog([type]).Validate(); }
        catch (InvalidDataException error)
        {
            AppLog.Warning(error, "Invalid custom fixture shape");
            Error = Strings.FixtureShapeInvalid;
            return;
        }
        var document = context.Document;
        var instance = Fixture.Create(type, center);
        // Adding the type and placing its instance on the current floor and variant happen in one
        // Apply, so both are undone together.
        document.Apply((document.Project with { CustomFixtureTypes = document.Project.CustomFixtureTypes.Add(type) })
            .UpdateVariant(document.Floor, document.Variant,
                           plan => plan with { Fixtures = plan.Fixtures.Add(instance.Id, instance) }), Strings.UndoFixtureCatalog);
        RefreshTypes();
        // The new type is selected if the current filters list it; otherwise the previous
        // selection stays.
        SelectedType = Types.FirstOrDefault(choice => choice.Value.Code == type.Code) ?? SelectedType;
        Error = null;
    }
    /// <summary>Creates a custom type from the selected fixture, or else from the selected type, scaling its outline.</summary>
    [RelayCommand]
    private async Task CreateType()
    {
        var name = await context.Shell.AskText(Strings.FixtureCustomType, Strings.FixtureCustomTypeName);
        if (name is null || string.IsNullOrWhiteSpace(name))
            return;
        // Takes the first selected fixture tag that still exists in the current plan.
        var selected = context.SelectedTags<FixtureId>()
                              .Where(context.Document.Plan.Fixtures.ContainsKey)
                              .Select(id => context.Document.Plan.Fixtures[id])
                              .FirstOrDefault();
        // A selected fixture wins over the selected type as the template, and its catalogue type
        // supplies discipline, symbol and outline.
        var template = selected is not null ? Catalog.Type(selected.Type) : SelectedType?.Value;
        // Instance dimensions override template dimensions. Without either, the type falls back to
        // 600 × 600 mm with zero height and elevation.
        var custom = new FixtureType("custom-" + Guid.NewGuid().ToString("N"), name.Trim(),
                                     template?.Discipline ?? trades.Order().FirstOrDefault(),
                                     template?.Symbol ?? FixtureSymbol.WorkTopCounter,
                                     selected?.Width ?? template?.Width ?? Length.Mm(600),
                                     selected?.Depth ?? template?.Depth ?? Length.Mm(600),
                                     selected?.Height ?? template?.Height ?? Length.Zero,
                                     selected?.Elevation ?? template?.Elevation ?? Length.Zero,
                                     ImmutableArray<string>.Empty)
        {
            EstimateAs = template?.EstimateAs
                         ?? (template is not null && FixtureCatalog.BuiltIn().Type(template.Code) is not null ? template.Code : null)
        };
        // The outline is scaled per axis to the new size. For example, a template 600 wide copied
        // from a 900-wide fixture has its X values multiplied by 1.5.
        if (template is not null && !template.Outline.IsDefaultOrEmpty)
            custom = custom with { Outline = ImmutableCollectionsMarshal.AsImmutableArray(template.Outline.Select(point => PlanPoint.Mm(
                point.X * custom.Width.Millimetres / template.Width.Millimetres,
                point.Y * custom.Depth.Millimetres / template.Depth.Millimetres)).ToArray()) };
        var document = context.Document;
        // Only the type is added; unlike CreateShape, no instance is placed.
        document.Apply(document.Project with { CustomFixtureTypes = document.Project.CustomFixtureTypes.Add(custom) },
                       Strings.UndoFixtureCatalog);
        RefreshTypes();
        SelectedType = Types.FirstOrDefault(choice => choice.Value.Code == custom.Code) ?? SelectedType;
        Error = null;
    }
    [RelayCommand]
    private async Task ImportCatalog()
    {
        var path = await context.Shell.PickFixtureCatalogToOpen();
        if (path is null)
            return;
        try
        {
            using var stream = File.OpenRead(path);
            var imported = FixtureCatalog.Read(stream);
            var document = context.Document;
            // Imported types replace existing custom types with the same ordinal code, and the
            // rest are kept ahead of them. Existing A, B plus imported B′, C gives A, B′, C.
            var built = document.Project.CustomFixtureTypes
                                .Where(type => !imported.Types.Any(candidate => string.Equals(candidate.Code, type.Code, StringComparison.Ordinal)))
                                .Concat(imported.Types)
                                .ToArray();
            var project = document.Project with { CustomFixtureTypes = ImmutableCollectionsMarshal.AsImmutableArray(built) };
            // The merged catalogue is validated before Apply, so an invalid import leaves the
            // project unchanged.
            FixtureCatalog.Of(project).Validate();
            document.Apply(project, Strings.UndoFixtureCatalog);
            Error = null;
        }
        catch (InvalidDataException error)
        {
            AppLog.Warning(error, "Invalid fixture catalogue");
            Error = Strings.FixtureCatalogInvalid;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(error, "Cannot import fixture catalogue");
            Error = string.Format(CultureInfo.CurrentCulture, Strings.FixtureCatalogFailed, error.Message);
        }
    }
    [RelayCommand]
    private async Task ExportCatalog()
    {
        var path = await context.Shell.PickFixtureCatalogToSave();
        if (path is null)
            return;
        try
        {
            // The catalogue is serialised to memory first, so the file is written only after Write
            // has finished.
            using var content = new MemoryStream();
            FixtureCatalog.Write(Catalog, content);
            await File.WriteAllBytesAsync(path, content.ToArray());
            Error = null;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(error, "Cannot export fixture catalogue");
            Error = string.Format(CultureInfo.CurrentCulture, Strings.FixtureCatalogFailed, error.Message);
        }
    }
    /// <summary>Tool panel follows the selected categories; hides when none are plottable.</summary>
    public bool IsAvailable => trades.Count > 0;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PlaceCommand), nameof(ToggleFavoriteCommand))]
    private Choice<FixtureType>? selectedType;
    /// <summary>
    /// The favourite label and the placement hint both depend on the selection; the armed tool's
    /// prompt is refreshed to match.
    /// </summary>
    partial void OnSelectedTypeChanged(Choice<FixtureType>? value)
    {
        OnPropertyChanged(nameof(FavoriteButtonText));
        OnPropertyChanged(nameof(PlacementHint));
        placeTool.RefreshPrompt();
    }
    /// <param name="trades">Visible project category; empty hides the tab.</param>
    public void ShowTrades(ImmutableHashSet<FixtureDiscipline> trades)
    {
        // Passages is refreshed along with the types when the visible trades change.
        this.trades = trades;
        Passages.Refresh();
        RefreshTypes();
    }

    partial void OnSearchTextChanged(string value) => RefreshTypes();

    partial void OnFavoritesOnlyChanged(bool value) => RefreshTypes();

    private void RefreshTypes()
    {
        // The code is remembered so the same type stays selected after the list is rebuilt. If it
        // is gone, the first item is chosen, or null when the list is empty.
        var chosen = SelectedType?.Value.Code;
        var catalog = Catalog;
        List<Choice<FixtureType>> available = [];
        // A type is listed when its discipline is in trades, the search text matches its name
        // (culture-aware, case-insensitive) or its code (ordinal, case-insensitive), and, when
        // FavoritesOnly is set, it is a project favourite.
        available.AddRange(catalog.Types
                                  .Where(type => trades.Contains(type.Discipline)
                                                 && (string.IsNullOrWhiteSpace(SearchText)
                                                     || type.Name.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase)
                                                     || type.Code.Contains(SearchText, StringComparison.OrdinalIgnoreCase))
                                                 && (!FavoritesOnly || context.Document.Project.FavoriteFixtures.Contains(type.Code)))
                                  .Select(type => new Choice<FixtureType>(type, type.Name)));
        // A fresh collection is assigned, so the Types setter raises a change.
        Types = [.. available];
        SelectedType = Types.FirstOrDefault(type => type.Value.Code == chosen) ?? Types.FirstOrDefault();
        // These derived properties depend on trades or the selection but are computed, so their
        // changes are raised by hand.
        OnPropertyChanged(nameof(IsAvailable));
        OnPropertyChanged(nameof(FavoriteButtonText));
        OnPropertyChanged(nameof(CanBuildKitchen));
        // A click with no placeable type has nowhere to go. If the panel was set to zero trades
        // while the tool was armed, disarm it.
        if ((ReferenceEquals(tools.ActiveTool, placeTool) || ReferenceEquals(tools.ActiveTool, shapeTool)) && trades.Count == 0)
            tools.Use(null);
    }
    [RelayCommand(CanExecute = nameof(CanUseSelectedType))]
    private void Place() => tools.Use(placeTool);
    /// <summary>
    /// Used by both Place and ToggleFavorite; the attribute on selectedType re-queries it whenever
    /// the selection changes.
    /// </summary>
    private bool CanUseSelectedType() => SelectedType is not null;
    /// <summary>Places an instance defaulted from its type. The canvas calls this on a view click.</summary>
    public void Add(Avalonia.Point at)
    {
        // The selection is captured once, so the log, the creation and the error message all refer
        // to the same type.
        var type = SelectedType;
        if (type is null)
            return;
        AppLog.Information("Place fixture type {Type} at {X}, {Y}", type.Value.Code, at.X, at.Y);
        try
        {
            // The instance takes its defaults from the type; each click is its own undo entry.
            var fixture = Fixture.Create(type.Value, PlanPoint.FromComputed(new Vec2(at.X, at.Y)));
            context.Document.EditPlan(plan => plan with { Fixtures = plan.Fixtures.Add(fixture.Id, fixture) },
                                      Strings.UndoAddFixture);
            Error = null;
        }
        catch (Exception error)
        {
            // Any failure is logged with the type code and shown as the generic operation-failed
            // message.
            AppLog.Error(error, "Cannot place fixture type {Type}", type.Value.Code);
            Error = Strings.OperationFailed;
        }
    }
}
