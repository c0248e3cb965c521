/*
 * Edits the building service routes and components of the document's current floor and variant,
 * through text fields that are parsed only when a draft is built. Refresh rebuilds the route,
 * component and owner lists from the plan. It then either resets the forms, when the document,
 * floor or variant has changed, or reloads the selected items. Drawing and placing go through a
 * captured draft: DrawRoute or PlaceComponent builds it from the form and activates a canvas tool,
 * and the tool's event calls CompleteRoute or CompleteComponent. Those methods check that the same
 * document is still shown before saving. Every save or removal goes through EditPlan with an undo
 * label, followed by Refresh and a reselection by id.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.InteropServices;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed partial class ServiceToolsViewModel : ObservableObject
{
    private readonly EditorContext context;
    private readonly SurveyToolsViewModel tools;
    private readonly PolylineTool routeTool;
    private readonly PlacePointTool componentTool;
    /// <summary>
    /// The route draft waiting for the polyline tool, together with the document, floor and variant
    /// it was built against. CompleteRoute clears it first, so each draft is used by at most one
    /// completion.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, VariantId Variant, ServiceRoute Route)? drawingRoute;
    /// <summary>
    /// The component draft waiting for the point tool, keyed to its document, floor and variant in
    /// the same way as drawingRoute.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, VariantId Variant, ServiceComponent Component)? placingComponent;
    /// <summary>
    /// The document, floor and variant of the last Refresh. A mismatch with the current ones tells
    /// Refresh to drop the selection and reset both forms.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, VariantId Variant)? shown;
    /// <summary>
    /// True while Refresh swaps the lists and restores the selection. The selection-changed
    /// handlers check it so they don't load the form from half-rebuilt lists.
    /// </summary>
    private bool refreshing;

    public ServiceToolsViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        Systems = Enum.GetValues<ServiceSystem>()
            .Select(system => new Choice<ServiceSystem>(system, SystemName(system))).ToList();
        Kinds = Enum.GetValues<ServiceComponentKind>()
            .Select(kind => new Choice<ServiceComponentKind>(kind, KindName(kind))).ToList();
        this.context = context;
        this.tools = tools;
        OutletHeight = new OutletHeightViewModel(this);
        routeTool = new PolylineTool(Resources.Strings.ServiceDrawPrompt);
        // Clicks finishing a polyline end up here. A false result from AppLog.Run is shown to the
        // user as OperationFailed.
        routeTool.Completed += (_, points) =>
        {
            if (!AppLog.Run("Draw building service route", () => CompleteRoute(points)))
                Error = Resources.Strings.OperationFailed;
        };
        componentTool = new PlacePointTool(Resources.Strings.ServicePlacePrompt);
        componentTool.Placed += (_, point) =>
        {
            if (!AppLog.Run("Place building service component", () => CompleteComponent(point)))
                Error = Resources.Strings.OperationFailed;
        };
        // The pickers start on the first enum value and the names on the default labels. Other
        // fields keep their initializer values.
        System = Systems[0];
        ComponentSystem = Systems[0];
        ComponentKind = Kinds[0];
        RouteName = Resources.Strings.ServicePipe;
        ComponentName = Resources.Strings.ServiceComponent;
    }

    public IReadOnlyList<Choice<ServiceSystem>> Systems { get; }
    public IReadOnlyList<Choice<ServiceComponentKind>> Kinds { get; }
    [ObservableProperty] public partial IReadOnlyList<Choice<ServiceRoute>> Routes { get; private set; } = Array.Empty<Choice<ServiceRoute>>();
    [ObservableProperty] public partial IReadOnlyList<Choice<ServiceComponent>> Components { get; private set; } = Array.Empty<Choice<ServiceComponent>>();
    [ObservableProperty] public partial IReadOnlyList<Choice<ServiceElement>> Owners { get; private set; } = Array.Empty<Choice<ServiceElement>>();
    [ObservableProperty] private Choice<ServiceRoute>? selectedRoute;
    [ObservableProperty] private Choice<ServiceComponent>? selectedComponent;
    [ObservableProperty] private Choice<ServiceSystem>? system;
    [ObservableProperty] private Choice<ServiceSystem>? componentSystem;
    [ObservableProperty] private Choice<ServiceComponentKind>? componentKind;
    [ObservableProperty] private Choice<ServiceElement>? startOwner;
    [ObservableProperty] private Choice<ServiceElement>? endOwner;
    [ObservableProperty] public partial string Summary { get; private set; } = "";
    [ObservableProperty] public partial string? Error { get; private set; }

    [ObservableProperty] private string routeName = "";
    [ObservableProperty] private string diameter = "20";
    [ObservableProperty] private string material = "";
    public OutletHeightViewModel OutletHeight { get; }
    [ObservableProperty] private string startHeightSource = "";
    [ObservableProperty] private string endHeightSource = "";
    [ObservableProperty] private string startHeight = "500";
    [ObservableProperty] private string endHeight = "500";
    [ObservableProperty] private string minimumSlope = "0";
    [ObservableProperty] private string maximumRun = "0";
    [ObservableProperty] private string criterionSource = "";
    [ObservableProperty] private string reserve = "0";
    [ObservableProperty] private bool inChase;
    [ObservableProperty] private string pointsText = "";
    [ObservableProperty] private string startAlong = "0";
    [ObservableProperty] private string startAcross = "0";
    [ObservableProperty] private string endAlong = "0";
    [ObservableProperty] private string endAcross = "0";
    [ObservableProperty] private string componentName = "";
    [ObservableProperty] private string componentDiameter = "20";
    [ObservableProperty] private string componentZ = "0";
    [ObservableProperty] private string componentCount = "1";
    [ObservableProperty] private string componentWidth = "100";
    [ObservableProperty] private string componentDepth = "100";
    [ObservableProperty] private string componentHeight = "100";
    [ObservableProperty] private string componentProduct = "";
    [ObservableProperty] private string componentPrice = "0";
    [ObservableProperty] private string componentPosition = "0; 0";
    [ObservableProperty] private bool accessible = true;

    /// <summary>
    /// Maps a service system to its display label. Any value not matched above falls through to the
    /// ventilation label.
    /// </summary>
    public static string SystemName(ServiceSystem system) => system switch
    {
        ServiceSystem.ColdWater => Resources.Strings.ServiceCold,
        ServiceSystem.HotWater => Resources.Strings.ServiceHot,
        ServiceSystem.Sewer => Resources.Strings.ServiceSewer,
        ServiceSystem.HeatingSupply => Resources.Strings.ServiceSupply,
        ServiceSystem.HeatingReturn => Resources.Strings.ServiceReturn,
        ServiceSystem.Refrigerant => Resources.Strings.ServiceRefrigerant,
        ServiceSystem.Condensate => Resources.Strings.ServiceCondensate,
        _ => Resources.Strings.ServiceVentilation
    };

    /// <summary>
    /// Maps a component kind to its display label. Any value not matched above falls through to the
    /// supply vent label.
    /// </summary>
    public static string KindName(ServiceComponentKind kind) => kind switch
    {
        ServiceComponentKind.Riser => Resources.Strings.ServiceRiser,
        ServiceComponentKind.Collector => Resources.Strings.ServiceCollector,
        ServiceComponentKind.Valve => Resources.Strings.ServiceValve,
        ServiceComponentKind.Filter => Resources.Strings.ServiceFilter,
        ServiceComponentKind.Meter => Resources.Strings.ServiceMeter,
        ServiceComponentKind.Elbow => Resources.Strings.ServiceElbow,
        ServiceComponentKind.Tee => Resources.Strings.ServiceTee,
        ServiceComponentKind.Coupling => Resources.Strings.ServiceCoupling,
        ServiceComponentKind.Inspection => Resources.Strings.ServiceInspection,
        ServiceComponentKind.Box => Resources.Strings.ServiceBox,
        ServiceComponentKind.Hatch => Resources.Strings.ServiceHatch,
        ServiceComponentKind.Fan => Resources.Strings.ServiceFan,
        _ => Resources.Strings.ServiceSupplyVent
    };

    /// <summary>
    /// Rebuilds the pick lists from the current plan and restores the selection by id when the view
    /// is unchanged. It clears the selection and resets both forms when the document, floor or
    /// variant differs.
    /// </summary>
    public void Refresh()
    {
        var document = context.Document;
        var selected = (document, document.Floor, document.Variant);
        var changed = shown is not { } current
                      || !ReferenceEquals(current.Document, document)
                      || current.Floor != document.Floor
                      || current.Variant != document.Variant;
        // Ids are kept only when nothing changed. A null id matches no row below, so a change
        // leaves both selections empty.
        var routeId = changed ? (ServiceRouteId?)null : SelectedRoute?.Value.Id;
        var componentId = changed ? (ServiceComponentId?)null : SelectedComponent?.Value.Id;
        shown = selected;
        refreshing = true;
        try
        {
            Routes = document.Plan.Services.Routes.Select(route => new Choice<ServiceRoute>(route, route.Name)).ToList();
            Components = document.Plan.Services.Components
                .Select(component => new Choice<ServiceComponent>(component, component.Name)).ToList();
            // Entry 0 is always the "no owner" choice with a null value. LoadRoute and NewRoute
            // fall back to it. Fixtures are flagged true and components false, so an owner is
            // identified by the id and the flag together. A fixture label falls back to the
            // catalog type name and then to the raw type.
            Owners = new List<Choice<ServiceElement>> { new(null, Resources.Strings.ServiceNoOwner) }
                .Concat(document.Plan.Fixtures.Values.Select(fixture =>
                    new Choice<ServiceElement>(new ServiceElement(fixture.Id.Value, true),
                        fixture.Label ?? FixtureCatalog.Of(document.Project).Type(fixture.Type)?.Name ?? fixture.Type)))
                .Concat(document.Plan.Services.Components.Select(component =>
                    new Choice<ServiceElement>(new ServiceElement(component.Id.Value, false), component.Name)))
                .ToList();
            // The lists hold new Choice objects, so the selection is found again by id. A route or
            // component that no longer exists leaves the selection null.
            SelectedRoute = Routes.FirstOrDefault(row => row.Value.Id == routeId);
            SelectedComponent = Components.FirstOrDefault(row => row.Value.Id == componentId);
        }
        finally { refreshing = false; }
        // NewRoute and NewComponent clear the selections after refreshing is reset. The changed
        // handlers therefore run, and LoadRoute then clears the summary.
        if (changed)
        {
            NewRoute();
            NewComponent();
        }
        else
        {
            LoadRoute();
            LoadComponent();
        }
    }

    /// <summary>
    /// Picks the first route id and the first component id from a mixed id list. A missing id type
    /// yields the default id, whose Value is Guid.Empty, and that leaves the current selection
    /// untouched. An id not found in the lists sets the selection to null.
    /// </summary>
    public void ShowSelection(IEnumerable<object> ids)
    {
        var values = ids.ToArray();
        var route = values.OfType<ServiceRouteId>().FirstOrDefault();
        if (route.Value != Guid.Empty)
            SelectedRoute = Routes.FirstOrDefault(choice => choice.Value.Id == route);
        var component = values.OfType<ServiceComponentId>().FirstOrDefault();
        if (component.Value != Guid.Empty)
            SelectedComponent = Components.FirstOrDefault(choice => choice.Value.Id == component);
    }

    /// <summary>
    /// Copies the selected route into the form and builds the summary. With no selection, only the
    /// summary is cleared and the other fields keep their text.
    /// </summary>
    private void LoadRoute()
    {
        if (SelectedRoute?.Value is not { } route)
        {
            Summary = "";
            return;
        }
        // The heights shown and the point list come from the resolved points, not from the stored
        // point array.
        var points = route.ResolvedPoints(context.Document.Plan);
        RouteName = route.Name;
        System = Systems.Single(choice => choice.Value == route.System);
        Diameter = Format(route.Diameter);
        Material = route.Material;
        Reserve = Format(route.ReservePercent);
        // The form shows the slope multiplied by 1000, and RouteDraft divides by 1000 on save. A
        // stored 0.02 therefore appears as 20.
        MinimumSlope = Format(route.MinimumSlope * 1000m);
        MaximumRun = Format(route.MaximumRunMetres);
        CriterionSource = route.CriterionSource;
        InChase = route.InChase;
        StartHeight = Format(points[0].Z);
        EndHeight = Format(points[^1].Z);
        StartHeightSource = route.StartHeightSource;
        EndHeightSource = route.EndHeightSource;
        PointsText = string.Join(Environment.NewLine,
            points.Select(point => $"{Format(point.X)}; {Format(point.Y)}; {Format(point.Z)}"));
        // Matches both the element id and the fixture flag. When Start is null, the comparisons
        // are null == null for the no-owner entry, so that entry is picked. An anchor whose
        // element is no longer listed also falls back to Owners[0].
        StartOwner = Owners.FirstOrDefault(choice => choice.Value?.Id == route.Start?.Element
                                                     && choice.Value?.IsFixture == route.Start?.IsFixture) ?? Owners[0];
        EndOwner = Owners.FirstOrDefault(choice => choice.Value?.Id == route.End?.Element
                                                   && choice.Value?.IsFixture == route.End?.IsFixture) ?? Owners[0];
        StartAlong = Format(route.Start?.Along ?? 0);
        StartAcross = Format(route.Start?.Across ?? 0);
        EndAlong = Format(route.End?.Along ?? 0);
        EndAcross = Format(route.End?.Across ?? 0);
        // The summary is one line of length, purchase length and bends. It is followed by either
        // the "geometry enough" text or one line per issue found by ServiceChecks.
        var gradeProblems = ServiceChecks.OfRoute(context.Document.Plan, route);
        Summary = string.Format(CultureInfo.CurrentCulture, Resources.Strings.ServiceRouteSummary,
            route.LengthMetres(context.Document.Plan), route.PurchaseMetres(context.Document.Plan), route.Bends(context.Document.Plan))
                  + Environment.NewLine
                  + (gradeProblems.Count == 0 ? Resources.Strings.ServiceGeometryEnough
                      : string.Join(Environment.NewLine, gradeProblems.Select(ServiceIssueText)));
        Error = null;
    }

    /// <summary>
    /// Slope issues are formatted with the segment and the required and available drop. Every other
    /// kind is wrapped in a Notice problem with empty text and a default position, so it gets the
    /// shared problem description.
    /// </summary>
    public static string ServiceIssueText(ZenriZo.Domain.Checks.ServiceIssue issue)
        => issue.Kind != ZenriZo.Domain.Checks.ProblemKind.ServiceSlope
            ? ProblemsViewModel.Describe(new ZenriZo.Domain.Checks.Problem(issue.Kind,
                ZenriZo.Domain.Checks.Severity.Notice, "", default(Vec2)))
            : string.Format(CultureInfo.CurrentCulture, Resources.Strings.ServiceSlopeProblem,
                issue.Segment, issue.RequiredDrop, issue.AvailableDrop);

    /// <summary>
    /// Copies the selected component into the form. With no selection, the fields are left as they
    /// are, and they serve as the template for a new component.
    /// </summary>
    private void LoadComponent()
    {
        if (SelectedComponent?.Value is not { } component) return;
        ComponentName = component.Name;
        ComponentSystem = Systems.Single(choice => choice.Value == component.System);
        ComponentKind = Kinds.Single(choice => choice.Value == component.Kind);
        ComponentDiameter = Format(component.Diameter);
        ComponentZ = Format(component.Position.Z);
        // Written with the current culture, which matches the int.TryParse in ComponentDraft.
        ComponentCount = component.Count.ToString(CultureInfo.CurrentCulture);
        ComponentWidth = Format(component.Width);
        ComponentDepth = Format(component.Depth);
        ComponentHeight = Format(component.Height);
        ComponentProduct = component.Product;
        ComponentPrice = Format(component.Price);
        Accessible = component.Accessible;
        // X and Y share one "x; y" field, which SaveComponentPosition parses. Z has its own field.
        ComponentPosition = Format(component.Position.X) + "; " + Format(component.Position.Y);
        Error = null;
    }

    /// <summary>
    /// Clearing the selection makes the next save create a new id. System, diameter, heights, slope
    /// and the other technical fields keep their values as a template.
    /// </summary>
    [RelayCommand]
    private void NewRoute()
    {
        SelectedRoute = null;
        RouteName = Resources.Strings.ServicePipe;
        PointsText = "";
        Summary = "";
        Error = null;
        StartOwner = Owners.FirstOrDefault();
        EndOwner = Owners.FirstOrDefault();
        EndAlong = EndAcross = StartAcross = StartAlong = "0";
        EndHeightSource = StartHeightSource = "";
    }

    /// <summary>
    /// Only the selection and the name are reset. The remaining fields carry over to the next
    /// component.
    /// </summary>
    [RelayCommand]
    private void NewComponent()
    {
        SelectedComponent = null;
        ComponentName = Resources.Strings.ServiceComponent;
        Error = null;
    }

    /// <summary>
    /// Builds a route from the form fields around the given points. Any unparsable number, a start
    /// or end height outside ±100000, or a route that fails IsValid reports Invalid and returns
    /// null.
    /// </summary>
    private ServiceRoute? RouteDraft(ImmutableArray<ServicePoint> points)
    {
        if (Parse(Diameter) is not { } diameter
            || Parse(Reserve) is not { } reserve
            || Parse(MinimumSlope) is not { } slopePerMetre
            || Parse(MaximumRun) is not { } maximumRun
            || Parse(StartHeight) is not { } startHeight
            || Parse(EndHeight) is not { } endHeight
            || Parse(StartAlong) is not { } startAlong
            || Parse(StartAcross) is not { } startAcross
            || Parse(EndAlong) is not { } endAlong
            || Parse(EndAcross) is not { } endAcross
            || startHeight is < -100000m or > 100000m
            || endHeight is < -100000m or > 100000m)
        {
            Invalid();
            return null;
        }
        // The selected route's id and Hydraulics are kept, so a save replaces that route. With no
        // selection, a new id is generated and Hydraulics is null.
        var route = new ServiceRoute(SelectedRoute?.Value.Id ?? ServiceRouteId.New(), RouteName.Trim(),
            System?.Value ?? ServiceSystem.ColdWater, diameter, points)
        {
            Material = Material.Trim(), Hydraulics = SelectedRoute?.Value.Hydraulics,
            StartHeightSource = StartHeightSource.Trim(),
            EndHeightSource = EndHeightSource.Trim(),
            ReservePercent = reserve, MinimumSlope = slopePerMetre / 1000m, MaximumRunMetres = maximumRun,
            CriterionSource = CriterionSource.Trim(), InChase = InChase,
            Start = Anchor(StartOwner?.Value, startAlong, startAcross, startHeight),
            End = Anchor(EndOwner?.Value, endAlong, endAcross, endHeight)
        };
        if (!route.IsValid)
        {
            Invalid();
            return null;
        }
        return route;
    }

    /// <summary>
    /// Turns the absolute height typed in the form into a height relative to the owner's base. The
    /// base is the fixture's elevation or the component's Z. For example, height 500 on a fixture
    /// at elevation 300 gives an anchor height of 200. No owner gives no anchor. An owner not found
    /// in the plan, or with a base outside ±100000, gives an anchor whose offsets are all zero.
    /// </summary>
    private ServiceAnchor? Anchor(ServiceElement? owner, decimal along, decimal across, decimal height)
    {
        if (owner is null) return null;
        var floor = owner.IsFixture
            ? context.Document.Plan.Fixtures.GetValueOrDefault(new FixtureId(owner.Id))?.Elevation.Millimetres
            : context.Document.Plan.Services.Components.FirstOrDefault(component => component.Id.Value == owner.Id)?.Position.Z;
        if (floor is null or < -100000m or > 100000m)
            return new ServiceAnchor(Guid.Empty, owner.IsFixture, 0, 0, 0);
        return new ServiceAnchor(owner.Id, owner.IsFixture, along, across, height - floor.Value);
    }

    [RelayCommand]
    private void DrawRoute()
    {
        // Two placeholder points at the start and end heights let RouteDraft validate the form
        // before drawing. The points also carry the start and end Z that CompleteRoute
        // interpolates between. Their X/Y are replaced by the clicks.
        if (RouteDraft(ImmutableCollectionsMarshal.AsImmutableArray(new[]
            {
                new ServicePoint(0, 0, Parse(StartHeight) ?? 0),
                new ServicePoint(1000, 0, Parse(EndHeight) ?? 0)
            })) is not { } route) return;
        var document = context.Document;
        // Captured so that CompleteRoute can discard the draft if the user switches document,
        // floor or variant while drawing.
        drawingRoute = (document, document.Floor, document.Variant, route);
        tools.Use(routeTool);
    }

    /// <summary>
    /// Called from the polyline tool's Completed event with the clicked canvas points.
    /// </summary>
    public void CompleteRoute(IReadOnlyList<Point> points)
    {
        if (drawingRoute is not { } draft) return;
        drawingRoute = null;
        if (!SameDocument(draft.Document, draft.Floor, draft.Variant)) return;
        // A route needs at least two clicked points.
        if (points.Count < 2)
        {
            Invalid();
            return;
        }
        // Cumulative distance along the clicks. lengths[0] is 0, and the last entry is the total
        // length used for interpolation.
        var lengths = new double[points.Count];
        for (var index = 1; index < points.Count; index++)
            lengths[index] = lengths[index - 1] + Vec2.Distance(
                new Vec2(points[index].X, points[index].Y), new Vec2(points[index - 1].X, points[index - 1].Y));
        var start = draft.Route.Points[0].Z;
        var end = draft.Route.Points[^1].Z;
        // Only the clicked X/Y come from the drawing. Heights are spread linearly by distance
        // between the draft's start and end Z. For example, start 500, end 400 and clicks at 0,
        // 1000 and 4000 mm along give 500, 475 and 400. When every click lands on one spot the
        // total is 0, so every point keeps the start height.
        var route = draft.Route with
        {
            Points = ImmutableCollectionsMarshal.AsImmutableArray(points.Select((point, index) => new ServicePoint(
                Length.Round(point.X), Length.Round(point.Y),
                start + (decimal)(lengths[^1] > 0 ? lengths[index] / lengths[^1] : 0) * (end - start))).ToArray())
        };
        // The tool is released only after a save attempt. An invalid or failed save still
        // deactivates it.
        SaveRoute(route);
        tools.Use(null);
    }

    /// <summary>
    /// Replaces the route's points with the text list, one "x; y; z" row per line, for example "0;
    /// 0; 500". Blank lines are skipped, and any malformed row aborts the whole edit before
    /// anything is saved.
    /// </summary>
    [RelayCommand]
    private void SaveRoutePoints()
        => AppLog.Run("Edit service route", () =>
        {
            var points = new List<ServicePoint>();
            foreach (var row in PointsText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var values = row.Split(';');
                if (values.Length != 3 || Parse(values[0]) is not { } x || Parse(values[1]) is not { } y
                    || Parse(values[2]) is not { } z)
                {
                    Invalid();
                    return;
                }
                points.Add(new ServicePoint(x, y, z));
            }
            // The form fields are applied again here, so name, system and anchors are saved
            // together with the edited points.
            if (RouteDraft(ImmutableCollectionsMarshal.AsImmutableArray(points.ToArray())) is { } route) SaveRoute(route);
        });

    /// <summary>
    /// Inserts the route or replaces the one with the same id, as a single undoable plan edit.
    /// Refresh then brings the lists and form up to date.
    /// </summary>
    private void SaveRoute(ServiceRoute route)
    {
        if (!route.IsValid)
        {
            Invalid();
            return;
        }
        var services = context.Document.Plan.Services;
        var index = Array.FindIndex(services.Routes.ToArray(), item => item.Id == route.Id);
        // The 2000 cap applies only to new routes. Updating an existing route is allowed even at
        // the cap.
        if (index < 0 && services.Routes.Length >= 2000)
        {
            Invalid();
            return;
        }
        if (!AppLog.Run("Save service route", () => context.Document.EditPlan(
                plan => plan with { Services = plan.Services with { Routes = index < 0
                    ? services.Routes.Add(route) : services.Routes.SetItem(index, route) } }, Resources.Strings.ServiceUndo)))
        {
            Error = Resources.Strings.OperationFailed;
            return;
        }
        Refresh();
        // Reselecting by id reloads the saved route into the form, so the fields show the stored
        // values, such as the trimmed name.
        SelectedRoute = Routes.Single(choice => choice.Value.Id == route.Id);
        Error = null;
    }

    /// <summary>
    /// Removes the selected route by id. On success, the form resets for a new route.
    /// </summary>
    [RelayCommand]
    private void RemoveRoute()
    {
        if (SelectedRoute?.Value is not { } route) return;
        if (AppLog.Run("Remove service route", () => context.Document.EditPlan(
                plan => plan with { Services = plan.Services with { Routes = ImmutableCollectionsMarshal.AsImmutableArray(
                    plan.Services.Routes.Where(item => item.Id != route.Id).ToArray()) } }, Resources.Strings.ServiceUndo)))
        {
            Refresh();
            NewRoute();
        }
        else Error = Resources.Strings.OperationFailed;
    }

    /// <summary>
    /// Builds a component from the form at the given position. A parse failure or a failed IsValid
    /// reports Invalid and returns null.
    /// </summary>
    private ServiceComponent? ComponentDraft(ServicePoint position)
    {
        if (Parse(ComponentDiameter) is not { } diameter
            || Parse(ComponentWidth) is not { } width
            || Parse(ComponentDepth) is not { } depth
            || Parse(ComponentHeight) is not { } height
            || Parse(ComponentPrice) is not { } price
            || !int.TryParse(ComponentCount, out var count))
        { Invalid(); return null; }
        var component = new ServiceComponent(SelectedComponent?.Value.Id ?? ServiceComponentId.New(), ComponentName.Trim(),
            ComponentSystem?.Value ?? ServiceSystem.ColdWater, ComponentKind?.Value ?? ServiceComponentKind.Riser, position)
        {
            Diameter = diameter, Width = width, Depth = depth, Height = height, Count = count, Price = price,
            Product = ComponentProduct.Trim(), Accessible = Accessible
        };
        if (!component.IsValid) { Invalid(); return null; }
        return component;
    }

    /// <summary>
    /// Validates the form with a placeholder X/Y of 0 and the typed Z. It then activates the point
    /// tool, and CompleteComponent supplies the real X/Y.
    /// </summary>
    [RelayCommand]
    private void PlaceComponent()
    {
        if (Parse(ComponentZ) is not { } z || ComponentDraft(new ServicePoint(0, 0, z)) is not { } component)
        {
            Invalid();
            return;
        }
        var document = context.Document;
        placingComponent = (document, document.Floor, document.Variant, component);
        tools.Use(componentTool);
    }

    /// <summary>
    /// Called from the point tool's Placed event. Z and every other property come from the draft.
    /// Only X/Y are taken from the click, rounded by Length.Round.
    /// </summary>
    public void CompleteComponent(Point point)
    {
        if (placingComponent is not { } draft) return;
        placingComponent = null;
        if (!SameDocument(draft.Document, draft.Floor, draft.Variant)) return;
        SaveComponent(draft.Component with
        {
            Position = draft.Component.Position with { X = Length.Round(point.X), Y = Length.Round(point.Y) }
        });
        tools.Use(null);
    }

    /// <summary>
    /// Saves the component at the typed "x; y" position with the Z field. Anything other than
    /// exactly two numbers is rejected.
    /// </summary>
    [RelayCommand]
    private void SaveComponentPosition()
    {
        var values = ComponentPosition.Split(';');
        if (values.Length != 2 || Parse(values[0]) is not { } x || Parse(values[1]) is not { } y
            || Parse(ComponentZ) is not { } z)
        {
            Invalid();
            return;
        }
        if (ComponentDraft(new ServicePoint(x, y, z)) is { } component) SaveComponent(component);
    }

    /// <summary>
    /// Inserts or replaces by id, in the same way as SaveRoute. The cap is 4000 new components, and
    /// updates are allowed at the cap.
    /// </summary>
    private void SaveComponent(ServiceComponent component)
    {
        if (!component.IsValid)
        {
            Invalid();
            return;
        }
        var components = context.Document.Plan.Services.Components;
        var index = Array.FindIndex(components.ToArray(), item => item.Id == component.Id);
        if (index < 0 && components.Length >= 4000)
        {
            Invalid();
            return;
        }
        if (!AppLog.Run("Save service component", () => context.Document.EditPlan(
                plan => plan with { Services = plan.Services with { Components = index < 0
                    ? components.Add(component) : components.SetItem(index, component) } }, Resources.Strings.ServiceUndo)))
        {
            Error = Resources.Strings.OperationFailed;
            return;
        }
        Refresh();
        SelectedComponent = Components.Single(choice => choice.Value.Id == component.Id);
        Error = null;
    }

    /// <summary>
    /// Removal goes through the plan's RemoveElements with empty fixture and route lists and this
    /// one component id. The form then resets for a new component.
    /// </summary>
    [RelayCommand]
    private void RemoveComponent()
    {
        if (SelectedComponent?.Value is not { } component) return;
        if (AppLog.Run("Remove service component", () => context.Document.EditPlan(
                plan => plan with { Services = plan.Services.RemoveElements(plan, Array.Empty<FixtureId>(),
                    Array.Empty<ServiceRouteId>(), new[] { component.Id }) }, Resources.Strings.ServiceUndo)))
        {
            Refresh();
            NewComponent();
        }
        else Error = Resources.Strings.OperationFailed;
    }

    /// <summary>
    /// Returns true only when the draft was captured against the same document instance, floor and
    /// variant that are current. Otherwise the draft is dropped, the user is told the drawing
    /// changed, and the active tool is released.
    /// </summary>
    private bool SameDocument(ProjectDocument current, FloorId floor, VariantId variant)
    {
        if (ReferenceEquals(current, context.Document) && floor == current.Floor && variant == current.Variant)
            return true;
        AppLog.Warning("Discarded service drawing after document changed");
        Error = Resources.Strings.AccessDrawingChanged;
        tools.Use(null);
        return false;
    }

    /// <summary>
    /// Logs a warning and shows one generic message. The message doesn't say which field failed.
    /// </summary>
    private void Invalid()
    {
        AppLog.Warning("Invalid building service draft");
        Error = Resources.Strings.ServiceInvalid;
    }

    /// <summary>
    /// A null result means the text is not a usable number, and every caller treats it as invalid
    /// input.
    /// </summary>
    private static decimal? Parse(string value) => FurnitureAccessInput.Parse(value);
    /// <summary>
    /// Writes up to 28 decimals without trailing zeros in the current culture. For example, 20.50
    /// becomes "20.5", or "20,5" in comma-decimal cultures.
    /// </summary>
    private static string Format(decimal value) => value.ToString("0.############################", CultureInfo.CurrentCulture);
    /// <summary>
    /// Selecting an item loads it into the form, except during Refresh, which loads explicitly
    /// afterwards.
    /// </summary>
    partial void OnSelectedRouteChanged(Choice<ServiceRoute>? value) { if (!refreshing) LoadRoute(); }
    partial void OnSelectedComponentChanged(Choice<ServiceComponent>? value) { if (!refreshing) LoadComponent(); }
}
