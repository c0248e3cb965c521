/*
 * Edits the electrical part of the plan held by the editor context: circuits, their panel and
 * protection data, the fixtures they feed, switch-to-light links and drawn cable routes. Refresh
 * rebuilds the circuit and panel choice lists from the plan, and LoadCircuit then copies the
 * selected circuit into the text fields, the summary and the route list. SaveCircuit parses those
 * fields back into the circuit. Every edit goes through Change, which records one undoable plan
 * edit and then calls Refresh, so lists and fields reflect the plan after each edit. The
 * refreshing flag keeps the selection handlers from reloading during a rebuild, and editingRoute
 * names the route that a drawn polyline updates.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
using System.Collections.Immutable;
using System.Globalization;

namespace ZenriZo.App.ViewModels;

/// <summary>Edits the electrical circuits, panels and cable routes of the current plan.</summary>
public sealed partial class ElectricalViewModel : ObservableObject
{
    private readonly EditorContext context;
    private readonly SurveyToolsViewModel tools;
    private readonly PolylineTool routeTool;

    public ElectricalViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        this.context = context;
        this.tools = tools;
        CableSizing = new(context);
        Safety = new(context);
        Installation = new(context);
        routeTool = new(Strings.PromptCableRoute);
        // The polyline tool started by DrawRoute reports its finished points here, so a completed
        // drawing ends in AddRoute.
        routeTool.Completed += (_, points) => AddRoute(points);
    }

    /// <summary>Live cable-sizing panel for the selected circuit.</summary>
    public CableDesignViewModel CableSizing { get; }

    /// <summary>
    /// True while Refresh rebuilds the lists, so the selection change handlers do not reload the
    /// circuit or route while the selection is being restored.
    /// </summary>
    private bool refreshing;
    /// <summary>
    /// Route that the next completed drawing is built against; taken from the selected route, and
    /// null when none is selected or after a new route is added.
    /// </summary>
    private CableRouteId? editingRoute;

    /// <summary>
    /// Replaced as whole lists rather than changed in place, so Refresh raises their change
    /// notifications itself.
    /// </summary>
    public IReadOnlyList<Choice<CircuitId>> Circuits { get; private set; } = [];
    public IReadOnlyList<Choice<PlanObjectId?>> Panels { get; private set; } = [];
    public CableRouteInput Route { get; } = new();

    [ObservableProperty] private Choice<CableRouteId>? selectedRoute;
    [ObservableProperty] private Choice<CircuitId>? selectedCircuit;
    [ObservableProperty] private Choice<PlanObjectId?>? selectedPanel;
    [ObservableProperty] private string nameText = "";
    [ObservableProperty] private string cableText = "";
    [ObservableProperty] private string voltageText = "230";
    [ObservableProperty] private string phasesText = "1";
    [ObservableProperty] private string demandText = "1";
    [ObservableProperty] private string breakerText = "0";
    [ObservableProperty] private string modulesText = "1";
    [ObservableProperty] private string protectionModulesText = "0";

    [ObservableProperty] private string rcdText = "0";
    /// <summary>
    /// Message shown for the last failed command; Change clears it before each edit.
    /// </summary>
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>Safety checks for the selected circuit.</summary>
    public ElectricalSafetyViewModel Safety { get; }

    /// <summary>Cable installation panel.</summary>
    public CableInstallationViewModel Installation { get; }

    /// <summary>
    /// Remembers the selected circuit id before the lists are replaced, so the same circuit stays
    /// selected after an edit; if it was removed, the first circuit by name is chosen, or none when
    /// the plan has no circuits.
    /// </summary>
    public void Refresh()
    {
        Installation.Refresh();
        var selected = SelectedCircuit?.Value;
        var plan = context.Document.Plan;
        refreshing = true;

        var circuits = new List<Choice<CircuitId>>();
        circuits.AddRange(plan.Electrical.Circuits.Values.OrderBy(circuit => circuit.Name, StringComparer.CurrentCulture).Select(circuit => new Choice<CircuitId>(circuit.Id, circuit.Name)));
        Circuits = circuits;

        // The null entry comes first and stands for no panel. Unlabeled panels are numbered by
        // their position in id order, so two unlabeled panels get the panel caption followed by 1
        // and 2.
        var panels = new List<Choice<PlanObjectId?>> { new(null, Strings.ElectricalNoPanel) };
        panels.AddRange(plan.Objects.Values.Where(item => item.Kind == PlanObjectKind.ElectricalPanel).OrderBy(item => item.Id.Value).Select((item, index) =>
            new Choice<PlanObjectId?>(item.Id, item.Label ?? $"{Strings.ElectricalPanel} {index + 1}")));
        Panels = panels;
        SelectedCircuit =
            Circuits.FirstOrDefault(circuit => circuit.Value == selected) ??
            Circuits.FirstOrDefault();

        OnPropertyChanged(nameof(Circuits));
        OnPropertyChanged(nameof(Panels));
        // LoadCircuit is called directly because the refreshing flag keeps
        // OnSelectedCircuitChanged from doing so; the flag is cleared only after it returns.
        LoadCircuit();
        refreshing = false;
    }

    /// <summary>
    /// Copies the selected circuit into the edit fields and sub-panels, builds its summary and
    /// route list, and keeps the previously selected route only if it still belongs to this
    /// circuit.
    /// </summary>
    private void LoadCircuit()
    {
        var plan = context.Document.Plan;
        // Captured before RouteList is replaced, since the route selection is restored from it
        // below.
        var chosenRoute = SelectedRoute?.Value;
        // With no selection, or a selected circuit no longer in the plan, every dependent view is
        // emptied instead.
        if (SelectedCircuit is not { } chosen || !plan.Electrical.Circuits.TryGetValue(chosen.Value, out var circuit))
        {
            Summary = "";
            RouteList = [];
            editingRoute = null;
            SelectedRoute = null;
            CableSizing.Show(null);
            Safety.Show(null);
            OnPropertyChanged(nameof(Summary));
            OnPropertyChanged(nameof(RouteList));
            return;
        }

        NameText = circuit.Name;
        CableSizing.Show(circuit);
        Safety.Show(circuit);
        CableText = circuit.Cable;
        VoltageText = NumberField.Format(circuit.Voltage);
        PhasesText = circuit.Phases.ToString(CultureInfo.CurrentCulture);
        DemandText = NumberField.Format(circuit.DemandFactor);
        BreakerText = NumberField.Format(circuit.BreakerAmps);
        ModulesText = circuit.BreakerModules.ToString(CultureInfo.CurrentCulture);
        RcdText = NumberField.Format(circuit.RcdMilliamps);
        ProtectionModulesText = circuit.ProtectionModules.ToString(CultureInfo.CurrentCulture);
        // A panel id that is not in the list falls back to the first entry, the no-panel choice.
        SelectedPanel = Panels.FirstOrDefault(panel => panel.Value == circuit.Panel) ?? Panels.First();

        // Single throws unless the schedule holds exactly one entry for this circuit.
        var line = ElectricalSchedule.Of(plan).Single(entry => entry.Circuit.Id == circuit.Id);
        Summary = string.Format(
            CultureInfo.CurrentCulture,
            Strings.ElectricalSummary,
            line.Points,
            line.PowerWatts,
            line.CurrentAmps,
            line.CableMetres,
            line.PurchaseMetres,
            line.Modules);
        // The panel assembly line is added only when the assigned id still names an electrical
        // panel object in the plan.
        if (circuit.Panel is { } panelId
            && plan.Objects.TryGetValue(panelId, out var panelObject)
            && panelObject.Kind == PlanObjectKind.ElectricalPanel)
        {
            var panel = ElectricalSchedule.Panel(plan, panelId);
            Summary += $"{Environment.NewLine}{string.Format(
                CultureInfo.CurrentCulture,
                Strings.ElectricalPanelAssembly,
                panel.OccupiedModules,
                panel.RequiredModules,
                panel.Rows,
                panel.Capacity)}";
        }
        var routes = new List<Choice<CableRouteId>>();
        // Routes are numbered from 1 in id order within this circuit, so numbering restarts for
        // each circuit.
        routes.AddRange(plan.Electrical.Routes.Values
            .Where(route => route.Circuit == circuit.Id)
            .OrderBy(route => route.Id.Value)
            .Select((route, index) => new Choice<CableRouteId>(
                route.Id,
                string.Format(CultureInfo.CurrentCulture, Strings.ElectricalRouteSummary, index + 1, route.LengthMetres(plan), route.PurchaseMetres(plan)))));
        RouteList = routes;
        // Set directly because OnSelectedRouteChanged ignores changes while Refresh is running.
        editingRoute = RouteList.Any(routeChoice => routeChoice.Value == chosenRoute) ? chosenRoute : null;
        SelectedRoute = RouteList.FirstOrDefault(routeChoice => routeChoice.Value == chosenRoute);
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(RouteList));
    }

    public string Summary { get; private set; } = "";
    public IReadOnlyList<Choice<CableRouteId>> RouteList { get; private set; } = [];

    [RelayCommand]
    private async Task AddCircuit()
    {
        // A cancelled prompt or a blank name adds nothing; otherwise the name is trimmed.
        if (await context.Shell.AskText(Strings.ElectricalGroup, Strings.ElectricalGroupName) is not { } name || string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        var circuit = new ElectricalCircuit(CircuitId.New(), name.Trim());
        Change(plan => plan with { Circuits = plan.Circuits.Add(circuit.Id, circuit) });
        // Change has already refreshed the lists, so the new circuit can be found here; selecting
        // it loads it through OnSelectedCircuitChanged.
        SelectedCircuit = Circuits.FirstOrDefault(choice => choice.Value == circuit.Id);
    }

    [RelayCommand]
    private void SaveCircuit()
    {
        if (SelectedCircuit is not { } chosen || !context.Document.Plan.Electrical.Circuits.TryGetValue(chosen.Value, out var circuit))
        {
            return;
        }

        // The name must not be blank, and the voltage must be above 0. The demand factor must be
        // above 0 and at most 1, and breaker and RCD values must be 0 or more. Phases must be
        // exactly 1 or 3, there must be at least one breaker module, and protection modules must
        // not be negative. For example, a demand of 0.8 passes, while 0 or 1.5 set the error and
        // leave the circuit unchanged.
        if (string.IsNullOrWhiteSpace(NameText) || Read(VoltageText) is not > 0
            || Read(DemandText) is not > 0 or > 1 || Read(BreakerText) is not >= 0 || Read(RcdText) is not >= 0
            || !int.TryParse(PhasesText, out var phases) || phases is not 1 and not 3
            || !int.TryParse(ModulesText, out var modules) || modules < 1
            || !int.TryParse(ProtectionModulesText, out var protectionModules) || protectionModules < 0)
        {
            Error = Strings.ElectricalInvalidParameters;
            return;
        }

        // The numbers are read again here; the checks above showed each one parses, so the
        // null-forgiving values hold. A null panel value, from the no-panel entry or no selection,
        // leaves the circuit without a panel.
        circuit = circuit with
        {
            Name = NameText.Trim(),
            Cable = CableText.Trim(),
            Voltage = Read(VoltageText)!.Value,
            Phases = phases,
            DemandFactor = Read(DemandText)!.Value,
            BreakerAmps = Read(BreakerText)!.Value,
            BreakerModules = modules,
            RcdMilliamps = Read(RcdText)!.Value,
            ProtectionModules = protectionModules,
            Panel = SelectedPanel?.Value,
        };
        Change(plan => plan with { Circuits = plan.Circuits.SetItem(circuit.Id, circuit) });
    }

    [RelayCommand]
    private void RemoveCircuit()
    {
        if (SelectedCircuit is { } circuit)
        {
            Change(plan => plan.RemoveCircuit(circuit.Value));
        }
    }

    [RelayCommand]
    private void AssignSelected()
    {
        if (SelectedCircuit is { } circuit)
        {
            // Only fixtures still in the plan whose catalog type is electrics, an appliance or communications are
            // assigned. Others, and unknown types, are dropped without an error.
            var selected = context.SelectedTags<FixtureId>()
                .Where(id => context.Document.Plan.Fixtures.TryGetValue(id, out var fixture)
                    && FixtureCatalog.Of(context.Document.Project).Type(fixture.Type)?.Discipline
                        is FixtureDiscipline.Electrics or FixtureDiscipline.Appliance or FixtureDiscipline.Communications)
                .ToArray();
            Change(plan => plan.Assign(circuit.Value, selected));
        }
    }

    [RelayCommand]
    private void RemoveSelectedFromCircuit()
    {
        // Removes the selected fixtures from the consumers of every circuit, not only the selected
        // one.
        var selected = context.SelectedTags<FixtureId>().ToHashSet();
        Change(plan => plan with
        {
            Circuits = plan.Circuits.ToImmutableDictionary(pair => pair.Key, pair => pair.Value with
            {
                Consumers = pair.Value.Consumers.Except(selected),
            }),
        });
    }

    /// <summary>Links the selected light fixtures to each selected switch.</summary>
    [RelayCommand]
    private void LinkLights()
    {
        // Ids no longer in the plan are dropped before the fixtures are looked up.
        var selected = context.SelectedTags<FixtureId>()
            .Where(context.Document.Plan.Fixtures.ContainsKey)
            .Select(id => context.Document.Plan.Fixtures[id])
            .ToArray();
        var catalog = FixtureCatalog.Of(context.Document.Project);

        var switches = selected
            .Where(fixture => catalog.Type(fixture.Type) is { Symbol: FixtureSymbol.Switch }).ToArray();
        var lights = selected
            .Where(fixture => catalog.Type(fixture.Type) is { Discipline: FixtureDiscipline.Lighting })
            .Select(fixture => fixture.Id)
            .ToImmutableHashSet();
        if (switches.Length == 0 || lights.Count == 0)
        {
            Error = Strings.ElectricalSelectSwitchAndLights;
            return;
        }

        // Each switch's link set is replaced, not merged: with two switches and three lights
        // selected, both switches end up linked to exactly those three lights.
        Change(plan => plan with
        {
            LightingLinks = switches.Aggregate(plan.LightingLinks, (links, fixture) => links.SetItem(fixture.Id, lights)),
        });
    }

    [RelayCommand]
    private void DrawRoute()
    {
        if (SelectedCircuit is null)
        {
            Error = Strings.ElectricalSelectGroup;
            return;
        }

        // Drawing finishes later through the tool's Completed event, which calls AddRoute.
        tools.Use(routeTool);
    }

    /// <summary>Turns a drawn polyline into a cable route of the edited route's circuit, or else of the selected
    /// circuit.</summary>
    public void AddRoute(IReadOnlyList<Point> points)
    {
        var plan = context.Document.Plan;
        // An edited route that still exists decides the circuit, so redrawing a route keeps it on
        // its own circuit even if another circuit is selected.
        var circuit = editingRoute is { } editingId && plan.Electrical.Routes.TryGetValue(editingId, out var editingRouteData)
            ? editingRouteData.Circuit
            : SelectedCircuit?.Value;
        if (circuit is null)
        {
            Error = Strings.ElectricalSelectGroup;
            return;
        }

        // The predicate tells Build which plan objects are electrical panels; a null result means
        // no valid route could be built from the points and inputs.
        var route = Route.Build(
            circuit.Value,
            points,
            plan,
            item => item.Kind == PlanObjectKind.ElectricalPanel,
            editingRoute);
        if (route is null)
        {
            Error = Strings.ElectricalInvalidParameters;
            return;
        }

        // Checked before Change, because afterwards the route is in the plan either way.
        var isNew = !plan.Electrical.Routes.ContainsKey(route.Id);
        Change(electrical => electrical.Routes.ContainsKey(route.Id)
            ? electrical with { Routes = electrical.Routes.SetItem(route.Id, route) }
            : electrical with { Routes = electrical.Routes.Add(route.Id, route) });
        // Change has run Refresh, which may have set editingRoute from the still-selected route.
        // Clearing it after a new route means the next drawing is not built against that route.
        if (isNew)
        {
            editingRoute = null;
        }

    }

    [RelayCommand]
    private void RemoveRoute()
    {
        if (SelectedRoute is { } route)
        {
            Change(electrical => electrical with { Routes = electrical.Routes.Remove(route.Value) });
        }
    }

    /// <summary>Opens the circuit of the first selected route and selects that route.</summary>
    public void ShowSelection(IEnumerable<object> ids)
    {
        var plan = context.Document.Plan;
        foreach (var id in ids.OfType<CableRouteId>())
        {
            // Routes missing from the plan, or whose circuit is gone, are skipped; ids of other
            // types were already filtered out.
            if (!plan.Electrical.Routes.TryGetValue(id, out var route) || !plan.Electrical.Circuits.ContainsKey(route.Circuit))
            {
                continue;
            }

            // Selecting a different circuit reloads it, which rebuilds RouteList before the route
            // is looked up. If the circuit is not in the list, the current one stays and the route
            // may not be found, leaving no route selected.
            SelectedCircuit = Circuits.FirstOrDefault(choice => choice.Value == route.Circuit) ?? SelectedCircuit;
            SelectedRoute = RouteList.FirstOrDefault(itemChoice => itemChoice.Value == id);
            return;
        }
    }

    /// <summary>
    /// Outside a refresh, picking a route marks it as the one a new drawing updates and loads its
    /// values into the route input; clearing the selection clears editingRoute.
    /// </summary>
    partial void OnSelectedRouteChanged(Choice<CableRouteId>? value)
    {
        if (refreshing)
        {
            return;
        }

        editingRoute = value?.Value;
        if (value is not null && context.Document.Plan.Electrical.Routes.TryGetValue(value.Value, out var route))
        {
            Route.Load(route);
        }
    }

    partial void OnSelectedCircuitChanged(Choice<CircuitId>? value)
    {
        if (!refreshing)
        {
            LoadCircuit();
        }
    }

    /// <summary>
    /// The function receives and returns only the electrical part of the plan. The whole edit is
    /// one undo step, after which Refresh reloads lists, fields and selection.
    /// </summary>
    private void Change(Func<ElectricalPlan, ElectricalPlan> change)
    {
        Error = null;
        context.Document.EditPlan(plan => plan with { Electrical = change(plan.Electrical) }, Strings.UndoElectrical);
        Refresh();
    }

    /// <summary>
    /// Null means the text did not parse, which the range patterns in SaveCircuit treat as invalid.
    /// </summary>
    private static decimal? Read(string text) =>
        NumberField.ParseDecimal(text, NumberStyles.AllowDecimalPoint);
}
