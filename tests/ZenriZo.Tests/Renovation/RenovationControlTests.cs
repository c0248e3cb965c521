/*
 * Exercises the Control sheet of the main window through its RenovationControlPanel as a user
 * would, using the ControlSheet helpers. After each step it checks the project's control record.
 * Each entry kind is chosen in the kind picker before its fields are typed and its row is added or
 * saved. The tests cover summary totals, the standard task sequence and date alignment, importing
 * the estimate once, journal points placed on the plan, and photos attached through
 * AnsweringShell. They also cover revisions that restore the plan, and invalid input that leaves
 * the same project object in place.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ForgeCanvas.Scene;
using SkiaSharp;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Renovation;

/// <summary>The Control sheet: the register, the schedule, the estimate import, journal points and photos, revisions.</summary>
public sealed class RenovationControlTests
{
    private static readonly Point[] Corners = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];

    private static void DrawRoom(SurveyToolsViewModel tools)
    {
        // Each wall runs from one corner to the next, and the modulo closes the last corner back
        // to the first.
        for (var i = 0; i < Corners.Length; i++)
            tools.AddWall(Corners[i], Corners[(i + 1) % Corners.Length]);
    }

    [AvaloniaFact]
    public void BudgetLinesAndExpensesEnteredOnTheSheetAddUpInItsSummary()
    {
        var window = ControlSheet.Open(SheetKind.Control);
        var panel = window.Find<RenovationControlPanel>(_ => true);
        var control = window.ViewModel.Renovation;

        panel.Pick(control.Kinds, ControlEntryKind.Budget);
        panel.Click(Strings.ControlNew);
        panel.Type(Strings.AccessName, "Tiles");
        panel.Type(Strings.ControlQuantity, "3");
        panel.Type(Strings.ControlUnitPrice, "1500");
        panel.Click(Strings.ControlAddRow);
        var budget = Assert.Single(window.ViewModel.Document.Project.Control.Budget);
        // Quantity 3 × unit price 1500 gives the planned cost of 4500.
        Assert.Equal(4500m, budget.PlannedCost);

        panel.Pick(control.Kinds, ControlEntryKind.Expense);
        panel.Type(Strings.AccessName, "Tiles, first half");
        panel.Type(Strings.ControlAmount, "1000");
        // The expense is tied to the budget line by picking that line's id.
        panel.Pick(control.Budgets, budget.Id);
        panel.Click(Strings.ControlAddRow);

        var record = window.ViewModel.Document.Project.Control;
        Assert.Equal(1000m, record.SpentOn(budget.Id));
        // The summary reads planned 4500, spent 1000 and left 3500, with zero in its last two
        // places. It is found as the text block drawn at size 16.
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.ControlSummary, 4500m, 1000m, 3500m, 0m, 0),
            panel.Find<TextBlock>(text => text.FontSize == 16).Text);
        // After it is added, the new expense is the selected row.
        Assert.Equal("Tiles, first half", Assert.IsType<ControlRow>(panel.Find<ListBox>(_ => true).SelectedItem).Name);

        // Removing the budget line keeps the expense, which no longer names it.
        panel.Pick(control.Kinds, ControlEntryKind.Budget);
        // The only budget line is the first row once the budget kind is picked.
        panel.Find<ListBox>(_ => true).SelectedIndex = 0;
        panel.Click(Strings.ControlRemove);
        record = window.ViewModel.Document.Project.Control;
        Assert.Empty(record.Budget);
        // The expense keeps no link to the removed line, and the total spent stays at 1000.
        Assert.Null(Assert.Single(record.Expenses).Budget);
        Assert.Equal(1000m, record.Spent);
    }

    [AvaloniaFact]
    public void TheStandardSequenceIsChainedAndAlignedAfterAStageGrows()
    {
        var window = ControlSheet.Open(SheetKind.Control);
        var panel = window.Find<RenovationControlPanel>(_ => true);
        var control = window.ViewModel.Renovation;

        panel.Click(Strings.ControlAddSequence);
        // The standard sequence has nine stages, and each one has a row in the Gantt list.
        Assert.Equal(9, control.Gantt.Count);
        Assert.Equal(9, panel.Find<ItemsControl>(list => list.Name == "GanttList").ItemCount);

        // The first stage takes three days: the second now starts before the first is done.
        panel.Find<ListBox>(_ => true).SelectedIndex = 0;
        panel.Type(Strings.ControlDays, "3");
        panel.Click(Strings.ControlSaveRow);
        var tasks = window.ViewModel.Document.Project.Control.Tasks;
        // The warning is the second task's name followed by the dependency text naming the first
        // task's ready date.
        Assert.Contains(tasks[1].Name + ": " + string.Format(CultureInfo.CurrentCulture, Strings.ControlDependencyWarning,
            RenovationControlViewModel.FormatDate(tasks[0].Ready)), control.Warnings);

        // Aligning starts each task on its predecessor's ready date, which clears the warnings.
        panel.Click(Strings.ControlAlignDates);
        tasks = window.ViewModel.Document.Project.Control.Tasks;
        for (var i = 1; i < tasks.Length; i++)
            Assert.Equal(tasks[i - 1].Ready, tasks[i].Start);
        Assert.Empty(control.Warnings);
        // Because each start equals the previous ready date, the ten days are the summed lengths
        // of the first eight stages after the change.
        Assert.Equal(tasks[0].Start.AddDays(10), tasks[^1].Start);
    }

    [AvaloniaFact]
    public void TheEstimateOfADrawnRoomBecomesTheBudgetOnce()
    {
        var window = ControlSheet.Open(SheetKind.Control);
        // The room is drawn first, so the import and the estimate computed here see the same
        // project.
        DrawRoom(window.ViewModel.Tools);
        var project = window.ViewModel.Document.Project;
        var estimate = ZenriZo.Domain.Estimating.Estimate.Of(project, CatalogFile.BuiltIn(), project.Estimate);
        var panel = window.Find<RenovationControlPanel>(_ => true);

        panel.Click(Strings.ControlImportEstimate);
        var budget = window.ViewModel.Document.Project.Control.Budget;
        // Labour lines follow, in order, the estimate's works that are not own work and have a
        // quantity above zero. Material lines follow all the materials.
        Assert.Equal(estimate.Works.Where(work => !work.IsOwn && work.Quantity > 0).Select(work => work.Work.Name),
            budget.Where(item => item.Category == CostCategory.Labour).Select(item => item.Name));
        Assert.Equal(estimate.Materials.Select(material => material.Material.Name),
            budget.Where(item => item.Category == CostCategory.Materials).Select(item => item.Name));
        Assert.Equal(budget.Length, panel.Find<ListBox>(_ => true).ItemCount);

        // A second import would count the estimate twice.
        panel.Click(Strings.ControlImportEstimate);
        Assert.Equal(Strings.ControlEstimateAlreadyImported, window.ViewModel.Renovation.Error);
        // The error is set and the budget stays equal to the one from the first import.
        Assert.Equal(budget, window.ViewModel.Document.Project.Control.Budget);
    }

    [AvaloniaFact]
    public void AJournalEntryIsMarkedOnThePlanAndBroughtBackIntoView()
    {
        var window = ControlSheet.Open(SheetKind.Control);
        var panel = window.Find<RenovationControlPanel>(_ => true);
        var control = window.ViewModel.Renovation;
        panel.Pick(control.Kinds, ControlEntryKind.Journal);
        panel.Type(Strings.AccessName, "Cable behind the tiles");
        panel.Click(Strings.ControlAddRow);

        // Marking a point switches to the survey sheet with the place-point tool active.
        panel.Click(Strings.ControlMarkPoint);
        Assert.Equal(SheetKind.Survey, window.ViewModel.SelectedSheet.Kind);
        Assert.IsType<PlacePointTool>(window.ViewModel.Tools.ActiveTool);
        var canvas = window.GetControl<CanvasControl>("Canvas");
        // The click point lies a third of the way across and halfway down the canvas. It is
        // converted both to world coordinates and to window coordinates.
        var local = new Point(canvas.Bounds.Width / 3, canvas.Bounds.Height / 2);
        var world = canvas.Viewport.ToWorld(local);
        var click = canvas.TranslatePoint(local, window)!.Value;
        window.MouseDown(click, MouseButton.Left);
        window.MouseUp(click, MouseButton.Left);

        var entry = Assert.Single(window.ViewModel.Document.Project.Control.Journal);
        // The entry's point matches the clicked world point within 0.01, and the entry belongs to
        // the current floor.
        Assert.Equal(world.X, (double)entry.Point!.Value.X, 0.01);
        Assert.Equal(world.Y, (double)entry.Point.Value.Y, 0.01);
        Assert.Equal(window.ViewModel.Document.Floor, entry.Floor);
        // The mark is a leader in the renovation journal layer, labelled with the entry's name and
        // starting at its point.
        var mark = Assert.IsType<LeaderItem>(Assert.Single(canvas.Scene!.Layers.Single(layer => layer.Name == "renovation journal").Items));
        Assert.Equal(entry.Name, mark.Text);
        Assert.Equal(entry.Point.Value.ToVec2(), new(mark.Points[0].X, mark.Points[0].Y));

        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(sheet => sheet.Kind == SheetKind.Control);
        // The view is moved far away, so showing the point must bring it back into view.
        canvas.Viewport.Fit(new ForgeCanvas.Geometry.Aabb(50000, 50000, 60000, 60000), 0);
        control.Selected = control.Rows.Single();
        panel.Click(Strings.ControlShowPoint);
        Assert.Equal(SheetKind.Survey, window.ViewModel.SelectedSheet.Kind);
        // The world point at the canvas centre must equal the clicked point within 1.
        var centre = canvas.Viewport.ToWorld(new Point(canvas.Bounds.Width / 2, canvas.Bounds.Height / 2));
        Assert.Equal(world.X, centre.X, 1);
        Assert.Equal(world.Y, centre.Y, 1);
    }

    [AvaloniaFact]
    public async Task PhotosAreAttachedToASavedJournalEntryAndRemoved()
    {
        // The view model runs without a window. The shell answers the image picker with the photo
        // path set below.
        var (program, shell) = AnsweringShell.Program();
        program.SelectedSheet = program.Sheets.Single(sheet => sheet.Kind == SheetKind.Control);
        var control = program.Renovation;
        control.Kind = control.Kinds.Single(kind => kind.Value == ControlEntryKind.Journal);
        control.Name = "Screed poured";
        // Applying saves the journal entry so that a photo has somewhere to belong.
        control.ApplyCommand.Execute(null);
        var photo = Path.Combine(Path.GetTempPath(), $"photo-{Guid.NewGuid():N}.png");
        // A 40 × 30 PNG is written to a temporary file for the picker to return.
        using (var bitmap = new SKBitmap(40, 30))
        using (var file = File.Create(photo))
            bitmap.Encode(file, SKEncodedImageFormat.Png, 90);
        shell.Paths[nameof(IShell.PickImage)] = photo;

        await control.AddImageCommand.ExecuteAsync(null);
        var project = program.Document.Project;
        var name = Assert.Single(Assert.Single(project.Control.Journal).Photos);
        // The attachment holds the file's bytes under the name listed on the entry.
        Assert.Equal(File.ReadAllBytes(photo), project.Attachments[name]);
        Assert.Equal(new PixelSize(40, 30), control.Preview!.PixelSize);

        // Removing clears both the entry's photos and the preview.
        control.RemoveImagesCommand.Execute(null);
        Assert.Empty(Assert.Single(program.Document.Project.Control.Journal).Photos);
        Assert.Null(control.Preview);

        // A photo needs a saved entry to belong to.
        control.NewCommand.Execute(null);
        // After New there is no saved entry, so adding a photo only sets the error, and the
        // journal keeps its one entry.
        await control.AddImageCommand.ExecuteAsync(null);
        Assert.Equal(Strings.ControlSaveBeforeImage, control.Error);
        Assert.Single(program.Document.Project.Control.Journal);
    }

    [AvaloniaFact]
    public void ARevisionRestoresThePlanAndVariantsAreCompared()
    {
        var window = ControlSheet.Open(SheetKind.Control);
        var panel = window.Find<RenovationControlPanel>(_ => true);
        var control = window.ViewModel.Renovation;
        panel.Pick(control.Kinds, ControlEntryKind.Revision);
        // The revision is saved while the plan is still empty.
        panel.Type(Strings.ControlVersionName, "Empty flat");
        panel.Click(Strings.ControlSaveRevision);

        DrawRoom(window.ViewModel.Tools);
        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(sheet => sheet.Kind == SheetKind.Control);
        // The Control sheet is selected again after drawing, and pending jobs run before the
        // comparisons are read.
        Dispatcher.UIThread.RunJobs();
        var thickness = window.ViewModel.Document.Plan.Walls.Walls.Values.First().Thickness.Millimetres;
        // Inner area on axis walls: with a thickness of 200, 3800 × 2800 / 1 000 000 = 10.64 m².
        var area = (4000 - thickness) * (3000 - thickness) / 1_000_000m;
        Assert.Equal(area, Assert.Single(control.Comparisons).Area);
        // The comparison section is expanded so that its text blocks are built and can be
        // searched.
        panel.Find<Expander>(expander => Equals(expander.Header, Strings.ControlComparison)).IsExpanded = true;
        Dispatcher.UIThread.RunJobs();
        Assert.Contains(panel.Find<ItemsControl>(list => list.Name == "ComparisonList").GetVisualDescendants().OfType<TextBlock>(),
            text => text.Text == $"{area:0.##} м²");

        panel.Find<ListBox>(_ => true).SelectedIndex = 0;
        // Restoring the only revision empties the walls again, and the revision stays in the list.
        panel.Click(Strings.ControlRestoreRevision);
        Assert.Empty(window.ViewModel.Document.Plan.Walls.Walls);
        Assert.Equal("Empty flat", Assert.Single(window.ViewModel.Document.Project.Revisions).Name);
    }

    [AvaloniaFact]
    public void AnInvalidEntryOrADependencyCycleLeavesTheRecordAsItWas()
    {
        var window = ControlSheet.Open(SheetKind.Control);
        var panel = window.Find<RenovationControlPanel>(_ => true);
        var control = window.ViewModel.Renovation;
        panel.Click(Strings.ControlAddSequence);
        var before = window.ViewModel.Document.Project;

        // The first stage made to wait for the last one, which already waits for it through the chain.
        panel.Find<ListBox>(_ => true).SelectedIndex = 0;
        // Adding the last task as a dependency of the first closes a cycle through the chain.
        control.Dependency = control.Tasks[^1];
        panel.Click(Strings.ControlAddDependency);
        panel.Click(Strings.ControlSaveRow);
        Assert.Equal(Strings.ControlInvalid, control.Error);
        // Assert.Same shows the project object was never replaced, so nothing was written.
        Assert.Same(before, window.ViewModel.Document.Project);

        panel.Pick(control.Kinds, ControlEntryKind.Payment);
        panel.Type(Strings.AccessName, "Advance");
        // A non-numeric amount is refused in the same way.
        panel.Type(Strings.ControlAmount, "ten thousand");
        panel.Click(Strings.ControlAddRow);
        Assert.Equal(Strings.ControlInvalid, control.Error);
        Assert.Same(before, window.ViewModel.Document.Project);
    }
}
