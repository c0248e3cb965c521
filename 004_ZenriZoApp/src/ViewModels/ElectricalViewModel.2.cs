/*
 * Backs an editor for a plan's electrical circuits. It lists the circuits and panel objects as
 * choices and copies the selected circuit into text fields for editing. Edits are validated before
 * they are written back. Every edit goes through Change, which applies a function to the plan's
 * electrical part as one undoable step and then calls Refresh, which rebuilds both lists and
 * reloads the selected circuit. Cable routes are drawn with a polyline tool, and its completion
 * feeds AddRoute, which attaches the route's ends to any fixture or panel within 100 mm. The cable
 * sizing, safety and installation child view models share the same editor context and are
 * refreshed or shown from here.
 */
using System.Collections.Immutable;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed partial class ElectricalViewModel : ObservableObject
{
    private readonly EditorContext context;
    private readonly SurveyToolsViewModel tools;
    private readonly PolylineTool routeTool;
    /// <summary>
    /// True only while Refresh runs, so that setting SelectedCircuit there does not also call
    /// LoadCircuit through OnSelectedCircuitChanged; Refresh calls it once itself, after both lists
    /// are rebuilt.
    /// </summary>
    private bool refreshing;

    public ElectricalViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        this.context  = context;
        this.tools    = tools;
        CableSizing   = new CableDesignViewModel(context);
        Safety        = new ElectricalSafetyViewModel(context);
        Installation  = new CableInstallationViewModel(context);
        // A single tool instance is reused for every drawing. The height and reserve fields are
        // read only when Completed fires, not when drawing starts.
        routeTool = new PolylineTool(Strings.PromptCableRoute);
        routeTool.Completed += (_, points) => AddRoute(points);
    }

    public CableDesignViewModel CableSizing { get; }
    public ElectricalSafetyViewModel Safety { get; }
    public CableInstallationViewModel Installation { get; }

    /// <summary>
    /// These lists are replaced as a whole in Refresh, which then raises their change notices by
    /// hand.
    /// </summary>
    public IReadOnlyList<Choice<CircuitId>> Circuits { get; private set; } = [];
    public IReadOnlyList<Choice<PlanObjectId?>> Panels { get; private set; } = [];
    public string Summary { get; private set; } = "";
    public string RoutesText { get; private set; } = "";

    [ObservableProperty] private Choice<CircuitId>? selectedCircuit;
    [ObservableProperty] private Choice<PlanObjectId?>? selectedPanel;
    [ObservableProperty] private string nameText = "", cableText = "";
    [ObservableProperty] private string voltageText = "230", phasesText = "1", demandText = "1";
    [ObservableProperty] private string breakerText = "0", modulesText = "1";
    [ObservableProperty] private string rcdText = "0", protectionModulesText = "0";
    /// <summary>
    /// Route heights are parsed as millimetres when the text gives no unit.
    /// </summary>
    [ObservableProperty] private string routeHeightText = "2700", routeStartHeightText = "1500";
    [ObservableProperty] private string routeEndHeightText = "300", routeReserveText = "0";
    [ObservableProperty] private bool inConduit = true, inChase = true;
    [ObservableProperty] public partial string? Error { get; private set; }

    public void Refresh()
    {
        Installation.Refresh();
        // The id is taken before the lists are replaced so the same circuit can be picked again.
        // If it is gone, for example after RemoveCircuit, the first circuit by name is chosen, or
        // null when none remain.
        var selected = SelectedCircuit?.Value;
        var plan     = context.Document.Plan;
        refreshing = true;

        var circuits = new List<Choice<CircuitId>>();
        circuits.AddRange(plan.Electrical.Circuits.Values
            .OrderBy(circuit => circuit.Name, StringComparer.CurrentCulture)
            .Select(circuit => new Choice<CircuitId>(circuit.Id, circuit.Name)));
        Circuits = circuits;

        // The leading entry holds a null value meaning no panel, and LoadCircuit falls back to it
        // as Panels[0].
        var panels = new List<Choice<PlanObjectId?>> { new(null, Strings.ElectricalNoPanel) };
        // The fallback number is the 1-based position among all panels in id order, so an
        // unlabelled third panel is numbered 3 even when the first two have labels.
        panels.AddRange(plan.Objects.Values.Where(item => item.Kind == PlanObjectKind.Panel)
            .OrderBy(item => item.Id.Value)
            .Select((item, index) => new Choice<PlanObjectId?>(item.Id, item.Label ?? $"{Strings.ElectricalPanel} {index + 1}")));
        Panels = panels;

        SelectedCircuit = Circuits.FirstOrDefault(circuit => circuit.Value.Equals(selected)) ?? Circuits.FirstOrDefault();
        OnPropertyChanged(nameof(Circuits));
        OnPropertyChanged(nameof(Panels));
        LoadCircuit();
        refreshing = false;
    }

    /// <summary>
    /// With no selection, or an id no longer in the plan, the summary texts are cleared and the
    /// child views are shown null. The text fields keep their last values.
    /// </summary>
    private void LoadCircuit()
    {
        if (SelectedCircuit is null ||
            !context.Document.Plan.Electrical.Circuits.TryGetValue(SelectedCircuit.Value, out var circuit))
        {
            Summary = "";
            RoutesText = "";
            CableSizing.Show(null);
            Safety.Show(null);
        }
        else
        {
            NameText     = circuit.Name;
            CableSizing.Show(circuit);
            Safety.Show(circuit);
            CableText    = circuit.Cable;
            // Amount keeps at most three decimals with no trailing zeros: 230 gives "230", 0.85
            // gives "0.85" and 1.23456 gives "1.235".
            VoltageText  = Amount(circuit.Voltage);
            PhasesText   = circuit.Phases.ToString();
            DemandText   = Amount(circuit.DemandFactor);
            BreakerText  = Amount(circuit.BreakerAmps);
            ModulesText  = circuit.BreakerModules.ToString();
            RcdText      = Amount(circuit.RcdMilliamps);
            ProtectionModulesText = circuit.ProtectionModules.ToString();
            // If the circuit's panel is no longer in the list, the no-panel entry is shown
            // instead.
            SelectedPanel = Panels.FirstOrDefault(panel => panel.Value == circuit.Panel) ?? Panels[0];
            var plan = context.Document.Plan;
            // Single expects exactly one schedule line for this circuit and throws otherwise.
            var line = ElectricalSchedule.Of(plan).Single(line => line.Circuit.Id == circuit.Id);
            Summary = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ElectricalSummary,
                line.Points, line.PowerWatts, line.CurrentAmps, line.CableMetres, line.PurchaseMetres, line.Modules);
            // The assembly line is added only when the panel id still names an existing object of
            // kind Panel.
            if (circuit.Panel is { } panelId &&
                plan.Objects.TryGetValue(panelId, out var panelObject) &&
                panelObject.Kind == PlanObjectKind.Panel)
            {
                var assembly = ElectricalSchedule.Panel(plan, panelId);
                Summary += Environment.NewLine + string.Format(
                    System.Globalization.CultureInfo.CurrentCulture, Strings.ElectricalPanelAssembly,
                    assembly.OccupiedModules, assembly.RequiredModules, assembly.Rows, assembly.Capacity);
            }
            // Routes belonging to the circuit are numbered from 1 in id order, one line each.
            RoutesText = string.Join(Environment.NewLine, plan.Electrical.Routes.Values
                .Where(route => route.Circuit == circuit.Id)
                .OrderBy(route => route.Id.Value)
                .Select((route, index) => string.Format(
                    System.Globalization.CultureInfo.CurrentCulture, Strings.ElectricalRouteSummary,
                    index + 1, route.LengthMetres(plan), route.PurchaseMetres(plan))));
        }
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(RoutesText));
    }

    [RelayCommand]
    private async Task AddCircuit()
    {
        var name = await context.Shell.AskText(Strings.ElectricalGroup, Strings.ElectricalGroupName);
        // A name made only of whitespace is ignored, and a valid name is stored trimmed.
        if (name is null || string.IsNullOrWhiteSpace(name))
            return;
        var circuit = new ElectricalCircuit(CircuitId.New(), name.Trim());
        Change(plan => plan with { Circuits = plan.Circuits.Add(circuit.Id, circuit) });
        // Change has already rebuilt Circuits, so the new entry can be found. Because refreshing
        // is false here, this assignment loads the new circuit through OnSelectedCircuitChanged.
        SelectedCircuit = Circuits.FirstOrDefault(choice => choice.Value == circuit.Id);
    }

    [RelayCommand]
    private void SaveCircuit()
    {
        if (SelectedCircuit is null ||
            !context.Document.Plan.Electrical.Circuits.TryGetValue(SelectedCircuit.Value, out var circuit))
            return;
        // Voltage must be above 0, phases 1 or 3, demand factor in (0, 1], breaker amps and RCD
        // milliamps 0 or more, breaker modules at least 1, and protection modules 0 or more. Any
        // failure leaves the circuit unchanged.
        if (string.IsNullOrWhiteSpace(NameText) || Read(VoltageText) is not { } voltage || voltage <= 0 ||
            !int.TryParse(PhasesText, out var phases) || phases is not (1 or 3) ||
            Read(DemandText) is not { } demand || demand <= 0 || demand > 1 || Read(BreakerText) is not { } breaker || breaker < 0 ||
            Read(RcdText) is not { } rcd || rcd < 0 ||
            !int.TryParse(ModulesText, out var modules) || modules < 1 ||
            !int.TryParse(ProtectionModulesText, out var protectionModules) || protectionModules < 0)
        {
            Error = Strings.ElectricalInvalidParameters;
            return;
        }
        // Choosing the no-panel entry stores a null Panel.
        circuit = circuit with
        {
            Name = NameText.Trim(), Cable = CableText.Trim(), Voltage = voltage, Phases = phases,
            DemandFactor = demand, BreakerAmps = breaker, BreakerModules = modules,
            RcdMilliamps = rcd, ProtectionModules = protectionModules, Panel = SelectedPanel?.Value
        };
        Change(plan => plan with { Circuits = plan.Circuits.SetItem(circuit.Id, circuit) });
    }

    [RelayCommand]
    private void RemoveCircuit()
    {
        if (SelectedCircuit is { } circuit)
            Change(plan => plan.RemoveCircuit(circuit.Value));
    }

    [RelayCommand]
    private void AssignSelected()
    {
        if (SelectedCircuit is not { } circuit)
            return;
        // Only fixtures still in the plan whose catalog type has power, lighting or emergency
        // discipline are kept. Unknown types and other selected fixtures are skipped.
        var selected = context.SelectedTags<FixtureId>().Where(id =>
            context.Document.Plan.Fixtures.TryGetValue(id, out var fixture) &&
            FixtureCatalog.Of(context.Document.Project).Type(fixture.Type)?.Discipline is
                FixtureDiscipline.Power or FixtureDiscipline.Lighting or FixtureDiscipline.Emergency).ToArray();
        Change(plan => plan.Assign(circuit.Value, selected));
    }

    [RelayCommand]
    private void RemoveSelectedFromCircuit()
    {
        // The selected fixtures are removed from the consumers of every circuit, not just the
        // selected one, so this also works with no circuit selected.
        var selected = context.SelectedTags<FixtureId>().ToHashSet();
        Change(plan => plan with
        {
            Circuits = plan.Circuits.ToImmutableDictionary(pair => pair.Key, pair => pair.Value with
            {
                Consumers = pair.Value.Consumers.Except(selected)
            })
        });
    }

    [RelayCommand]
    private void LinkLights()
    {
        // Selected ids that are no longer in the plan are dropped before the fixtures are sorted
        // into switches and lights.
        var fixtures = context.SelectedTags<FixtureId>().Where(context.Document.Plan.Fixtures.ContainsKey)
            .Select(id => context.Document.Plan.Fixtures[id]).ToArray();
        var catalog = FixtureCatalog.Of(context.Document.Project);
        var switches = fixtures.Where(fixture => catalog.Type(fixture.Type)?.Symbol == FixtureSymbol.Switch).ToArray();
        var lights = fixtures.Where(fixture => catalog.Type(fixture.Type)?.Discipline == FixtureDiscipline.Lighting)
            .Select(fixture => fixture.Id).ToImmutableHashSet();
        if (switches.Length == 0 || lights.Count == 0)
        {
            Error = Strings.ElectricalSelectSwitchAndLights;
            return;
        }
        // Each selected switch gets the whole set of selected lights. This replaces any earlier
        // links for that switch instead of merging with them.
        Change(plan => plan with
        {
            LightingLinks = switches.Aggregate(plan.LightingLinks, (links, fixture) => links.SetItem(fixture.Id, lights))
        });
    }

    [RelayCommand]
    private void DrawRoute()
    {
        if (SelectedCircuit is not null)
            tools.Use(routeTool);
        else
            Error = Strings.ElectricalSelectGroup;
    }

    public void AddRoute(IReadOnlyList<Point> points)
    {
        // The selection is checked again because it can change between starting and finishing a
        // drawing. A route needs at least two points, a reserve of 0 or more, and three
        // non-negative heights.
        if (SelectedCircuit is null || points.Count < 2 || Read(RouteReserveText) is not { } reserve || reserve < 0 ||
            !Length.TryParse(RouteHeightText, LengthUnit.Millimetre, out var elevation) || elevation < Length.Zero ||
            !Length.TryParse(RouteStartHeightText, LengthUnit.Millimetre, out var startElevation) ||
            startElevation < Length.Zero ||
            !Length.TryParse(RouteEndHeightText, LengthUnit.Millimetre, out var endElevation) ||
            endElevation < Length.Zero)
        {
            Error = Strings.ElectricalInvalidParameters;
            return;
        }
        var plan = context.Document.Plan;
        var first = PlanPoint.FromComputed(new Vec2(points[0].X, points[0].Y));
        var last  = PlanPoint.FromComputed(new Vec2(points[^1].X, points[^1].Y));
        // Returns the fixture nearest the point within 100 mm, or null. The same rule is applied
        // to both ends.
        FixtureId? Near(PlanPoint point) => plan.Fixtures.Values
            .Where(fixture => fixture.Position.DistanceTo(point) <= Length.Mm(100))
            .OrderBy(fixture => fixture.Position.DistanceTo(point))
            .Select(fixture => (FixtureId?)fixture.Id).FirstOrDefault();
        // A panel is looked for only near the first point, so a route is taken to start at its
        // panel.
        var startPanel = plan.Objects.Values.Where(item =>
                item.Kind == PlanObjectKind.Panel && item.Position.DistanceTo(first) <= Length.Mm(100))
            .OrderBy(item => item.Position.DistanceTo(first))
            .Select(item => (PlanObjectId?)item.Id).FirstOrDefault();
        var route = new CableRoute(CableRouteId.New(), SelectedCircuit.Value,
        [
            .. points.Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y)))
        ])
        {
            Elevation = elevation, StartElevation = startElevation, EndElevation = endElevation,
            ReservePercent = reserve,
            StartFixture = Near(first), EndFixture = Near(last), StartPanel = startPanel,
            InConduit = InConduit, InChase = InChase
        };
        // A new route is always added under a fresh id, and existing routes are never replaced.
        Change(electrical => electrical with { Routes = electrical.Routes.Add(route.Id, route) });
    }

    private void Change(Func<ElectricalPlan, ElectricalPlan> change)
    {
        // Clearing the error first means a successful edit also removes the message left by an
        // earlier failure.
        Error = null;
        context.Document.EditPlan(plan => plan with { Electrical = change(plan.Electrical) },
            Strings.UndoElectrical);
        // The edit can add or remove circuits and panels, so the lists and the loaded circuit are
        // rebuilt afterwards.
        Refresh();
    }

    private static string Amount(decimal value) => value.ToString("0.###", System.Globalization.CultureInfo.CurrentCulture);
    /// <summary>
    /// A comma becomes a dot and only a decimal point is allowed, so "0,8" reads as 0.8, while "-2"
    /// or "1 000" give null.
    /// </summary>
    private static decimal? Read(string text) => decimal.TryParse(text.Replace(',', '.'),
        System.Globalization.NumberStyles.AllowDecimalPoint,
        System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : null;

    /// <summary>
    /// Selection changes made by the user load the circuit at once. Changes made during Refresh are
    /// left to its own LoadCircuit call.
    /// </summary>
    partial void OnSelectedCircuitChanged(Choice<CircuitId>? value)
    {
        if (!refreshing)
            LoadCircuit();
    }
}
