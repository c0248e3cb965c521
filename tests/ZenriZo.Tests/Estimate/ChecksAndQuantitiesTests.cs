/*
 * Exercises the problem list, the check-settings panel, the rooms schedule and the wall quantity
 * sheets through the main window opened by EstimateDesk. Walls are added directly through the
 * tools view-model, and the window is settled so that problems and schedules are rebuilt before
 * they are read. The assertions compare the visible text blocks of each view in visual order, so
 * the order and the blank entries matter.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Model;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Estimate;

/// <summary>The project checks, their settings, the room schedule and the wall quantities.</summary>
public sealed class ChecksAndQuantitiesTests
{
    /// <summary>
    /// All expected strings are formatted with the culture the views use.
    /// </summary>
    private static readonly CultureInfo Culture = CultureInfo.CurrentCulture;

    [AvaloniaFact]
    public void ChoosingAProblemBringsItsPlaceIntoView()
    {
        var window = EstimateDesk.Open();
        // A single 12 m wall has two open ends and so yields one notice for each.
        window.ViewModel.Tools.AddWall(new Point(0, 0), new Point(12000, 0));
        EstimateDesk.Settle(window);

        var view = EstimateDesk.View<ProblemsView>(window);
        // The count heading comes first, then an icon and a message for each problem.
        Assert.Equal([string.Format(Culture, Strings.ProblemsCount, 2), "ℹ", Strings.ProblemOpenWallEnd, "ℹ", Strings.ProblemOpenWallEnd],
            EstimateDesk.Texts(view));
        // Picks the button of the problem located at the far end, at x = 12000.
        var farEnd = view.GetVisualDescendants().OfType<Button>()
            .Single(button => ((ProblemLine)button.DataContext!).Problem.Where.X == 12000);
        farEnd.Command!.Execute(farEnd.CommandParameter);

        var seen = window.GetControl<CanvasControl>("Canvas").Viewport.VisibleWorld;
        Assert.Equal(12000, seen.Center.X, 1);
        Assert.Equal(0, seen.Center.Y, 1);
        // The view is centred on the far end and the origin lies outside it, so the visible width
        // is under 24 m.
        Assert.False(seen.Contains(new Point(0, 0)));
    }

    [AvaloniaFact]
    public void ARuleSwitchedOffInTheSettingsLeavesTheProblemsAndAnUnreadableLimitChangesNothing()
    {
        var window = EstimateDesk.Open();
        // A lone 3 m wall gives two open-end problems.
        window.ViewModel.Tools.AddWall(new Point(0, 0), new Point(3000, 0));
        EstimateDesk.Settle(window);
        var panel = EstimateDesk.View<CheckSettingsPanel>(window);
        // Opening the sections brings the panel's fields into view before they are used.
        foreach (var expander in panel.GetLogicalDescendants().OfType<Expander>()) expander.IsExpanded = true;
        EstimateDesk.Settle(window);

        var rule = window.ViewModel.CheckSettings.Rules.Single(choice => choice.Value == ProblemKind.OpenWallEnd);
        // The first combo box is the rule picker; it is set to the open-wall-end rule.
        panel.GetLogicalDescendants().OfType<ComboBox>().First().SelectedItem = rule;
        panel.GetLogicalDescendants().OfType<CheckBox>().Single(box => Equals(box.Content, Strings.RulesEnabled)).IsChecked = false;
        panel.GetLogicalDescendants().OfType<Button>().Single(button => Equals(button.Content, Strings.RulesApply)).Command!.Execute(null);
        EstimateDesk.Settle(window);

        // With that rule off, the list is empty and the heading counts one disabled rule.
        Assert.Empty(window.ViewModel.Problems.Lines);
        Assert.Equal(Strings.ProblemsNone + string.Format(Culture, Strings.RulesDisabledHeading, 1), window.ViewModel.Problems.Heading);
        // The disabled rule's label is listed in the panel.
        Assert.Contains(rule.Label, EstimateDesk.Texts(panel));

        // A kitchen check whose limit is not a number is refused, and the settings stay as they were.
        var settings = window.ViewModel.Document.Plan.CheckSettings;
        var checks = window.ViewModel.CheckSettings;
        checks.MinimumLeg = "four feet";
        checks.ApplyKitchenCommand.Execute(null);
        EstimateDesk.Settle(window);
        Assert.Equal(Strings.RulesInvalid, checks.Error);
        Assert.Contains(Strings.RulesInvalid, EstimateDesk.Texts(panel));
        // The same settings instance shows that no edit was made.
        Assert.Same(settings, window.ViewModel.Document.Plan.CheckSettings);

        // Undo reverts the rule change, so both open-end problems come back.
        window.ViewModel.UndoCommand.Execute(null);
        Assert.Equal(2, window.ViewModel.Problems.Lines.Count);

        // A limit typed for a saved kitchen stays in its field while another rule is applied.
        checks.MinimumLeg = "0";
        checks.ApplyKitchenCommand.Execute(null);
        checks.MinimumLeg = "1200";
        panel.GetLogicalDescendants().OfType<Button>().Single(button => Equals(button.Content, Strings.RulesApply)).Command!.Execute(null);
        EstimateDesk.Settle(window);
        // Another rule's apply did change the settings.
        Assert.NotSame(settings, window.ViewModel.Document.Plan.CheckSettings);
        // The text typed into the kitchen field stays there after the other apply.
        Assert.Equal("1200", checks.MinimumLeg);
    }

    [AvaloniaFact]
    public void TheRoomsSheetListsTheRoomWithItsAreaAndTheTotals()
    {
        var window = EstimateDesk.Open();
        // A 5 × 3 m room measured along the wall centre lines.
        EstimateDesk.DrawRoom(window.ViewModel, 5000, 3000);
        EstimateDesk.Show(window, SheetKind.Rooms);

        var wall = window.ViewModel.Tools.SelectedThickness.Thickness.Millimetres;
        // With 100 mm walls, for example, this is 4.9 × 2.9 = 14.21 m², shown with two decimals.
        var area = ((5000 - wall) * (3000 - wall) / 1_000_000m).ToString("0.00", Culture);
        var room = window.ViewModel.Document.Plan.Rooms.Values.Single();
        // The expected texts are the title, the row number, the room name and its area, then the
        // totals joined to the untyped-rooms note by a newline.
        Assert.Equal([Strings.ExplicationTitle, "1", RoomPropertiesViewModel.DisplayName(room), area,
                string.Format(Culture, Strings.ExplicationTotals, Strings.ExplicationLivingUnknown, area, area)
                + Environment.NewLine + string.Format(Culture, Strings.ExplicationUntypedRooms, 1)],
            EstimateDesk.Texts(EstimateDesk.View<ExplicationView>(window)));
    }

    [AvaloniaFact]
    public void TheDemolitionSheetCountsTheWallsMarkedForDemolition()
    {
        var window = EstimateDesk.Open();
        window.ViewModel.Tools.AddWall(new Point(0, 0), new Point(3000, 0));
        EstimateDesk.Settle(window);
        var canvas = window.GetControl<CanvasControl>("Canvas");
        // Selects every wall item on the plan, here the single wall.
        canvas.Selection.Replace(window.ViewModel.Plan.SelectableItems.Where(item => item.Tag is WallId));
        var properties = window.ViewModel.Properties;
        // Setting the status through the properties marks the selected wall as demolished.
        properties.Status = properties.Statuses.Single(status => status.Value == ElementStatus.Demolished);
        EstimateDesk.Show(window, SheetKind.Demolition);

        // 3 m by the 2.7 m ceiling: 8.1 m² of wall, times its thickness and its material's density.
        var tools = window.ViewModel.Tools;
        // 8.1 m² times the thickness in metres gives the volume; 100 mm would give 0.81 m³.
        var cubicMetres = 8.1m * tools.SelectedThickness.Thickness.Millimetres / 1000;
        // The density is looked up for the selected material, and the division by 1000 gives the
        // tonnes figure the line shows.
        var tonnes = cubicMetres * WallQuantities.Densities[tools.SelectedMaterial.Material] / 1000;
        Assert.Equal([Strings.QuantitiesDemolition, string.Format(Culture, Strings.QuantityLine, tools.SelectedMaterial.Label,
                8.1m.ToString("0.00", Culture), cubicMetres.ToString("0.00", Culture), tonnes.ToString("0.00", Culture)), ""],
            EstimateDesk.Texts(EstimateDesk.View<WallQuantitiesView>(window)));

        // The demolished wall is not counted on the partitions sheet, which shows its empty
        // message instead.
        EstimateDesk.Show(window, SheetKind.Partitions);
        Assert.Equal([Strings.QuantitiesPartitions, Strings.QuantitiesNoPartitions, ""],
            EstimateDesk.Texts(EstimateDesk.View<WallQuantitiesView>(window)));
    }
}
