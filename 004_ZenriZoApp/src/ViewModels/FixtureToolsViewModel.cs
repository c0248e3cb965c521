/*
 * Backs the fixture panel, where fixtures are placed by tapping a point, drawn as a free shape, or
 * laid out as a kitchen run between two points. Each of the three canvas tools is handed to the
 * shared tool host and reports back through an event to Add, CreateShape or AddKitchen, and each
 * of these makes a single undoable document edit. RefreshTypes rebuilds the group list and the
 * tile grid from the project catalogue, filtered by the view's trades, the chosen group, the
 * search text and favourites. Until ShowTrades supplies trades, no type fits and the grid stays
 * empty. Failures are reported through Error rather than thrown.
 */
using System.Collections.Immutable;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.App.Services;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;
using PolylineTool = ZenriZo.App.Editing.PolylineTool;
using SkiaSharp;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// The fixtures of the view being edited: pick a fixture type from the
/// catalogue, then tap the place to put it there. What may be placed depends on the
/// kinds of fixture the view allows. The catalogue can be replaced from a file or
/// exported to one.
/// </summary>
public sealed partial class FixtureToolsViewModel : ObservableObject
{
    /// <summary>
    /// Supplies the document and the shell dialogs; the document is read afresh at each use, never
    /// cached here.
    /// </summary>
    private readonly EditorContext context;
    /// <summary>
    /// Owns the active canvas tool; Use swaps it, and Use(null) puts the current tool down.
    /// </summary>
    private readonly SurveyToolsViewModel tools;
    private readonly PlacePointTool placeTool;
    private readonly PolylineTool shapeTool;
    private readonly TwoPointTool kitchenTool;
    /// <summary>
    /// Guards RefreshTypes against re-entry, because setting SelectedGroup inside it triggers
    /// another refresh.
    /// </summary>
    private bool refreshingTypes;
    /// <summary>Which kinds of fixture this view may place, or none on a sheet with none.</summary>
    private ImmutableHashSet<FixtureDiscipline> trades = ImmutableHashSet<FixtureDiscipline>.Empty;
    /// <summary>The passages being edited.</summary>
    public PassagesViewModel Passages { get; }
    /// <summary>
    /// Module widths for AddKitchen, in millimetres, separated by spaces, semicolons or tabs.
    /// </summary>
    [ObservableProperty] public partial string KitchenWidthsText { get; set; } = "600 600 600 600";
    /// <summary>
    /// This option and the three after it go straight to KitchenLayout.Build in declaration order.
    /// </summary>
    [ObservableProperty] public partial bool KitchenWallMounted { get; set; }
    [ObservableProperty] public partial bool KitchenCountertop { get; set; } = true;
    [ObservableProperty] public partial bool KitchenBacksplash { get; set; } = true;
    [ObservableProperty] public partial bool KitchenFrontOnRight { get; set; } = true;

