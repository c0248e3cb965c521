/*
 * Drives the electrical, lighting, climate, floor-heating, service-route and hydraulics features
 * through the real main window in a headless Avalonia session. The helpers act as a user would:
 * they open sections to find the view bound to a sub-view-model, press buttons by label, answer
 * the text dialog, type points into the armed drawing tool and replace the canvas selection by
 * item tags. Each helper pumps the dispatcher so that commands and bindings settle before the test
 * asserts. The tests show that unreadable text input sets an error and leaves the document
 * untouched. Valid input is stored, and the figures computed from it are worked out in the
 * comments.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using ForgeCanvas.Tools;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;
using AppWindow = ZenriZo.App.MainWindow;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Engineering;

/// <summary>The electrical design jobs and the climate, heating, pipework and hydraulics jobs,
/// driven through the main window as the program opens it behind the licence check.</summary>
public sealed class EngineeringTests
{
    /// <summary>
    /// Opens the window on the given sheet through the shared TestWindow helper.
    /// </summary>
    private static AppWindow Open(SheetKind sheet) => TestWindow.Open(sheet);

    /// <summary>The view the window shows for a sub-view-model.</summary>
    private static T View<T>(AppWindow window, object model) where T : Control
    {
        // Sections a user opens to reach the fields.
        foreach (var section in window.GetLogicalDescendants().OfType<Expander>()) section.IsExpanded = true;
        // Layout runs after the sections open, so visibility below them is up to date before the
        // search.
        window.UpdateLayout();
        // Single fails the test unless exactly one effectively visible view of this type is bound
        // to the model; views that are hidden are ignored.
        return window.GetLogicalDescendants().OfType<T>().Single(view => view.DataContext == model && view.IsEffectivelyVisible);
    }

    /// <summary>Presses the button with this text, as a user does.</summary>
    private static void Press(Control view, string text)
    {
        // The button is matched by content equal to the label string, and if several share that
        // label the first in the logical tree is used.
        var button = view.GetLogicalDescendants().OfType<Button>().First(item => Equals(item.Content, text));
        // The bound command is executed directly rather than raising a click, so a button with no
        // command throws here.
        button.Command!.Execute(button.CommandParameter);
        // Runs the queued dispatcher jobs so that async command work and property updates finish
        // before the caller reads anything.
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Answers the text question the window asks.</summary>
    private static void Answer(AppWindow window, string text)
    {
        // Pending jobs run first so that the dialog opened by the preceding press already exists
        // as an owned window.
        Dispatcher.UIThread.RunJobs();
        var dialog = window.OwnedWindows.OfType<TextInputDialog>().Single();
        dialog.GetLogicalDescendants().OfType<TextBox>().Single().Text = text;
        // Unlike Press, this raises a routed Click on the default button, so the dialog's own
        // click handling closes it with the typed text.
        dialog.GetLogicalDescendants().OfType<Button>().Single(button => button.IsDefault).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Types the points into the drawing tool the job armed and finishes it with Enter.</summary>
    private static void Draw(AppWindow window, params string[] points)
    {
        // The preceding press must have armed a point-sequence tool, or the assertion fails.
        var tool = Assert.IsAssignableFrom<PointSequenceTool>(window.ViewModel.Tools.ActiveTool);
        // Each point is committed as typed text, written as "x;y" plan coordinates.
        foreach (var point in points) tool.TypedInputCommitted(point);
        // Enter ends the sequence, and the jobs run after it let the resulting edit reach the
        // document.
        tool.KeyDown(Key.Enter, KeyModifiers.None);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Replaces the canvas selection with every scene item, on any layer, whose tag equals one of
    /// the given values, so that view-models following the selection see it.
    /// </summary>
    private static void Select(AppWindow window, params object[] tags)
    {
        var canvas = window.GetControl<CanvasControl>("Canvas");
        // Contains compares with Equals, so ids passed as objects match tags equal to them. The
        // scene must already be built.
        canvas.Selection.Replace(canvas.Scene!.Layers.SelectMany(layer => layer.Items).Where(item => tags.Contains(item.Tag)));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>A circuit added through the electrical panel, with one drawn route.</summary>
    private static ElectricalCircuit Circuit(AppWindow window)
    {
        var panel = View<ElectricalPanel>(window, window.ViewModel.Electrical);
        // Adds a group named Bathroom through the dialog, then draws a 2 m route from 0;0 to
        // 2000;0. The Single assertion below requires that this created exactly one circuit.
        Press(panel, Strings.ElectricalAddGroup);
        Answer(window, "Bathroom");
        Press(panel, Strings.ElectricalDrawRoute);
        Draw(window, "0;0", "2000;0");
        return Assert.Single(window.ViewModel.Document.Plan.Electrical.Circuits.Values);
    }

    /// <summary>A 4 × 3 m room drawn by the centre lines of its walls and selected on the Rooms sheet; the inside
    /// is smaller by one wall thickness each way.</summary>
    private static (RoomId Id, decimal Area) Room(AppWindow window)
    {
        Point[] corners = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];
        for (var i = 0; i < corners.Length; i++)
            window.ViewModel.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
        TestWindow.Choose(window, SheetKind.Rooms);
        // Exactly one room must exist once the four walls close.
        var room = Assert.Single(window.ViewModel.Document.Plan.Rooms.Keys);
        Select(window, room);
        var thickness = window.ViewModel.Tools.SelectedThickness.Thickness.Millimetres;
        // For example, with 100 mm walls the inside is 3900 × 2900 mm, which is 11.31 m².
        return (room, (4000 - thickness) * (3000 - thickness) / 1_000_000m);
    }

    /// <summary>
    /// Formats the way the summaries do, with at most two decimals in the current culture: 445
    /// gives "445" and 8.356 gives "8.36".
    /// </summary>
    private static string Number(decimal value) => value.ToString("0.##", CultureInfo.CurrentCulture);

    /// <summary>
    /// Uses the current culture so the expected texts match the ones the view-models build.
    /// </summary>
    private static string Format(string format, params object[] values) => string.Format(CultureInfo.CurrentCulture, format, values);

    [AvaloniaFact]
    public void ACircuitGetsADrawnRouteAndItsCableIsCounted()
    {
        var window = Open(SheetKind.Electrics);
        var electrical = window.ViewModel.Electrical;
        var panel = View<ElectricalPanel>(window, electrical);

        Press(panel, Strings.ElectricalAddGroup);
        Answer(window, "Kitchen");
        // The 10 % reserve is set before drawing so that the purchase length includes it.
        electrical.Route.ReserveText = "10";
        Press(panel, Strings.ElectricalDrawRoute);
        Draw(window, "0;0", "4000;0");

        // 4 m along the run at 2700 mm, leads down to 1500 and 300 mm: 4 + 1.2 + 2.4 = 7.6 m, 8.36 m with 10 %.
        var route = Assert.Single(window.ViewModel.Document.Plan.Electrical.Routes.Values);
        Assert.Equal("Kitchen", window.ViewModel.Document.Plan.Electrical.Circuits[route.Circuit].Name);
        var plan = window.ViewModel.Document.Plan;
        Assert.Equal((7.6m, 8.36m), (route.LengthMetres(plan), route.PurchaseMetres(plan)));
        // The route list shows one line built from the same summary format, with route number 1.
        Assert.Equal(Format(Strings.ElectricalRouteSummary, 1, route.LengthMetres(plan), route.PurchaseMetres(plan)),
            Assert.Single(electrical.RouteList).Label);
        // The route is drawn on the canvas as an item tagged with its id.
        Assert.Contains(window.GetControl<CanvasControl>("Canvas").Scene!.Layers.SelectMany(layer => layer.Items), item => Equals(item.Tag, route.Id));
        // Choosing the route on the plan opens it in the panel.
        Assert.Null(electrical.SelectedRoute);
        Select(window, route.Id);
        Assert.Equal(route.Id, electrical.SelectedRoute!.Value);

        // A 7 kW hob selected on the plan joins the circuit: one point, 7000 W at 230 V.
        var hob = Fixture.Create(FixtureCatalog.BuiltIn().Type("cooktop")!, PlanPoint.Mm(1000, 1000)) with { PowerWatts = 7000m };
        // The hob is added by a direct plan edit rather than a tool, so it lands straight in the
        // document's fixtures.
        window.ViewModel.Document.EditPlan(edited => edited with { Fixtures = edited.Fixtures.Add(hob.Id, hob) }, "Hob");
        Select(window, hob.Id);
        // Assign acts on the selection made just before it, which is the hob alone.
        Press(panel, Strings.ElectricalAssign);
        var line = Assert.Single(ElectricalSchedule.Of(window.ViewModel.Document.Plan));
        // 7000 / 230 ≈ 30.43 A, compared as the exact decimal quotient.
        Assert.Equal((1, 7000m, 7000m / 230), (line.Points, line.PowerWatts, line.CurrentAmps));
        // StartsWith is used because the summary may carry more text after these figures.
        Assert.StartsWith(Format(Strings.ElectricalSummary, line.Points, line.PowerWatts, line.CurrentAmps, line.CableMetres,
            line.PurchaseMetres, line.Modules), electrical.Summary);
    }

    [AvaloniaFact]
    public void ASwitchIsLinkedToTheLightsSelectedWithItOnTheElectricsSheet()
    {
        var window = Open(SheetKind.Electrics);
        var catalog = FixtureCatalog.BuiltIn();
        Fixture[] placed = [Fixture.Create(catalog.Type("switch")!, PlanPoint.Mm(0, 1000)),
            Fixture.Create(catalog.Type("ceiling-light")!, PlanPoint.Mm(1000, 1000)),
            Fixture.Create(catalog.Type("ceiling-light")!, PlanPoint.Mm(2000, 1000))];
        // AddRange puts all three fixtures into one edit, keyed by their ids.
        window.ViewModel.Document.EditPlan(plan => plan with { Fixtures = plan.Fixtures.AddRange(placed.Select(f => KeyValuePair.Create(f.Id, f))) }, "Fixtures");
        // The jobs run so the canvas scene holds the new fixtures before they are selected.
        Dispatcher.UIThread.RunJobs();
        // The switch and both lights are selected together, with the ids spread into the object
        // array.
        Select(window, [.. placed.Select(fixture => (object)fixture.Id)]);

        Press(View<ElectricalPanel>(window, window.ViewModel.Electrical), Strings.ElectricalLinkLights);
        // The link is keyed by the switch, placed first, and must hold exactly both light ids in
        // any order.
        Assert.True(window.ViewModel.Document.Plan.Electrical.LightingLinks[placed[0].Id].SetEquals([placed[1].Id, placed[2].Id]));
    }

    [AvaloniaFact]
    public void CableSizingStoresTheDesignAndComputesTheFaultCurrent()
    {
        var window = Open(SheetKind.Electrics);
        var circuit = Circuit(window);
        var sizing = window.ViewModel.Electrical.CableSizing;
        var view = View<CableDesignPanel>(window, sizing);

        // With no breaker rating there is nothing to size against: the refusal shows and nothing is stored.
        sizing.Enabled = true;
        Press(view, Strings.CableSuggest);
        Assert.Equal(Strings.CableNoSuggestion, sizing.Error);
        Assert.Null(window.ViewModel.Document.Plan.Electrical.Circuits[circuit.Id].Design);

        // The loop impedance is entered as text, in ohms.
        sizing.Loop = "0.46";
        // Apply stores the design with the loop impedance even though no breaker rating was given.
        Press(view, Strings.WallApply);

        // 230 V × 0.8 / 0.46 Ω = 400 A at the far end.
        Assert.Equal(0.46m, window.ViewModel.Document.Plan.Electrical.Circuits[circuit.Id].Design!.LoopImpedanceOhms);
        Assert.Contains(Format("{0} A", 400), sizing.Summary);
    }

    [AvaloniaFact]
    public void TheInstallationOfARouteIsStoredAndAnUnreadableCoverIsRefused()
    {
        var window = Open(SheetKind.Electrics);
        Circuit(window);
        var installation = window.ViewModel.Electrical.Installation;
        var view = View<CableInstallationPanel>(window, installation);
        // Concealed is picked by value from the kinds the panel offers, as its combo box would.
        installation.Kind = installation.Kinds.Single(kind => kind.Value == CableInstallationKind.Concealed);
        installation.Evidence = "Photo 12";

        // A cover that does not read as a number refuses the whole apply.
        installation.MinimumCover = "deep";
        Press(view, Strings.WallApply);
        Assert.Equal(Strings.CableInstallationInvalid, installation.Error);
        // The only route still has no installation after the refusal.
        Assert.Null(Assert.Single(window.ViewModel.Document.Plan.Electrical.Routes.Values).Installation);

        // With 30 as the cover, the kind, the cover in millimetres and the evidence are stored
        // together on the route.
        installation.MinimumCover = "30";
        Press(view, Strings.WallApply);
        var stored = Assert.Single(window.ViewModel.Document.Plan.Electrical.Routes.Values).Installation;
        Assert.Equal((CableInstallationKind.Concealed, 30m, "Photo 12"), (stored.Kind, stored.MinimumCoverMillimetres, stored.Evidence));
    }

    [AvaloniaFact]
    public void TheSafetyDeclarationOfACircuitIsStored()
    {
        var window = Open(SheetKind.Electrics);
        var circuit = Circuit(window);
        var safety = window.ViewModel.Electrical.Safety;
        var view = View<ElectricalSafetyPanel>(window, safety);

        safety.Enabled = true;
        // SELV is chosen by value from the measures the panel offers.
        safety.Measure = safety.Measures.Single(measure => measure.Value == ElectricalProtectiveMeasure.Selv);
        safety.Evidence = "Test report 7";
        Press(view, Strings.WallApply);

        // The declaration lands on the single circuit made by Circuit.
        var stored = window.ViewModel.Document.Plan.Electrical.Circuits[circuit.Id].Safety!;
        Assert.Equal((ElectricalProtectiveMeasure.Selv, "Test report 7"), (stored.Measure, stored.Evidence));
        // A successful apply leaves no error behind.
        Assert.Null(safety.Error);
    }

    [AvaloniaFact]
    public async Task ALowVoltageLineGetsARouteAndIsSavedWithTheProject()
    {
        var window = Open(SheetKind.Electrics);
        var lines = window.ViewModel.LowVoltage;
        var view = View<LowVoltageView>(window, lines);

        // A route needs a line first.
        Press(view, Strings.ElectricalDrawRoute);
        Assert.Equal(Strings.LowVoltageSelectLine, lines.Error);
        // The refusal arms no drawing tool.
        Assert.Null(window.ViewModel.Tools.ActiveTool);

        // Adding a row asks for the line's name through the text dialog.
        Press(view, Strings.ControlAddRow);
        Answer(window, "Hall data");
        Press(view, Strings.ElectricalDrawRoute);
        Draw(window, "0;0", "3000;0");

        var plan = window.ViewModel.Document.Plan;
        var line = Assert.Single(plan.Electrical.LowVoltageLines.Values);
        // A new line starts as a network line with the network cable label.
        Assert.Equal((LowVoltageSystem.Network, Strings.LowVoltageCableNetwork), (line.System, line.Cable));
        // 3 m along the run and the leads down to both ends: 3 + 1.2 + 2.4 = 6.6 m.
        var entry = Assert.Single(LowVoltageSchedule.Of(plan));
        Assert.Equal((1, 6.6m), (entry.Routes, entry.CableMetres));
        Assert.Equal(Format(Strings.LowVoltageSummary, entry.Points, entry.Routes, entry.CableMetres, entry.PurchaseMetres), lines.Summary);

        // A new file name for each run, so the saved files never overwrite one another.
        var file = Path.Combine(Path.GetTempPath(), $"lines-{Guid.NewGuid():N}.zenrizo");
        window.ViewModel.Document.Save(file, new ProjectFileOptions());
        // Reopening the saved file rebuilds the line list, so the label shows the line came back
        // from the file.
        await window.ViewModel.OpenFile(file);
        // The label is the line's name, a middle dot, then the name of its system.
        Assert.Equal($"Hall data · {Strings.LowVoltageNetwork}", Assert.Single(window.ViewModel.LowVoltage.Lines).Label);
    }

    [AvaloniaFact]
    public void TheLightingDesignOfARoomCountsTheLightsItNeeds()
    {
        var window = Open(SheetKind.Rooms);
        var (room, area) = Room(window);
        var lighting = window.ViewModel.RoomProperties.Lighting;
        var view = View<LightingDesignPanel>(window, lighting);
        lighting.Enabled = true;
        (lighting.UseReferenceTarget, lighting.TargetSource) = (false, "Design brief");
        (lighting.Target, lighting.Maintenance, lighting.SampleLumens, lighting.SampleWatts) = ("300", "0.8", "1000", "10");

        // An unreadable utilisation refuses the apply and stores no lighting on the room.
        lighting.Utilization = "half";
        Press(view, Strings.LightApply);
        Assert.Equal(Strings.LightInvalid, lighting.Error);
        Assert.Null(window.ViewModel.Document.Plan.Rooms[room].Lighting);

        lighting.Utilization = "0.5";
        Press(view, Strings.LightApply);

        // 300 lx × area / (0.5 × 0.8) lumens, in 1000 lm lights of 10 W each.
        var count = Math.Ceiling(300 * area / 0.4m / 1000);
        Assert.Equal(300m, window.ViewModel.Document.Plan.Rooms[room].Lighting!.TargetLux);
        Assert.Contains(Format("{0} W", Number(count * 10)), lighting.Summary);
    }

    [AvaloniaFact]
    public void TheRoomClimateAddsTheEnvelopeAndTheAirToTheHeatLoss()
    {
        var window = Open(SheetKind.Rooms);
        var (room, area) = Room(window);
        var climate = window.ViewModel.RoomProperties.Climate;
        var view = View<RoomClimateView>(window, climate);
        (climate.EnvelopeName, climate.EnvelopeArea, climate.EnvelopeSource) = ("Outer wall", "10", "Wall passport");

        // An unreadable transmittance refuses the save, and the room gets no climate data.
        climate.Transmittance = "low";
        Press(view, Strings.ClimateEnvelopeSave);
        Assert.Equal(Strings.ClimateInvalid, climate.Error);
        Assert.Null(window.ViewModel.Document.Plan.Rooms[room].Climate);

        climate.Transmittance = "0.5";
        Press(view, Strings.ClimateEnvelopeSave);
        // Heating is switched on after the envelope is saved, then applied with 0.5 air changes
        // per hour.
        climate.HeatingEnabled = true;
        (climate.HeatingSource, climate.AirChanges) = ("Survey", "0.5");
        Press(view, Strings.WallApply);

        // 10 m² × 0.5 W/(m²·K) × 40 K, plus 1.2 kg/m³ × 1005 J/(kg·K) × volume × 0.5 1/h × 40 K / 3600 s.
        var heat = 10 * 0.5m * 40 + 1.2m * 1005 * area * 2.7m * 0.5m * 40 / 3600;
        Assert.Equal("Outer wall", Assert.Single(window.ViewModel.Document.Plan.Rooms[room].Climate!.Envelope).Name);
        Assert.Contains(Number(heat), climate.Summary);
    }

    [AvaloniaFact]
    public void AFloorHeatingZoneIsDrawnInTheRoomAndItsCircuitShowsInHydraulics()
    {
        var window = Open(SheetKind.Rooms);
        var (room, _) = Room(window);
        var heating = window.ViewModel.RoomProperties.Climate.FloorHeating;
        heating.Kind = heating.Kinds.Single(kind => kind.Value == FloorHeatingKind.Water);
        (heating.WattsPerSquareMetre, heating.Spacing, heating.Leads) = ("100", "200", "2");

        Press(View<FloorHeatingView>(window, heating), Strings.HeatFloorDraw);
        // A square from 500 to 2500 each way: 2 × 2 m inside the room.
        Draw(window, "500;500", "2500;500", "2500;2500", "500;2500");

        // 2 × 2 m at 100 W/m²; the pipe at 200 mm spacing is 4 m² / 0.2 m + 2 m of leads.
        var zone = Assert.Single(window.ViewModel.Document.Plan.Rooms[room].Climate!.FloorHeating);
        Assert.Equal(Format(Strings.HeatFloorSummary, zone.Name, 4m, 400m, "22", "200"), heating.Summary);
        // Drawing the zone makes it the hydraulics target, matched by its id.
        Assert.Equal(zone.Id, window.ViewModel.Hydraulics.Target!.Value.Id);
    }

    [AvaloniaFact]
    public void AServiceRouteIsDrawnWithItsHeightsSpreadAlongIt()
    {
        var window = Open(SheetKind.Plumbing);
        var services = window.ViewModel.Services;
        var view = View<ServicesPanel>(window, services);
        (services.StartHeight, services.EndHeight) = ("500", "400");

        Press(view, Strings.ServiceDraw);
        // Three points, with the middle one 1000 mm along a 4000 mm run.
        Draw(window, "0;0", "1000;0", "4000;0");

        var route = Assert.Single(window.ViewModel.Document.Plan.Services.Routes);
        // Heights are spread by distance along the route: 1000 of 4000 mm drops a quarter of 100
        // mm, giving 475.
        Assert.Equal([500m, 475m, 400m], route.Points.Select(point => point.Z));
        Assert.Contains(window.GetControl<CanvasControl>("Canvas").Scene!.Layers.SelectMany(layer => layer.Items), item => Equals(item.Tag, route.Id));

        // A row of the point list without its height is refused, and the route keeps its points.
        services.PointsText = "0; 0";
        Press(view, Strings.ServiceSavePoints);
        Assert.Equal(Strings.ServiceInvalid, services.Error);
        // The stored route is equal to the one before, points and all.
        Assert.Equal(route, Assert.Single(window.ViewModel.Document.Plan.Services.Routes));
    }

    [AvaloniaFact]
    public void TheOutletHeightOfASewerIsItsAxisLessHalfThePipe()
    {
        var window = Open(SheetKind.Plumbing);
        var services = window.ViewModel.Services;
        var outlet = services.OutletHeight;
        var view = View<OutletHeightPanel>(window, outlet);
        services.System = services.Systems.Single(system => system.Value == ServiceSystem.Sewer);
        // The axis height is 500 mm.
        outlet.AxisHeight = "500";

        // Without an inner diameter the conversion is refused.
        Press(view, Strings.OutletUseEnd);
        Assert.Equal(Strings.OutletInvalid, outlet.Error);

        outlet.InnerDiameter = "110";
        Press(view, Strings.OutletUseEnd);
        // 500 − 110 / 2 = 445, written into the end height field of the route form.
        Assert.Equal(Number(445), services.EndHeight);
        Assert.Null(outlet.Error);
    }

    [AvaloniaFact]
    public void HydraulicsFollowsTheSelectedRouteAndSuggestsTheSmallestPipeWithinTheVelocity()
    {
        var window = Open(SheetKind.Plumbing);
        var services = window.ViewModel.Services;
        // Two points, one per line, written as "x; y; z".
        services.PointsText = "0; 0; 500\n3000; 0; 500";
        Press(View<ServicesPanel>(window, services), Strings.ServiceSavePoints);
        var route = Assert.Single(window.ViewModel.Document.Plan.Services.Routes);
        var hydraulics = window.ViewModel.Hydraulics;
        var view = View<HydraulicsPanel>(window, hydraulics);

        Select(window, route.Id);
        // Selecting the route on the plan makes it the hydraulics target.
        Assert.Equal(route.Id.Value, hydraulics.Target!.Value.Id);
        (hydraulics.InnerDiameter, hydraulics.Roughness, hydraulics.Density, hydraulics.Viscosity, hydraulics.Source) =
            ("16", "0.0015", "1000", "1", "Manufacturer table");
        Press(view, Strings.WallApply);
        // With only these fields filled, apply is refused and nothing is stored on the route.
        Assert.Equal(Strings.HydraulicInvalid, hydraulics.Error);
        Assert.Null(Assert.Single(window.ViewModel.Document.Plan.Services.Routes).Hydraulics);

        // 12 l/min is 0.99 m/s in 16 mm, 0.64 m/s in 20 mm and 0.41 m/s in 25 mm.
        (hydraulics.Flow, hydraulics.MaximumVelocity, hydraulics.CriteriaSource, hydraulics.Candidates) = ("12", "0.5", "Design brief", "16; 20; 25");
        // Suggest takes the smallest candidate within 0.5 m/s: 16 and 20 mm are too fast, and 25
        // mm at 0.41 m/s fits.
        Press(view, Strings.HydraulicSuggest);
        Assert.Equal("25", hydraulics.InnerDiameter);
        Press(view, Strings.WallApply);
        // The suggested diameter is now stored with the route.
        Assert.Equal(25m, Assert.Single(window.ViewModel.Document.Plan.Services.Routes).Hydraulics!.InnerDiameterMillimetres);
    }
}
