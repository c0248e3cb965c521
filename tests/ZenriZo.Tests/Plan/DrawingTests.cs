/*
 * Drives the plan editor headlessly through its real controls and view models: tool buttons, combo
 * boxes in the survey tools panel, clicks and drags in plan coordinates, typed text, keys, dialogs
 * and menus. Each test then checks the resulting document, undo, scene items or visible area. Most
 * tests use a PlanWindow that bundles a window, its view model and canvas; its Draw, Click, Drag,
 * Answer, Dialog and Run members supply the input. Small helpers read node positions as doubles,
 * find the one wall passing through a point, and pick a tool combo box by the list it is bound to.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using ForgeCanvas.Scene;
using SkiaSharp;
using Xunit;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Tests.Plan;

/// <summary>Drawing and editing the plan on the canvas, through the tool panel and the canvas.</summary>
public sealed class DrawingTests
{
    /// <summary>
    /// Corners in millimetres of a 4000 by 3000 rectangle starting at the origin. The tests expect
    /// Draw to turn it into four walls.
    /// </summary>
    private static readonly Point[] Flat = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];

    /// <summary>
    /// Both coordinates are converted to double so the tuples compare directly with the double
    /// literals used in the asserts.
    /// </summary>
    private static (double X, double Y) At(WallGraph walls, NodeId node) =>
        ((double)walls.PositionOf(node).X, (double)walls.PositionOf(node).Y);

    /// <summary>
    /// Finds the one wall whose segment contains (x, y). The cross product of the wall direction
    /// and the vector to the point must be near zero, and the point must lie inside the wall's
    /// bounding box. For example, (1500, 0) on Flat matches only the wall from (0,0) to (4000,0). A
    /// corner point such as (0, 0) lies on two walls, so Single would throw there.
    /// </summary>
    private static Wall WallAt(PlanWindow plan, double x, double y) => plan.Model.Document.Walls.Walls.Values.Single(wall =>
        At(plan.Model.Document.Walls, wall.Start) is var a
        && At(plan.Model.Document.Walls, wall.End) is var b
        && Math.Abs((b.X - a.X) * (y - a.Y) - (b.Y - a.Y) * (x - a.X)) < 1e-6
        && x >= Math.Min(a.X, b.X) && x <= Math.Max(a.X, b.X) && y >= Math.Min(a.Y, b.Y) && y <= Math.Max(a.Y, b.Y));

    /// <summary>
    /// Comparing ItemsSource by reference tells the panel's combo boxes apart without depending on
    /// their order or labels.
    /// </summary>
    private static ComboBox ToolChoice(PlanWindow plan, object items) => plan.Window.GetLogicalDescendants().OfType<SurveyToolsView>()
        .Single().GetLogicalDescendants().OfType<ComboBox>().Single(box => ReferenceEquals(box.ItemsSource, items));

    private static void Key(PlanWindow plan, Key key) => plan.Window.KeyPress(key, RawInputModifiers.None, PhysicalKey.None, null);

    [AvaloniaFact]
    public void WallsAreDrawnByClicksAndTypedCoordinatesInTheChosenThicknessAndMaterial()
    {
        var plan = new PlanWindow();
        PlanWindow.Run(plan.Find<Button>(Strings.ToolWall));
        // The final assert shows that entry 4 of the thickness list is 150 mm.
        ToolChoice(plan, plan.Model.Tools.Thicknesses).SelectedIndex = 4;
        ToolChoice(plan, plan.Model.Tools.Materials).SelectedItem = plan.Model.Tools.Materials.Single(m => m.Material == WallMaterial.Brick);
        Assert.Equal(Strings.PromptWallFirst, plan.Canvas.Prompt);

        // Two clicks make the first wall. The typed "@0;2000" is taken relative to the last point,
        // so the second wall runs from (3000,0) to (3000,2000).
        plan.Click(0, 0);
        plan.Click(3000, 0);
        plan.Window.KeyTextInput("@0;2000");
        Key(plan, Avalonia.Input.Key.Enter);
        var walls = plan.Model.Document.Walls;
        Assert.Equal(2, walls.Walls.Count);
        // (3000, 1000) is the midpoint of the typed wall and lies on no other wall.
        var typed = WallAt(plan, 3000, 1000);
        Assert.Equal(((3000d, 0d), (3000d, 2000d)), (At(walls, typed.Start), At(walls, typed.End)));
        Assert.All(walls.Walls.Values, wall => Assert.Equal((Length.Mm(150), WallMaterial.Brick), (wall.Thickness, wall.Material)));

        // What cannot be read is said on the prompt line, and nothing is drawn.
        plan.Window.KeyTextInput("3000;;x");
        Key(plan, Avalonia.Input.Key.Enter);
        // StartsWith is used because the prompt may carry more text after the error message.
        Assert.StartsWith(string.Format(Strings.InvalidInput, "3000;;x"), plan.Canvas.Prompt);
        Assert.Equal(2, plan.Model.Document.Walls.Walls.Count);

        // A single undo leaves one wall, which shows that the rejected input added no undo step.
        plan.Model.UndoCommand.Execute(null);
        Assert.Single(plan.Model.Document.Walls.Walls);
    }

    [AvaloniaFact]
    public void OpeningsArePlacedOnTheWallClickedWithTheSizesOfTheirKind()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        PlanWindow.Run(plan.Find<Button>(Strings.ToolWindow));
        // One click lands on the wall at y=0 and the other on the wall at x=0. Each opening takes
        // its kind's default sizes: 1200 by 1500 with an 850 sill for a window, and 800 by 2100
        // for a door.
        plan.Click(1500, 0);
        PlanWindow.Run(plan.Find<Button>(Strings.ToolDoor));
        plan.Click(0, 2000);

        var openings = plan.Model.Document.Walls.Openings.Values;
        var window = openings.Single(opening => opening.Kind == OpeningKind.Window);
        Assert.Equal((WallAt(plan, 1500, 0).Id, Length.Mm(1200), Length.Mm(1500), Length.Mm(850)),
            (window.Wall, window.Width, window.Height, window.SillHeight));
        var door = openings.Single(opening => opening.Kind == OpeningKind.Door);
        Assert.Equal((WallAt(plan, 0, 2000).Id, Length.Mm(800), Length.Mm(2100)), (door.Wall, door.Width, door.Height));
        // The displayed plan layer has to show both openings too, not only the document.
        Assert.Equal(2, plan.Model.Plan.Openings.Items.Count());
    }

    [AvaloniaFact]
    public async Task ARoomTypedByItsSidesIsPlacedRightOfThePlanAndFittedIntoView()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        // The view starts zoomed on one small corner, so the final check proves the view was
        // fitted again.
        plan.Canvas.Viewport.Fit(new ForgeCanvas.Geometry.Aabb(0, 0, 1000, 1000), 0);
        // The room command stays pending while its dialog is open, so its task is kept here and
        // awaited after the dialog is confirmed.
        var adding = PlanWindow.Run(plan.Find<Button>(Strings.ToolRoom));
        var dialog = plan.Dialog<RoomInputDialog>();
        var sides = dialog.GetLogicalDescendants().OfType<TextBox>().First();
        var create = dialog.GetLogicalDescendants().OfType<Button>().Single(button => button.IsDefault);

        // An unreadable side is named in the dialog, which cannot create the room.
        sides.Text = "3000 two metres";
        // Running the queued dispatcher jobs lets the dialog's validation update before it is
        // inspected.
        Dispatcher.UIThread.RunJobs();
        Assert.Contains(Strings.RoomInvalid, dialog.GetLogicalDescendants().OfType<TextBlock>().Select(text => text.Text));
        Assert.False(create.IsEnabled);

        sides.Text = "3000 2000";
        PlanWindow.Run(create);
        await adding;
        var walls = plan.Model.Document.Walls;
        // The flat's four walls plus four for the 3000 by 2000 room. The room is placed 1000 right
        // of the plan's edge at 4000, so it spans x 5000 to 8000 and y 0 to 2000.
        Assert.Equal(8, walls.Walls.Count);
        Assert.Equal(2, plan.Model.Document.Plan.Rooms.Count);
        var added = walls.Nodes.Values.Where(node => node.Position.X > 4000).Select(node => ((double)node.Position.X, (double)node.Position.Y));
        Assert.Equal([(5000d, 0d), (5000d, 2000d), (8000d, 0d), (8000d, 2000d)], added.Order());
        Assert.True(plan.Shown.Contains(new Point(0, 0)) && plan.Shown.Contains(new Point(8000, 3000)));
    }

    [AvaloniaFact]
    public void DimensionsArePlacedFreelyAndAlongTheSelectedOrAllWalls()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        PlanWindow.Run(plan.Find<Button>(Strings.ToolDimension));
        // The first two clicks fix the measured points 2000 apart, and the third sets the offset,
        // 500 from their line.
        plan.Click(1000, -1500);
        plan.Click(3000, -1500);
        plan.Click(3000, -2000);
        var free = Assert.IsType<FreeDimension>(Assert.Single(plan.Model.Document.Plan.Dimensions.Values));
        Assert.Equal((2000d, 500d), ((double)free.From.DistanceTo(free.To).Millimetres, Math.Abs((double)free.Offset.Millimetres)));

        // Escape leaves the dimension tool, so the next click selects the wall at y=0.
        Key(plan, Avalonia.Input.Key.Escape);
        plan.Click(2000, 0);
        PlanWindow.Run(plan.Find<Button>(Strings.ToolAutoDimensions));
        // With one wall selected, auto dimensions covers only that wall. With the selection
        // cleared, the second run covers all four walls.
        Assert.Equal([WallAt(plan, 2000, 0).Id], plan.Model.Document.Plan.Dimensions.Values.OfType<WallDimension>().Select(d => d.Wall));
        plan.Canvas.Selection.Clear();
        PlanWindow.Run(plan.Find<Button>(Strings.ToolAutoDimensions));
        Assert.Equal(4, plan.Model.Document.Plan.Dimensions.Values.OfType<WallDimension>().Select(d => d.Wall).Distinct().Count());
        // Five items are one free dimension plus four wall dimensions, so the second run did not
        // add another dimension to the first wall.
        Assert.Equal(5, plan.Model.Plan.Dimensions.Items.Count());
    }

    [AvaloniaFact]
    public void ObjectsOfTheChosenKindAndHeightMarksArePutWhereClicked()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        // The kind must be chosen in the panel before the tool is activated, since the placement
        // is checked as an electrical panel.
        ToolChoice(plan, plan.Model.Tools.ObjectKinds).SelectedItem =
            plan.Model.Tools.ObjectKinds.Single(kind => kind.Value == PlanObjectKind.ElectricalPanel);
        PlanWindow.Run(plan.Find<Button>(Strings.ToolPlaceObject));
        plan.Click(2000, 1500);
        PlanWindow.Run(plan.Find<Button>(Strings.ToolHeightMark));
        plan.Click(1000, 1000);

        var panel = Assert.Single(plan.Model.Document.Plan.Objects.Values);
        Assert.Equal((PlanObjectKind.ElectricalPanel, PlanPoint.Mm(2000, 1500)), (panel.Kind, panel.Position));
        Assert.Equal(PlanPoint.Mm(1000, 1000), Assert.Single(plan.Model.Document.Plan.HeightMarks.Values).Position);
        Assert.Single(plan.Model.Plan.Objects.Items);
        Assert.Single(plan.Model.Plan.HeightMarks.Items);
    }

    [AvaloniaFact]
    public async Task ANoteWithALeaderBelongsToTheCustomSheetItWasWrittenOn()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        // AddSheetCommand asks for the sheet name in a TextInputDialog, which Answer fills while
        // the command waits.
        var adding = plan.Model.AddSheetCommand.ExecuteAsync(null);
        plan.Answer<TextInputDialog>("Sockets");
        await adding;
        PlanWindow.Run(plan.Find<Button>(Strings.ToolNote));
        // The first click sets the leader's target and the second its shelf, and the note text is
        // asked for afterwards.
        plan.Click(1000, 1000);
        plan.Click(2000, 0);
        plan.Answer<TextInputDialog>("Socket at 300 ");

        var note = Assert.Single(plan.Model.Document.Plan.Notes.Values);
        // The trailing space is trimmed, and the note belongs to the new custom sheet.
        Assert.Equal(("Socket at 300", plan.Model.SelectedSheet.Custom), (note.Text, note.Sheet));
        Assert.Equal((PlanPoint.Mm(1000, 1000), PlanPoint.Mm(2000, 0)), (note.Target, note.Shelf));
        Assert.Single(plan.Model.Plan.Notes.Items);
        // Switching back to the first sheet hides the note, because notes are shown only on their
        // own sheet.
        plan.Model.SelectedSheet = plan.Model.Sheets[0];
        Assert.Empty(plan.Model.Plan.Notes.Items);
    }

    [AvaloniaFact]
    public void AWallIsSelectedMovedGripEditedAndDeleted()
    {
        var plan = new PlanWindow();
        // The wall is added straight through the tool model from (0,0) to (3000,0), without
        // clicking a tool first.
        plan.Model.Tools.AddWall(new Point(0, 0), new Point(3000, 0));
        plan.Click(1500, 0);
        Assert.True(plan.Model.Properties.HasSelection);

        // Dragging from the middle moves the whole wall 1000 down. The next drag starts on the end
        // at (3000,1000) and moves only that end.
        plan.Drag(new Point(1500, 0), new Point(1500, 1000));
        var walls = plan.Model.Document.Walls;
        var wall = Assert.Single(walls.Walls.Values);
        Assert.Equal(((0d, 1000d), (3000d, 1000d)), (At(walls, wall.Start), At(walls, wall.End)));

        plan.Drag(new Point(3000, 1000), new Point(4000, 1000));
        walls = plan.Model.Document.Walls;
        Assert.Equal((4000d, 1000d), At(walls, walls.Walls.Values.Single().End));

        PlanWindow.Run(plan.Menu(Strings.MenuEdit, Strings.MenuDelete));
        Assert.Empty(plan.Model.Document.Walls.Walls);
        Assert.False(plan.Model.HasSelection);
        plan.Model.UndoCommand.Execute(null);
        Assert.Single(plan.Model.Document.Walls.Walls);
    }

    [AvaloniaFact]
    public async Task AnUnderlayIsLoadedCalibratedShownLighterDarkerAndRemoved()
    {
        // A blank 200 by 100 pixel PNG that the scripted shell returns when an image is picked.
        var image = Path.Combine(Directory.CreateTempSubdirectory("zenrizo-underlay-").FullName, "plan.png");
        using (var bitmap = new SKBitmap(200, 100))
        using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            File.WriteAllBytes(image, data.ToArray());
        var (shell, script) = ScriptedShell.Create();
        script.Answers[nameof(IShell.PickImage)] = image;
        var model = new MainWindowViewModel(shell, new AppPaths(Directory.CreateTempSubdirectory("zenrizo-plan-").FullName));
        Underlay Underlay() => model.Document.Project.Floor(model.Document.Floor).Underlay!;

        await model.Underlay.LoadCommand.ExecuteAsync(null);
        Assert.True(model.Underlay.HasUnderlay);
        // Loading switches straight to the calibration tool, ready to measure two points on the
        // image.
        Assert.IsType<CalibrationTool>(model.Tools.ActiveTool);
        Assert.Equal(12000, Underlay().BottomRight.X, 6);

        // Two points 3000 apart on the image are really 6000 apart: the image doubles.
        script.Answers[nameof(IShell.AskText)] = "0";
        // Zero is rejected as a distance and reported through the shell's errors. The image stays
        // at 12000 wide, as the next step shows.
        await model.Underlay.Calibrate(new Point(0, 0), new Point(3000, 0));
        Assert.Equal([string.Format(Strings.InvalidInput, "0")], script.Errors);
        script.Answers[nameof(IShell.AskText)] = "6000";
        await model.Underlay.Calibrate(new Point(0, 0), new Point(3000, 0));
        Assert.Null(model.Tools.ActiveTool);
        // The ratio 6000 / 3000 doubles the scale, so 12000 by 6000 becomes 24000 by 12000. The
        // scene's image item must take the same bounds.
        Assert.Equal((24000, 12000), (Underlay().BottomRight.X, Underlay().BottomRight.Y));
        Assert.Equal(new Rect(0, 0, 24000, 12000), Assert.IsType<ImageItem>(Assert.Single(model.Plan.Scene.Layers.SelectMany(layer => layer.Items).OfType<ImageItem>())).Bounds.ToRect());

        // The values imply steps of 0.15 from 0.5: one lighter gives 0.35, and two darker then
        // give 0.65.
        model.Underlay.LighterCommand.Execute(null);
        Assert.Equal(0.35, Underlay().Opacity, 6);
        model.Underlay.DarkerCommand.Execute(null);
        model.Underlay.DarkerCommand.Execute(null);
        Assert.Equal(0.65, Underlay().Opacity, 6);
        model.Underlay.ToggleCommand.Execute(null);
        Assert.False(Underlay().IsVisible);
        model.Underlay.RemoveCommand.Execute(null);
        Assert.False(model.Underlay.HasUnderlay);
    }

    [AvaloniaFact]
    public void TheWallFinishSheetShowsEachWallsElevationAndLeavingItBringsTheRoomIntoView()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        plan.Model.SelectedSheet = plan.Model.Sheets.Single(sheet => sheet.Kind == SheetKind.WallFinish);
        plan.Window.CaptureRenderedFrame();
        var view = plan.Window.GetLogicalDescendants().OfType<ElevationView>().Single();
        var walls = view.GetLogicalDescendants().OfType<ComboBox>().Single();

        // Ticking the box switches the canvas to elevation mode, which shows a single
        // ElevationItem for the chosen wall.
        view.GetLogicalDescendants().OfType<CheckBox>().Single().IsChecked = true;
        Assert.True(plan.Model.IsElevationView);
        Assert.Equal(4, walls.ItemCount);
        var first = Assert.IsType<ElevationItem>(Assert.Single(plan.Canvas.Scene!.Layers.SelectMany(layer => layer.Items)));
        // Index 2 is wall number 3, and choosing it replaces the scene item with a new one.
        walls.SelectedIndex = 2;
        Assert.Equal(3, plan.Model.Elevations.Selected.Number);
        Assert.NotSame(first, Assert.IsType<ElevationItem>(Assert.Single(plan.Canvas.Scene.Layers.SelectMany(layer => layer.Items))));

        plan.Model.SelectedSheet = plan.Model.Sheets.Single(sheet => sheet.Kind == SheetKind.Rooms);
        Assert.True(plan.Model.RoomProperties.HasSelection);
        // Leaving the wall finish sheet for the rooms sheet selects a room and centres the view on
        // the flat's middle, (2000, 1500).
        Assert.Equal(2000, plan.Shown.Center.X, 0);
        Assert.Equal(1500, plan.Shown.Center.Y, 0);
    }
}
