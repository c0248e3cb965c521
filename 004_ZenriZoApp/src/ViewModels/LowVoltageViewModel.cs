/*
 * Backs the low-voltage editing panel: it lists low-voltage lines, wall-hung panels and the
 * selected line's cable routes, and edits them through the shared editor document. Each command
 * builds a new electrical plan and passes it to Change, which records one undo step and then calls
 * Refresh. Refresh rebuilds the choice lists and calls LoadLine, which fills the form and the
 * summary. The refreshing flag keeps the property-changed handlers quiet while those lists and
 * fields are being reset. Drawn polylines come back through the route tool's Completed event into
 * AddRoute.
 */
using System.Collections.Immutable;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed partial class LowVoltageViewModel : ObservableObject
{
    private readonly EditorContext context;
    private readonly SurveyToolsViewModel tools;
    private readonly PolylineTool routeTool;
    /// <summary>
    /// True while Refresh or LoadLine is resetting properties; the OnSelected...Changed handlers
    /// return early so they do not reload or overwrite the form in the middle of a rebuild.
    /// </summary>
    private bool refreshing;
    /// <summary>
    /// Route whose geometry is being edited; when set, AddRoute passes it to Route.Build, and null
    /// makes the next drawn route a new one.
    /// </summary>
    private CableRouteId? editingRoute;

    /// <summary>
    /// Subscribes to the tool's Completed event once here, so every polyline finished with
    /// routeTool ends up in AddRoute.
    /// </summary>
    public LowVoltageViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        this.context = context;
        this.tools = tools;
        Route = new();
        routeTool = new(Strings.PromptCableRoute);
        routeTool.Completed += OnRouteCompleted;
    }

    /// <summary>
    /// Built once from every enum value; LoadLine relies on First finding a match for each line's
    /// system.
    /// </summary>
    public IReadOnlyList<Choice<LowVoltageSystem>> Systems { get; } =
        Enum.GetValues<LowVoltageSystem>().Select(system => new Choice<LowVoltageSystem>(system, NameOf(system))).ToArray();
    public IReadOnlyList<Choice<CircuitId>> Lines { get; private set; } = [];
    public IReadOnlyList<Choice<PlanObjectId?>> Panels { get; private set; } = [];
    public CableRouteInput Route { get; }
    [ObservableProperty]
    private string? nameText;

    [ObservableProperty]
    private string? cableText;

    [ObservableProperty]
    private Choice<CircuitId>? selectedLine;

    [ObservableProperty]
    private Choice<LowVoltageSystem>? selectedSystem;

    [ObservableProperty]
    private Choice<PlanObjectId?>? selectedPanel;

    [ObservableProperty]
    public partial string? Error { get; private set; }

    public string Summary { get; private set; } = "";
    public IReadOnlyList<Choice<CableRouteId>> RouteList { get; private set; } = [];
    [ObservableProperty]
    private Choice<CableRouteId> selectedRoute;

    public void Refresh()
    {
        // Captured before Lines is replaced, so the same line stays selected if it still exists,
        // or the first line is selected otherwise.
        var selected = SelectedLine?.Value;
        var plan = context.Document.Plan;
        refreshing = true;
        Lines = plan.Electrical.LowVoltageLines.Values.OrderBy(line => line.System)
            .ThenBy(line => line.Name, StringComparer.CurrentCulture)
            .Select(line => new Choice<CircuitId>(line.Id, line.Name + " · " + NameOf(line.System))).ToList();
        // The first entry is always the null "no panel" choice, and LoadLine falls back to it as
        // Panels[0]. Dedicated low-voltage panels sort before other wall-hung panels, then by id.
        // The position numbers unlabelled panels: with one low-voltage panel and one other panel,
        // they become "… 1" and "… 2".
        Panels =
        [
            new Choice<PlanObjectId?>(null, Strings.ElectricalNoPanel),
            .. plan.Objects.Values
                .Where(item => item.IsWallHungPanel)
                .OrderByDescending(item => item.Kind == PlanObjectKind.LowVoltagePanel)
                .ThenBy(item => item.Id.Value)
                .Select((item, index) => new Choice<PlanObjectId?>(item.Id, PanelName(item, index + 1)))
        ];
        // Because refreshing is true, the selection handler skips LoadLine, so it is called
        // explicitly below after the change notifications.
        SelectedLine = Lines.FirstOrDefault(line => line.Value == selected) ?? Lines.FirstOrDefault();
        OnPropertyChanged(nameof(Lines));
        OnPropertyChanged(nameof(Panels));
        LoadLine();
        refreshing = false;
    }

    private void LoadLine()
    {
        var plan = context.Document.Plan;
        // Read before RouteList is rebuilt, so the route selection survives a refresh only when
        // that route still belongs to this line.
        var chosenRoute = SelectedRoute?.Value;
        if (SelectedLine is not { } selection || !plan.Electrical.LowVoltageLines.TryGetValue(selection.Value, out var line))
        {
            Summary = "";
            RouteList = [];
            editingRoute = null;
            SelectedRoute = null;
            OnPropertyChanged(nameof(Summary));
            OnPropertyChanged(nameof(RouteList));
            return;
        }
        // Saves and restores the flag so that a call from Refresh stays suppressed while a direct
        // call from the selection handler becomes unsuppressed again.
        var wasLoading = refreshing;
        refreshing = true;
        NameText = line.Name;
        SelectedSystem = Systems.First(system => system.Value == line.System);
        CableText = line.Cable;
        SelectedPanel = Panels.FirstOrDefault(panel => panel.Value == line.Panel) ?? Panels[0];
        refreshing = wasLoading;
        // Single throws unless the schedule has exactly one entry for this line.
        var summary = LowVoltageSchedule.Of(plan).Single(item => item.Line.Id == line.Id);
        Summary = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LowVoltageSummary,
            summary.Points, summary.Routes, summary.CableMetres, summary.PurchaseMetres);
        // Panel points are appended only when the assigned panel still exists and is wall-hung.
        if (line.Panel is { } panelId && plan.Objects.TryGetValue(panelId, out var panel) && panel.IsWallHungPanel)
            Summary += Environment.NewLine + string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.LowVoltagePanelPoints, LowVoltageSchedule.PanelPoints(plan, panelId));
        // Routes are numbered from 1 in id order, so the labels stay stable across refreshes.
        RouteList = plan.Electrical.Routes.Values.Where(route => route.Circuit == line.Id)
            .OrderBy(route => route.Id.Value)
            .Select((route, index) => new Choice<CableRouteId>(route.Id,
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LowVoltageRouteSummary,
                    index + 1, EndName(plan, route), route.LengthMetres(plan), route.PurchaseMetres(plan))))
            .ToList();
        // Set directly because, during Refresh, the route handler is suppressed and would not
        // update it.
        editingRoute = RouteList.Any(routeChoice => routeChoice.Value == chosenRoute) ? chosenRoute : null;
        SelectedRoute = RouteList.FirstOrDefault(routeChoice => routeChoice.Value == chosenRoute);
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(RouteList));
    }

    /// <summary>
    /// The end name falls back from the fixture label to the catalog type name and then to the raw
    /// type string; a missing end fixture reads as an open end.
    /// </summary>
    private string EndName(PlanVariant plan, CableRoute route) => route.EndFixture is { } id
        && plan.Fixtures.TryGetValue(id, out var fixture)
            ? fixture.Label ?? FixtureCatalog.Of(context.Document.Project).Type(fixture.Type)?.Name ?? fixture.Type
            : Strings.LowVoltageRouteOpenEnd;

    [RelayCommand]
    private async Task AddLine()
    {
        // With no system chosen, a new line defaults to Network and gets that system's default
        // cable.
        var system = SelectedSystem?.Value ?? LowVoltageSystem.Network;
        var name = await context.Shell.AskText(Strings.LowVoltageLine, Strings.LowVoltageLineName);
        if (name is null || string.IsNullOrWhiteSpace(name)) return;
        var line = new LowVoltageLine(CircuitId.New(), name.Trim(), system) { Cable = DefaultCable(system) };
        Change(plan => plan with { LowVoltageLines = plan.LowVoltageLines.Add(line.Id, line) });
        // Runs after Change has refreshed Lines, so the new line can be found; since refreshing is
        // false here, this selection loads it into the form.
        SelectedLine = Lines.FirstOrDefault(choice => choice.Value == line.Id);
    }

    [RelayCommand]
    private void SaveLine()
    {
        if (SelectedLine is not { } selection || !context.Document.Plan.Electrical.LowVoltageLines.TryGetValue(selection.Value, out var line))
            return;
        // A blank name or a missing system leaves the plan unchanged and only shows an error.
        if (string.IsNullOrWhiteSpace(NameText) || SelectedSystem is not { } system)
        {
            Error = Strings.ElectricalInvalidParameters; return;
        }
        line = line with { Name = NameText.Trim(), System = system.Value, Cable = CableText.Trim(), Panel = SelectedPanel?.Value };
        Change(plan => plan with { LowVoltageLines = plan.LowVoltageLines.SetItem(line.Id, line) });
    }

    [RelayCommand]
    private void RemoveLine()
    {
        if (SelectedLine is { } line) Change(plan => plan.RemoveLowVoltageLine(line.Value));
    }

    [RelayCommand]
    private void AssignSelected()
    {
        if (SelectedLine is not { } line) { Error = Strings.LowVoltageSelectLine; return; }
        var catalog = FixtureCatalog.Of(context.Document.Project);
        // Keeps only selected fixtures whose catalog type is a communications fixture; fixtures
        // with unknown types are dropped.
        var selected = context.SelectedTags<FixtureId>().Where(id =>
            context.Document.Plan.Fixtures.TryGetValue(id, out var fixture)
            && catalog.Type(fixture.Type) is { } type
            && type.Discipline == FixtureDiscipline.Communications).ToArray();
        Change(plan => plan.AssignLowVoltage(line.Value, selected));
    }

    [RelayCommand]
    private void RemoveSelectedFromLine()
    {
        // Removes the selected fixtures from the consumers of every low-voltage line, not only the
        // selected one.
        var selected = context.SelectedTags<FixtureId>().ToHashSet();
        Change(plan => plan with { LowVoltageLines = plan.LowVoltageLines.ToImmutableDictionary(
            pair => pair.Key,
            pair => pair.Value with { Consumers = pair.Value.Consumers.Except(selected) }) });
    }

    [RelayCommand]
    private void DrawRoute()
    {
        if (SelectedLine is not null) tools.Use(routeTool);
        else Error = Strings.LowVoltageSelectLine;
    }

    public void AddRoute(IReadOnlyList<Point> points)
    {
        var plan = context.Document.Plan;
        CircuitId circuit;
        // A route being edited keeps its own circuit; otherwise the route goes on the selected
        // line.
        if (editingRoute is { } editing && plan.Electrical.Routes.TryGetValue(editing, out var existing))
            circuit = existing.Circuit;
        else if (SelectedLine is { } selectedLine)
            circuit = selectedLine.Value;
        else { Error = Strings.LowVoltageSelectLine; return; }
        var route = Route.Build(circuit, points, plan, item => item.IsWallHungPanel, editingRoute);
        if (route is null) { Error = Strings.ElectricalInvalidParameters; return; }
        // Checked before Change, because the plan is replaced afterwards and the route would then
        // always exist.
        var created = !plan.Electrical.Routes.ContainsKey(route.Id);
        Change(electrical => electrical.Routes.ContainsKey(route.Id)
            ? electrical with { Routes = electrical.Routes.SetItem(route.Id, route) }
            : electrical with { Routes = electrical.Routes.Add(route.Id, route) });
        // After a new route is created, editing is cleared so the next drawing adds another route;
        // after an existing route is edited, that route stays in edit mode.
        if (created) editingRoute = null;
    }

    [RelayCommand]
    private void RemoveRoute()
    {
        if (SelectedRoute is { } choice) Change(electrical => electrical with { Routes = electrical.Routes.Remove(choice.Value) });
    }

    public void ShowSelection(IEnumerable<object?> ids)
    {
        var plan = context.Document.Plan;
        // Only the first route id belonging to a low-voltage line is used. The line is selected
        // first so that LoadLine rebuilds RouteList before the route is looked up in it.
        foreach (var routeId in ids.OfType<CableRouteId>())
            if (plan.Electrical.Routes.TryGetValue(routeId, out var route) && plan.Electrical.LowVoltageLines.ContainsKey(route.Circuit))
            {
                SelectedLine = Lines.FirstOrDefault(choice => choice.Value == route.Circuit) ?? SelectedLine;
                SelectedRoute = RouteList.FirstOrDefault(item => item.Value == routeId);
                return;
            }
    }

    private void Change(Func<ElectricalPlan, ElectricalPlan> change)
    {
        // Clears any previous error, applies the change as a single undo step and then rebuilds
        // every list from the new plan.
        Error = null;
        context.Document.EditPlan(plan => plan with { Electrical = change(plan.Electrical) }, Strings.UndoLowVoltage);
        Refresh();
    }

    partial void OnSelectedRouteChanged(Choice<CableRouteId> value)
    {
        if (refreshing) return;
        // Deselecting a route sets this to null, so the next drawing creates a new route;
        // selecting one loads its geometry into the Route input.
        editingRoute = value?.Value;
        if (value is { } choice && context.Document.Plan.Electrical.Routes.TryGetValue(choice.Value, out var route)) Route.Load(route);
    }

    partial void OnSelectedLineChanged(Choice<CircuitId>? value) { if (!refreshing) LoadLine(); }

    /// <summary>
    /// Swaps in the new system's default cable only when the cable text is empty or still equals
    /// the previous system's default. For example, Network to Video changes the network default
    /// cable to the video one, but custom text is kept.
    /// </summary>
    partial void OnSelectedSystemChanged(Choice<LowVoltageSystem>? oldValue, Choice<LowVoltageSystem>? newValue)
    {
        if (!refreshing && newValue is { } system
                && (string.IsNullOrWhiteSpace(CableText)
                    || oldValue is { } previous && CableText == DefaultCable(previous.Value)))
            CableText = DefaultCable(system.Value);
    }

    public static string NameOf(LowVoltageSystem system) => system switch
    {
        LowVoltageSystem.Network => Strings.LowVoltageNetwork,
        LowVoltageSystem.Television => Strings.LowVoltageTelevision,
        LowVoltageSystem.Intercom => Strings.LowVoltageIntercom,
        LowVoltageSystem.Video => Strings.LowVoltageVideo,
        LowVoltageSystem.Alarm => Strings.LowVoltageAlarm,
        _ => Strings.LowVoltageOther
    };

    /// <summary>
    /// Other systems have no default, which leaves the cable empty so the next system change can
    /// fill it.
    /// </summary>
    public static string DefaultCable(LowVoltageSystem system) => system switch
    {
        LowVoltageSystem.Network => Strings.LowVoltageCableNetwork,
        LowVoltageSystem.Television => Strings.LowVoltageCableTelevision,
        LowVoltageSystem.Intercom or LowVoltageSystem.Alarm => Strings.LowVoltageCableSignal,
        LowVoltageSystem.Video => Strings.LowVoltageCableVideo,
        _ => ""
    };

    /// <summary>
    /// A label takes precedence; otherwise the name is built from the panel kind and the position
    /// passed in by Refresh.
    /// </summary>
    public static string PanelName(PlanObject panel, int number) =>
        panel.Label ?? (panel.Kind == PlanObjectKind.LowVoltagePanel ? Strings.ObjectLowVoltagePanel : Strings.ElectricalPanel) + " " + number;

    private void OnRouteCompleted(object? _, IReadOnlyList<Point> points)
    {
        // If AppLog.Run reports false, the user sees a generic failure message instead of the
        // route being added.
        if (!AppLog.Run("Draw low-voltage route", () => AddRoute(points))) Error = Strings.OperationFailed;
    }
}