    public FixtureToolsViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        this.context = context;
        this.tools = tools;
        // A delegate rather than a document, so Passages always sees the current document.
        Passages = new PassagesViewModel(() => context.Document, tools);
        // The prompt is a delegate so that RefreshPrompt re-reads PlacementHint after the
        // selection changes.
        placeTool = new PlacePointTool(() => PlacementHint);
        placeTool.Placed += (_, point) => Add(point);
        // Draws a hover ghost of the selected type; with nothing selected it draws nothing.
        placeTool.Preview = (canvas, at) =>
        {
            var choice = SelectedType;
            if (choice is null) return;
            var type = choice.Value;
            var scale = context.Document.Project.Settings.DrawingScale;
            if (FixtureItem.DrawsAsSign(type.Symbol))
            {
                // Signs get a point marker scaled by the drawing scale, for example 1.6 × 50 = 80
                // at scale 50.
                PlacePointTool.DrawPointGhost(canvas, at, 1.6 * scale);
                return;
            }
            // Other types show their width-by-depth rectangle centred on the cursor at rotation 0,
            // whatever outline the type has.
            var corners = Footprint.Corners(new Vec2(at.X, at.Y), type.Width.ToDouble(), type.Depth.ToDouble(), 0);
            using var path = new SKPath();
            path.AddPoly(corners.Select(corner => new SKPoint((float)corner.X, (float)corner.Y)).ToArray(), true);
            canvas.Canvas.DrawPath(path, canvas.Stroke(OverlayPainter.Preview));
        };
        // IsPlacementActive derives from the host's ActiveTool, so its change has to be relayed
        // here.
        tools.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(SurveyToolsViewModel.ActiveTool))
                OnPropertyChanged(nameof(IsPlacementActive));
        };
        shapeTool = new PolylineTool(Strings.PromptCustomFixture);
        // Runs through AppLog.RunAsync because the handler is async void and the name prompt
        // inside CreateShape awaits.
        shapeTool.Completed += async (_, points) =>
            await AppLog.RunAsync("Create custom fixture shape", () => CreateShape(points));
        kitchenTool = new TwoPointTool(Strings.PromptKitchenStart, Strings.PromptKitchenEnd);
        kitchenTool.Placed += (_, points) => AddKitchen(points.Item1, points.Item2);
    }

    [RelayCommand]
    private void DrawKitchen() => tools.Use(kitchenTool);

    /// <summary>
    /// Parses every width before building, so one bad token aborts the whole run. For example,
    /// "600;450 abc" stops at "abc", and a zero or negative width is rejected the same way. Empty
    /// text passes an empty list to Build.
    /// </summary>
    public void AddKitchen(Point start, Point end)
    {
        var widths = new List<Length>();
        foreach (var value in KitchenWidthsText.Split([' ', ';', '\t'], StringSplitOptions.RemoveEmptyEntries))
        {
            if (Length.TryParse(value, LengthUnit.Millimetre, out var width) && width.IsPositive)
                widths.Add(width);
            else
            {
                Error = Strings.KitchenDoesNotFit;
                return;
            }
        }
        // Any exception from layout or the edit becomes KitchenDoesNotFit, and the plan is left as
        // it was.
        try
        {
            var built = KitchenLayout.Build(Catalog, PlanPoint.FromComputed(new Vec2(start.X, start.Y)),
                PlanPoint.FromComputed(new Vec2(end.X, end.Y)), widths, KitchenWallMounted, KitchenCountertop,
                KitchenBacksplash, KitchenFrontOnRight);
            // All modules go in one EditPlan call, so one undo removes the whole kitchen.
            context.Document.EditPlan(plan => plan with
            {
                Fixtures = plan.Fixtures.AddRange(built.Select(fixture => KeyValuePair.Create(fixture.Id, fixture)))
            }, Strings.UndoKitchen);
            Error = null;
        }
        catch (Exception exception)
        {
            AppLog.Warning(exception, "Cannot build modular kitchen");
            Error = Strings.KitchenDoesNotFit;
        }
    }

    /// <summary>Whether the tool is set to place a fixture.</summary>
    public bool IsPlacementActive => tools.ActiveTool == placeTool;
    public PlacePointTool PlacementTool => placeTool;
    /// <summary>
    /// When no type is selected, the label is empty.
    /// </summary>
    public string PlacementHint => string.Format(System.Globalization.CultureInfo.CurrentCulture,
        Strings.FixturePlacementHint, SelectedType?.Label ?? "");

    [ObservableProperty] public partial string? Error { get; private set; }
    /// <summary>The case-insensitive name filter text.</summary>
    [ObservableProperty] public partial string SearchText { get; set; } = "";
    /// <summary>Whether only project favorites are shown.</summary>
    [ObservableProperty] public partial bool FavoritesOnly { get; set; }

    /// <summary>Adds or removes the selected type from project favorites.</summary>
    [RelayCommand(CanExecute = nameof(CanUseSelectedType))]
    private void ToggleFavorite()
    {
        // Flips membership of the type's code in the project favourites as one undoable project
        // change.
        var type = SelectedType;
        if (type is null) return;
        var document = context.Document;
        var favorites = document.Project.FavoriteFixtures;
        document.Apply(document.Project with
        {
            FavoriteFixtures = favorites.Contains(type.Value.Code) ? favorites.Remove(type.Value.Code) : favorites.Add(type.Value.Code)
        }, Strings.UndoFixtureCatalog);
    }

    [RelayCommand]
    private void DrawShape() => tools.Use(shapeTool);

    /// <summary>
    /// A shape needs at least three points and a bounding box with positive width and depth, so
    /// points on one horizontal or vertical line are rejected. The outline is stored relative to
    /// the box centre. For example, (0,0), (1000,0), (1000,500) gives width 1000, depth 500, centre
    /// (500,250) and outline (-500,-250), (500,-250), (500,250).
    /// </summary>
    public async Task CreateShape(IReadOnlyList<Point> points)
    {
        if (points.Count < 3)
        {
            Error = Strings.FixtureShapeInvalid;
            return;
        }
        var coordinates = points.Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y))).ToArray();
        var width = coordinates.Max(point => point.X) - coordinates.Min(point => point.X);
        var depth = coordinates.Max(point => point.Y) - coordinates.Min(point => point.Y);
        if (width <= 0 || depth <= 0)
        {
            Error = Strings.FixtureShapeInvalid;
            return;
        }
        var center = PlanPoint.Mm((coordinates.Max(point => point.X) + coordinates.Min(point => point.X)) / 2,
            (coordinates.Max(point => point.Y) + coordinates.Min(point => point.Y)) / 2);
        var name = await context.Shell.AskText(Strings.FixtureCustomType, Strings.FixtureShapeName);
        // A cancelled or blank name quits silently; nothing has been changed yet.
        if (name is null || string.IsNullOrWhiteSpace(name)) return;
        // The "custom-" prefix plus a dashless GUID gives a fresh code. The discipline comes from
        // the selected tile, or else from the lowest trade in order, or the enum default when
        // there are no trades.
        var type = new FixtureType("custom-" + Guid.NewGuid().ToString("N"), name.Trim(), SelectedType?.Value.Discipline
            ?? trades.Order().FirstOrDefault(), FixtureSymbol.Box, Length.Mm(width), Length.Mm(depth),
            Length.Zero, Length.Zero, [])
        {
            Outline = [.. coordinates.Select(point => PlanPoint.Mm(point.X - center.X, point.Y - center.Y))]
        };
        // Validates the new type on its own before the document is touched.
        try { new FixtureCatalog([type]).Validate(); }
        catch (InvalidDataException exception)
        {
            AppLog.Warning(exception, "Invalid custom fixture shape");
            Error = Strings.FixtureShapeInvalid;
            return;
        }
        var document = context.Document;
        var fixture = Fixture.Create(type, center);
        // Adds the type and the fixture in one Apply, so one undo removes both.
        document.Apply((document.Project with { CustomFixtureTypes = document.Project.CustomFixtureTypes.Add(type) })
            .UpdateVariant(document.Floor, document.Variant, plan => plan with
            {
                Fixtures = plan.Fixtures.Add(fixture.Id, fixture)
            }), Strings.UndoFixtureCatalog);
        // Selects the new type's tile only if Types already lists it; otherwise SelectedType
        // becomes null.
        SelectedType = Types.FirstOrDefault(choice => choice.Value.Code == type.Code);
        Error = null;
    }

    /// <summary>Creates a custom type: a name plus the dimensions of the selected particular copy.</summary>
    [RelayCommand]
    private async Task CreateType()
    {
        var name = await context.Shell.AskText(Strings.FixtureCustomType, Strings.FixtureCustomTypeName);
        if (name is null || string.IsNullOrWhiteSpace(name)) return;
        // Uses the first selected fixture tag that still exists in the current plan.
        var selected = context.SelectedTags<FixtureId>().Where(context.Document.Plan.Fixtures.ContainsKey)
            .Select(id => context.Document.Plan.Fixtures[id]).FirstOrDefault();
        // A selected fixture's catalogue type takes precedence over the selected tile as the
        // template.
        FixtureType? template = selected is not null ? Catalog.Type(selected.Type) : SelectedType?.Value;
        // Each dimension comes from the selected fixture first, then the template, then 600 × 600
        // mm with zero height and elevation. EstimateAs is inherited, or set to the template's
        // code when that code is a built-in type.
        var type = new FixtureType("custom-" + Guid.NewGuid().ToString("N"), name.Trim(), template?.Discipline
            ?? trades.Order().FirstOrDefault(), template?.Symbol ?? FixtureSymbol.Box, selected?.Width ?? template?.Width ?? Length.Mm(600),
            selected?.Depth ?? template?.Depth ?? Length.Mm(600), selected?.Height ?? template?.Height ?? Length.Zero,
            selected?.Elevation ?? template?.Elevation ?? Length.Zero, []) { EstimateAs = template?.EstimateAs
                ?? (template is not null && FixtureCatalog.BuiltIn().Type(template.Code) is not null ? template.Code : null) };
        // The outline scales by each axis separately. For example, copying a 1000 mm wide template
        // at 500 mm halves every X coordinate.
        if (template is not null && !template.Outline.IsDefaultOrEmpty)
            // A copy of a shaped type takes its silhouette: rescale the template's own shape
            // to the new size, so the copy looks like an L, a U, or a slanted cut.
            type = type with
            {
                Outline = [.. template.Outline.Select(point => PlanPoint.Mm(point.X * type.Width.Millimetres / template.Width.Millimetres,
                    point.Y * type.Depth.Millimetres / template.Depth.Millimetres))]
            };
        var document = context.Document;
        document.Apply(document.Project with
        {
            CustomFixtureTypes = document.Project.CustomFixtureTypes.Add(type)
        }, Strings.UndoFixtureCatalog);
        SelectedType = Types.FirstOrDefault(choice => choice.Value.Code == type.Code);
        Error = null;
    }

    /// <summary>Reads a catalogue file; its types replace custom types with the same code.</summary>
    [RelayCommand]
    private async Task ImportCatalog()
    {
        // A cancelled file pick leaves everything unchanged.
        var path = await context.Shell.PickFixtureCatalogToOpen();
        if (path is null) return;
        try
        {
            using var stream = File.OpenRead(path);
            var catalog = FixtureCatalog.Read(stream);
            var document = context.Document;
            // Custom types whose codes appear in the file are dropped, and the file's types are
            // appended in their place.
            var codes = catalog.Types.Select(type => type.Code).ToHashSet(StringComparer.Ordinal);
            var project = document.Project with
            {
                CustomFixtureTypes = [.. document.Project.CustomFixtureTypes.Where(type => !codes.Contains(type.Code)), .. catalog.Types]
            };
            // Validates the merged catalogue before applying, so an invalid import changes nothing
            // and lands in the InvalidDataException handler.
            FixtureCatalog.Of(project).Validate();
            document.Apply(project, Strings.UndoFixtureCatalog);
            Error = null;
        }
        catch (InvalidDataException exception)
        {
            AppLog.Warning(exception, "Invalid fixture catalogue");
            Error = Strings.FixtureCatalogInvalid;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot import fixture catalogue");
            // File-system failures show their own message inside the catalogue-failed text.
            Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FixtureCatalogFailed, exception.Message);
        }
    }

    /// <summary>Writes the whole catalogue, custom types included, to a file.</summary>
    [RelayCommand]
    private async Task ExportCatalog()
    {
        var path = await context.Shell.PickFixtureCatalogToSave();
        if (path is null) return;
        try
        {
            // Serialises into memory first, so the target file is written only after Write has
            // completed.
            using var content = new MemoryStream();
            FixtureCatalog.Write(Catalog, content);
            await File.WriteAllBytesAsync(path, content.ToArray());
            Error = null;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot export fixture catalogue");
            Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FixtureCatalogFailed, exception.Message);
        }
    }

    /// <summary>
    /// Changing the selection re-evaluates whether Place and ToggleFavorite can run.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(PlaceCommand), nameof(ToggleFavoriteCommand))]
    public partial FixtureTile? SelectedType { get; set; }

    /// <summary>The catalogue including custom types, for export and the tile list.</summary>
    public FixtureCatalog Catalog => FixtureCatalog.Of(context.Document.Project);
    /// <summary>The filtered tile grid, already rendered.</summary>
    [ObservableProperty] public partial IReadOnlyList<FixtureTile> Types { get; private set; } = [];
    /// <summary>
    /// The panel is usable only when the view allows at least one trade.
    /// </summary>
    public bool IsAvailable => trades.Count > 0;
    public event EventHandler<FixtureId>? PlacedFixture;
    /// <summary>
    /// The first entry has a null value and means all groups.
    /// </summary>
    [ObservableProperty] public partial IReadOnlyList<Choice<string>> Groups { get; private set; } = [];
    [ObservableProperty] public partial Choice<string> SelectedGroup { get; set; } = null!;
    /// <summary>
    /// More than two entries means "all" plus at least two real groups; with a single group, a
    /// picker adds nothing.
    /// </summary>
    public bool HasGroups => Groups.Count > 2;
    /// <summary>
    /// Known groups sort in this order, and any other group follows them in ordinal order.
    /// </summary>
    private static readonly string[] GroupOrder = ["ceiling", "spot", "track", "linear", "wall", "wet"];
    public string FavoriteButtonText => SelectedType is { } type && context.Document.Project.FavoriteFixtures.Contains(type.Value.Code)
        ? Strings.FixtureUnfavorite : Strings.FixtureFavorite;

    public bool CanBuildKitchen => trades.Contains(FixtureDiscipline.Furniture);

    /// <summary>
    /// An unknown group is shown under its raw name.
    /// </summary>
    private static string GroupName(string group) => group switch
    {
        "ceiling" => Strings.FixtureGroupCeiling, "spot" => Strings.FixtureGroupSpot, "track" => Strings.FixtureGroupTrack,
        "linear" => Strings.FixtureGroupLinear, "wall" => Strings.FixtureGroupWall, "wet" => Strings.FixtureGroupWet,
        null => Strings.FixtureGroupAll, _ => group,
    };

    /// <summary>Shows only the fixtures of the given kinds.</summary>
    public void ShowTrades(ImmutableHashSet<FixtureDiscipline> trades)
    {
        // Trades must be stored before the refreshes, since both read them.
        this.trades = trades;
        Passages.Refresh();
        RefreshTypes();
    }

    /// <summary>
    /// Rebuilds the groups and the tiles the view's trades, the chosen group, the search text and
    /// the favourites filter let through, keeping the chosen type where it is still listed.
    /// </summary>
    private void RefreshTypes()
    {
        // Setting SelectedGroup below calls back here; the outer refresh does the work.
        if (refreshingTypes) return;
        refreshingTypes = true;
        try
        {
            // Remembers the selection by code, because the tiles are rebuilt as new objects.
            var chosen = SelectedType?.Value.Code;
            // Read before Groups is replaced: a list showing the groups lets go of its choice then.
            var group = SelectedGroup?.Value;
            var scale = context.Document.Project.Settings.DrawingScale;
            var fitting = Catalog.Types.Where(Fits).ToList();
            // For example, groups wet, zzz, ceiling and aaa sort as ceiling, wet, aaa, zzz.
            var groups = fitting.Select(type => type.Group).OfType<string>().Distinct(StringComparer.Ordinal)
                .OrderBy(group => Array.IndexOf(GroupOrder, group) is var index and >= 0 ? index : GroupOrder.Length)
                .ThenBy(group => group, StringComparer.Ordinal);
            // The first entry, with no group, shows every group.
            Groups = [new Choice<string>(null!, GroupName(null!)), .. groups.Select(group => new Choice<string>(group, GroupName(group)))];
            // Keeps the earlier group while it still has fitting types; otherwise it falls back to
            // all.
            SelectedGroup = Groups.FirstOrDefault(choice => choice.Value == group) ?? Groups[0];
            // Names match case-insensitively in the current culture and codes match ordinally
            // ignoring case; whitespace-only search text lets every type through.
            Types = [.. fitting.Where(type => (SelectedGroup.Value is null || type.Group == SelectedGroup.Value)
                    && (string.IsNullOrWhiteSpace(SearchText)
                        || type.Name.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase)
                        || type.Code.Contains(SearchText, StringComparison.OrdinalIgnoreCase))
                    && (!FavoritesOnly || context.Document.Project.FavoriteFixtures.Contains(type.Code)))
                .Select(type => new FixtureTile(type, type.Name, PreviewOf(type, scale)))];
            // Keeps the earlier type when it is still listed, otherwise takes the first tile, or
            // null when the grid is empty.
            SelectedType = Types.FirstOrDefault(tile => tile.Value.Code == chosen) ?? Types.FirstOrDefault();
            // These properties derive from trades, groups or selection and raise no notifications
            // of their own.
            OnPropertyChanged(nameof(HasGroups));
            OnPropertyChanged(nameof(IsAvailable));
            OnPropertyChanged(nameof(FavoriteButtonText));
            OnPropertyChanged(nameof(CanBuildKitchen));
            // With no trades a placing tool has nowhere to go, so it is put down.
            if ((ReferenceEquals(tools.ActiveTool, placeTool) || ReferenceEquals(tools.ActiveTool, shapeTool)) && trades.Count == 0)
                tools.Use(null);
        }
        finally
        {
            // Clearing the flag in finally keeps an exception from blocking every later refresh.
            refreshingTypes = false;
        }
    }

    /// <summary>Chooses tap-to-place; the canvas then reports the tap.</summary>
    [RelayCommand(CanExecute = nameof(CanUseSelectedType))]
    private void Place() => tools.Use(placeTool);

    private bool CanUseSelectedType() => SelectedType is not null;
    /// <summary>A type fits the sheet when its discipline is among the view's trades.</summary>
    private bool Fits(FixtureType type) => trades.Contains(type.Discipline);

    /// <summary>A plan symbol's standard picture, rendered once per type and scale.</summary>
    private byte[] PreviewOf(FixtureType type, int scale)
    {
        // The key joins code and scale, so "X@50" and "X@100" cache separately; entries are never
        // removed.
        var key = $"{type.Code}@{scale}";
        if (!previews.TryGetValue(key, out var bytes))
            previews[key] = bytes = FixturePreview.Render(type, scale);
        return bytes;
    }
    private readonly Dictionary<string, byte[]> previews = new(StringComparer.Ordinal);

    /// <summary>Places the selected fixture where it was tapped.</summary>
    public void Add(Point at)
    {
        // The selection is read once so that the log, the fixture and the error message all refer
        // to the same type.
        var choice = SelectedType;
        if (choice is null) return;
        AppLog.Information("Place fixture type {Type} at {X}, {Y}", choice.Value.Code, at.X, at.Y);
        try
        {
            // Creation or edit failures show OperationFailed, and the plan stays unchanged.
            var fixture = Fixture.Create(choice.Value, PlanPoint.FromComputed(new Vec2(at.X, at.Y)));
            context.Document.EditPlan(plan => plan with
            {
                Fixtures = plan.Fixtures.Add(fixture.Id, fixture)
            }, Strings.UndoAddFixture);
            // Raised only after the edit has succeeded, carrying the new fixture's id.
            PlacedFixture?.Invoke(this, fixture.Id);
            Error = null;
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot place fixture type {Type}", choice.Value.Code);
            Error = Strings.OperationFailed;
        }
    }

    /// <summary>
    /// Each filter change rebuilds the grid straight away.
    /// </summary>
    partial void OnSearchTextChanged(string value) => RefreshTypes();
    partial void OnFavoritesOnlyChanged(bool value) => RefreshTypes();
    /// <summary>
    /// The favourite button text, the hint and the canvas prompt all depend on the selected type.
    /// </summary>
    partial void OnSelectedTypeChanged(FixtureTile? value)
    {
        OnPropertyChanged(nameof(FavoriteButtonText));
        OnPropertyChanged(nameof(PlacementHint));
        placeTool.RefreshPrompt();
    }

    /// <summary>
    /// When RefreshTypes sets the group itself, the guard makes this call return at once.
    /// </summary>
    partial void OnSelectedGroupChanged(Choice<string> value) => RefreshTypes();
}
