/*
 * Drives the main window through a PlanWindow helper and checks sheets, floors, variants and view
 * settings by what the window and the canvas scene show afterwards. Each test builds a fresh
 * PlanWindow, and most draw the rectangle in Flat first. Tests then act through menus, buttons,
 * dialogs or the view model and assert on the view model, the document or counts of scene items. A
 * command that opens a dialog is started with PlanWindow.Run, answered with Answer while its task
 * is still pending, and only then awaited. Awaiting before answering would leave the dialog
 * waiting for an answer that never comes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;
using Xunit;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Tests.Plan;

/// <summary>Sheets, floors, variants and the view, driven through the main window.</summary>
public sealed class SheetTests
{
    /// <summary>
    /// Corners of a 4000 × 3000 rectangle. Drawing it gives the four walls that the floor test
    /// expects to find again.
    /// </summary>
    private static readonly Point[] Flat = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];

    /// <summary>
    /// Counts items of type T across every layer of the canvas scene, which must already exist as
    /// the null-forgiving operator assumes.
    /// </summary>
    private static int Count<T>(PlanWindow plan) => plan.Canvas.Scene!.Layers.SelectMany(layer => layer.Items).OfType<T>().Count();

    /// <summary>
    /// Renders a frame first so that visibility reflects the current sheet. It then finds the one
    /// ContentControl hosting the given part, and Single fails if there are none or several.
    /// </summary>
    private static bool Shows(PlanWindow plan, object part)
    {
        plan.Window.CaptureRenderedFrame();
        return plan.Window.GetLogicalDescendants().OfType<ContentControl>().Single(host => ReferenceEquals(host.Content, part))
            .IsEffectivelyVisible;
    }

    [AvaloniaFact]
    public void EachSheetShowsItsOwnPanels()
    {
        var plan = new PlanWindow();
        var tabs = plan.Window.GetControl<ListBox>("SheetTabs");
        // A new plan starts with fourteen sheets, and the survey sheet shows first with its tools
        // and underlay.
        Assert.Equal(14, tabs.ItemCount);
        Assert.True(Shows(plan, plan.Model.Tools) && Shows(plan, plan.Model.Underlay));
        // The tools part is drawn by a SurveyToolsView, reached through the presenter of the
        // control that hosts it.
        Assert.IsType<SurveyToolsView>(plan.Window.GetLogicalDescendants().OfType<ContentControl>()
            .Single(host => ReferenceEquals(host.Content, plan.Model.Tools)).Presenter!.Child);

        // Choosing the wall finish tab brings in the elevations and hides the survey sheet's
        // underlay.
        tabs.SelectedItem = plan.Model.Sheets.Single(sheet => sheet.Kind == SheetKind.WallFinish);
        Assert.True(Shows(plan, plan.Model.Elevations));
        Assert.False(Shows(plan, plan.Model.Underlay));

        // The estimate sheet shows the estimate and hides the survey tools.
        tabs.SelectedItem = plan.Model.Sheets.Single(sheet => sheet.Kind == SheetKind.Estimate);
        Assert.True(Shows(plan, plan.Model.Estimate));
        Assert.False(Shows(plan, plan.Model.Tools));
    }

    [AvaloniaFact]
    public async Task ACustomSheetIsAddedRenamedAndRemovedAndEachStepIsUndone()
    {
        var plan = new PlanWindow();
        var add = plan.Menu(Strings.MenuSheets, Strings.MenuAddSheet);
        var rename = plan.Menu(Strings.MenuSheets, Strings.MenuRenameSheet);
        // Undo is found as the menu item bound to the model's undo command, not by its caption.
        var undo = plan.Window.GetLogicalDescendants().OfType<MenuItem>().Single(item => item.Command == plan.Model.UndoCommand);
        // Rename is off while a built-in sheet is selected, and it turns on once the new custom
        // sheet is selected.
        Assert.False(rename.IsEnabled);

        // A blank name adds nothing.
        var adding = PlanWindow.Run(add);
        plan.Answer<TextInputDialog>("   ");
        await adding;
        Assert.Equal(14, plan.Model.Sheets.Count);
        // A refused name also leaves no undo step behind.
        Assert.False(plan.Model.CanUndo);

        adding = PlanWindow.Run(add);
        // Spaces around the name are trimmed, and the new sheet becomes the selected one.
        plan.Answer<TextInputDialog>(" Lighting layout ");
        await adding;
        Assert.Equal((SheetKind.Custom, "Lighting layout"), (plan.Model.SelectedSheet.Kind, plan.Model.SelectedSheet.Name));
        // Custom sheets come after the plan sheets, before the estimate and the journal.
        Assert.Equal(12, plan.Model.Sheets.IndexOf(plan.Model.SelectedSheet));
        Assert.True(rename.IsEnabled);

        var renaming = PlanWindow.Run(rename);
        plan.Answer<TextInputDialog>("Cables");
        await renaming;
        await PlanWindow.Run(plan.Menu(Strings.MenuSheets, Strings.MenuRemoveSheet));
        // Removing the selected custom sheet moves the selection back to the survey sheet.
        Assert.Equal(SheetKind.Survey, plan.Model.SelectedSheet.Kind);
        Assert.DoesNotContain(plan.Model.Sheets, sheet => sheet.Kind == SheetKind.Custom);

        // The three undo tasks are not awaited, so each undo must finish synchronously. Reading
        // the name after each one gives the rename, then the add, then no custom sheet, which is
        // written as an empty string.
        string[] names = [.. Enumerable.Range(0, 3).Select(_ =>
        {
            PlanWindow.Run(undo);
            return plan.Model.Sheets.SingleOrDefault(sheet => sheet.Kind == SheetKind.Custom)?.Name ?? "";
        })];
        Assert.Equal(["Cables", "Lighting layout", ""], names);
    }

    [AvaloniaFact]
    public void ThePlanToBeLeavesOutTheWallsToBeDemolished()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        // A partition at x 2000 splits the room. It is then found again as the only wall with both
        // ends on x 2000.
        plan.Model.Tools.AddWall(new Point(2000, 0), new Point(2000, 3000));
        var walls = plan.Model.Document.Walls;
        var partition = walls.Walls.Values.Single(wall => walls.PositionOf(wall.Start).X == 2000 && walls.PositionOf(wall.End).X == 2000);
        // The partition is marked demolished through EditWalls as one named edit.
        plan.Model.Document.EditWalls(walls => walls.UpdateWall(partition.Id, wall => wall with { Status = ElementStatus.Demolished }), "demolish");
        var toBe = plan.Menu(Strings.MenuView, Strings.MenuPlanToBe);
        // The number of wall items in the scene before the to-be view is switched on.
        var before = Count<WallItem>(plan);

        // A toggle menu item sets its own check, as a click does.
        toBe.SetCurrentValue(MenuItem.IsCheckedProperty, true);
        Assert.True(plan.Model.ShowPlanToBe);
        // The to-be view drops exactly the one demolished wall from the scene, and clearing the
        // check brings it back.
        Assert.Equal(before - 1, Count<WallItem>(plan));
        toBe.SetCurrentValue(MenuItem.IsCheckedProperty, false);
        Assert.Equal(before, Count<WallItem>(plan));
    }

    [AvaloniaFact]
    public void FloorsAndVariantsAreAddedSwitchedCopiedAndRemoved()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        // The floor picker is taken as the first combo box of the layout view, and the variant
        // picker as the last.
        var layout = plan.Window.GetLogicalDescendants().OfType<LayoutView>().Single();
        var floors = layout.GetLogicalDescendants().OfType<ComboBox>().First();
        var variants = layout.GetLogicalDescendants().OfType<ComboBox>().Last();
        var remove = plan.Find<Button>(Strings.RemoveVariant);

        // Adding a floor selects the new floor, which is empty, so the scene shows no walls. Going
        // back to the first floor shows its four walls again.
        PlanWindow.Run(plan.Find<Button>(Strings.AddFloor));
        Assert.Equal(2, floors.ItemCount);
        Assert.Equal(1, floors.SelectedIndex);
        Assert.Equal(0, Count<WallItem>(plan));
        floors.SelectedIndex = 0;
        Assert.Equal(4, Count<WallItem>(plan));

        // Remove stays off while the floor has only one variant.
        Assert.False(remove.IsEnabled);
        // Copying makes a second variant and selects it. A wall is then added to the copy, and its
        // wall count is kept for the last check.
        PlanWindow.Run(plan.Find<Button>(Strings.CopyVariant));
        Assert.Equal((2, 1), (variants.ItemCount, variants.SelectedIndex));
        plan.Model.Tools.AddWall(new Point(2000, 0), new Point(2000, 3000));
        var copied = plan.Model.Document.Walls.Walls.Count;
        variants.SelectedIndex = 0;
        // The original variant still has only the four walls of the rectangle.
        Assert.Equal(4, plan.Model.Document.Walls.Walls.Count);

        Assert.True(remove.IsEnabled);
        // Removing the selected original leaves the copy, whose walls become the document's.
        PlanWindow.Run(remove);
        Assert.Equal(1, variants.ItemCount);
        Assert.Equal(copied, plan.Model.Document.Walls.Walls.Count);
    }

    [AvaloniaFact]
    public async Task TheNorthTurnsTheArrowAndTheWayWindowsFace()
    {
        var plan = new PlanWindow();
        plan.Draw(Flat);
        // The top wall is the one with both ends on y 0.
        var top = plan.Model.Document.Walls.Walls.Values.Single(wall =>
            plan.Model.Document.Walls.PositionOf(wall.Start).Y == 0 && plan.Model.Document.Walls.PositionOf(wall.End).Y == 0);
        // A window is placed 2000 mm along the top wall. With the default north it faces north at
        // 0 degrees.
        plan.Model.Tools.AddOpening(top.Id, Length.Mm(2000), OpeningKind.Window);
        // Selecting the openings fills the opening properties that are read below.
        plan.Canvas.Selection.Replace(plan.Model.Plan.Openings.Items);
        Assert.Equal(string.Format(Strings.WindowFacing, Strings.CompassNorth, 0), plan.Model.OpeningProperties.Facing);
        Assert.Single(plan.Canvas.Overlays.OfType<NorthArrowOverlay>());
        var north = plan.Menu(Strings.MenuView, Strings.MenuNorth);

        var asking = PlanWindow.Run(north);
        // An answer of -90 is stored as -90 + 360 = 270, and the window then faces east at 90
        // degrees.
        plan.Answer<TextInputDialog>("-90");
        await asking;
        Assert.Equal(270, plan.Model.Layout.NorthAngle);
        Assert.Equal(string.Format(Strings.WindowFacing, Strings.CompassEast, 90), plan.Model.OpeningProperties.Facing);

        // An unreadable angle is refused with a message and changes nothing.
        asking = PlanWindow.Run(north);
        plan.Answer<TextInputDialog>("north-east");
        // The refusal opens a message dialog. Its one button must be pressed before the pending
        // command can finish.
        var message = plan.Dialog<MessageDialog>();
        Assert.Contains(string.Format(Strings.InvalidInput, "north-east"),
            message.GetLogicalDescendants().OfType<TextBlock>().Select(text => text.Text));
        PlanWindow.Run(message.GetLogicalDescendants().OfType<Button>().Single());
        await asking;
        // The stored angle stays at 270.
        Assert.Equal(270, plan.Model.Layout.NorthAngle);
    }

    [AvaloniaFact]
    public void TheDisplayUnitsChangeTheDimensionLabels()
    {
        var plan = new PlanWindow();
        // A dimension from 0 to 2500 is labelled 2500 in the default millimetres.
        plan.Model.Tools.AddDimension(new Point(0, 0), new Point(2500, 0), 500);
        string Label() => plan.Model.Plan.Dimensions.Items.OfType<DimensionItem>().Single().Label;
        Assert.Equal("2500", Label());

        // Centimetres divide by ten, so 2500 becomes 250.
        PlanWindow.Run(plan.Menu(Strings.MenuView, Strings.MenuUnits, Strings.UnitCentimetres));
        Assert.Equal("250", Label());
        PlanWindow.Run(plan.Menu(Strings.MenuView, Strings.MenuSecondaryUnits, Strings.UnitMillimetres));
        // A secondary unit adds the millimetre value in brackets, and choosing none drops it
        // again.
        Assert.Equal("250 (2500)", Label());
        PlanWindow.Run(plan.Menu(Strings.MenuView, Strings.MenuSecondaryUnits, Strings.UnitNone));
        Assert.Equal("250", Label());
    }

    [AvaloniaFact]
    public void TheViewFitsThePlanAndAProblemEscapeReturnsToSelectingAndTouchFollowsThePreference()
    {
        var plan = new PlanWindow();
        // A lone wall far from the origin, from x 20000 to 23000, which zoom extents must bring
        // fully into view.
        plan.Model.Tools.AddWall(new Point(20000, 0), new Point(23000, 0));
        PlanWindow.Run(plan.Menu(Strings.MenuView, Strings.MenuZoomExtents));
        Assert.True(plan.Shown.Contains(new Point(20000, 0)) && plan.Shown.Contains(new Point(23000, 0)));

        // Choosing a problem (an open wall end) centres the view on it.
        var line = plan.Model.Problems.Lines.First(entry => entry.Problem.Where.X == 20000);
        plan.Model.Problems.ShowCommand.Execute(line);
        Assert.Equal(20000, plan.Shown.Center.X, 1);

        // Picking the wall tool makes it the canvas tool. Escape then returns both the model and
        // the canvas to selecting.
        PlanWindow.Run(plan.Find<Button>(Strings.ToolWall));
        Assert.Same(plan.Model.Tools.ActiveTool, plan.Canvas.Tool);
        plan.Window.KeyPress(Key.Escape, RawInputModifiers.None, PhysicalKey.Escape, null);
        Assert.True(plan.Model.Tools.IsSelectToolActive);
        Assert.IsType<SelectTool>(plan.Canvas.Tool);

        // Touch navigation follows the preference.
        plan.Model.Preferences.TouchNavigation = !plan.Canvas.TouchNavigationEnabled;
        Assert.Equal(plan.Model.Preferences.TouchNavigation, plan.Canvas.TouchNavigationEnabled);
    }

    [AvaloniaFact]
    public void ANarrowWindowClosesTheInspectorWithoutForgettingTheUsersChoice()
    {
        var plan = new PlanWindow();
        // At 1000 wide the inspector is hidden, though the stored preference still has it open. At
        // 1440 it shows again.
        plan.Window.Width = 1000;
        plan.Window.CaptureRenderedFrame();
        Assert.False(plan.Model.ShowsInspector);
        Assert.True(plan.Model.Preferences.Configuration.InspectorOpen);
        plan.Window.Width = 1440;
        plan.Window.CaptureRenderedFrame();
        Assert.True(plan.Model.ShowsInspector);

        // The user's own choice is kept, and widening never reopens what the user closed.
        plan.Menu(Strings.MenuView, Strings.WorkspaceProperties).SetCurrentValue(MenuItem.IsCheckedProperty, false);
        plan.Window.Width = 1000;
        plan.Window.CaptureRenderedFrame();
        plan.Window.Width = 1440;
        plan.Window.CaptureRenderedFrame();
        Assert.False(plan.Model.IsInspectorOpen);
        // A new window on the same paths root reads the closed inspector back from the stored
        // configuration.
        Assert.False(new PlanWindow(plan.Paths.Root).Model.IsInspectorOpen);
    }
}
