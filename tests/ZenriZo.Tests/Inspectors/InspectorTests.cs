/*
 * Headless tests for the inspector pane. Each test selects plan items and checks that the matching
 * properties view is shown. It then writes text into that inspector's text properties and reads
 * the result back from the document. Entries apply as each property is set, with no separate
 * commit. Refused entries report the shared InvalidInput message through the inspector's Error,
 * and the project instance stays the same. Open, DrawRoom, Select and Shown come from the
 * Inspector helpers.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Xunit;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using static ZenriZo.Tests.Inspectors.Inspector;

namespace ZenriZo.Tests.Inspectors;

/// <summary>The property inspectors: each shows for its selection in the inspector pane and edits the plan.</summary>
public sealed class InspectorTests
{
    /// <summary>
    /// Builds the expected refusal message for an entry, formatted in the current culture like the
    /// inspectors' own messages.
    /// </summary>
    private static string Invalid(string text) => string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);

    [AvaloniaFact]
    public void TheWallInspectorChangesTheSelectedWallsInOneUndoStep()
    {
        var window = Open();
        DrawRoom(window, 4000, 3000);
        // Two walls of the drawn room are taken so that one edit covers a multiple selection.
        var walls = window.ViewModel.Document.Walls.Walls.Keys.Take(2).ToArray();
        Select(window, walls[0], walls[1]);
        // The first text block in the wall view states how many walls are selected, here two.
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.SelectedWalls, 2), Shown<WallPropertiesView>(window)
            .GetVisualDescendants().OfType<Avalonia.Controls.TextBlock>().First().Text);

        // One thickness entry changes both walls. A single undo then restores the 100 mm default
        // to both, which shows the change was one history step.
        window.ViewModel.Properties.ThicknessText = "250";
        Assert.All(walls, id => Assert.Equal(Length.Mm(250), window.ViewModel.Document.Walls.Walls[id].Thickness));
        window.ViewModel.UndoCommand.Execute(null);
        Assert.All(walls, id => Assert.Equal(Length.Mm(100), window.ViewModel.Document.Walls.Walls[id].Thickness));

        // The face survey of one wall: three levels in metres give its spread and lean.
        Select(window, walls[0]);
        // Survey levels are typed in metres and separated by semicolons; 2.70, 2.71 and 2.73 are
        // stored as 2700, 2710 and 2730 mm.
        window.ViewModel.Properties.LeftSurveyText = "2.70; 2.71; 2.73";
        Assert.Equal(new FaceSurvey(Length.Mm(2700), Length.Mm(2710), Length.Mm(2730)),
            window.ViewModel.Document.Walls.Walls[walls[0]].LeftSurvey);
        // The survey summary opens with the left face label.
        Assert.StartsWith(Strings.FaceLeft, window.ViewModel.Properties.SurveySummary);
    }

    [AvaloniaFact]
    public void TheOpeningInspectorEditsInCentimetresAndShowsAWindowsFacing()
    {
        var window = Open();
        DrawRoom(window, 4000, 3000);
        var graph = window.ViewModel.Document.Walls;
        // The wall whose two nodes both sit at Y = 0 is the room's top wall.
        var wall = graph.Walls.Values.Single(item => graph.PositionOf(item.Start).Y == 0 && graph.PositionOf(item.End).Y == 0).Id;
        // A window is added 2000 mm along that wall so there is an opening to select.
        window.ViewModel.Tools.AddOpening(wall, Length.Mm(2000), OpeningKind.Window);
        var opening = window.ViewModel.Document.Walls.Openings.Keys.Single();
        Select(window, opening);
        Shown<OpeningPropertiesView>(window);

        var properties = window.ViewModel.OpeningProperties;
        // The opening inspector works in centimetres: "120" is stored as 1200 mm.
        properties.WidthText = "120";
        Assert.Equal(Length.Mm(1200), window.ViewModel.Document.Walls.Openings[opening].Width);
        // The wall runs along the top of the room, so the window looks north.
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.WindowFacing, Strings.CompassNorth, 0), properties.Facing);
        // Changing the kind to door is stored on the opening, and the selection then reports that
        // all its openings are doors.
        properties.Kind = properties.Kinds.Single(kind => kind.Value == OpeningKind.Door);
        Assert.Equal(OpeningKind.Door, window.ViewModel.Document.Walls.Openings[opening].Kind);
        Assert.True(properties.AllDoors);
    }

    [AvaloniaFact]
    public void ThePanelInspectorSetsSizeRotationAndModules()
    {
        var window = Open();
        // An electrical panel is the only object on the plan, so HasPanels turns on the panel
        // fields.
        window.ViewModel.Tools.AddObject(PlanObjectKind.ElectricalPanel, new Point(500, 500));
        var panel = window.ViewModel.Document.Plan.Objects.Keys.Single();
        Select(window, panel);
        Shown<ObjectPropertiesView>(window);

        var properties = window.ViewModel.ObjectProperties;
        Assert.True(properties.HasPanels);
        properties.WidthText = "450";
        // A rotation of 370 is stored as 10, and the modules per row reach the panel's
        // ElectricalPanel record.
        properties.RotationText = "370";
        properties.ModulesPerRowText = "18";
        var stored = window.ViewModel.Document.Plan.Objects[panel];
        Assert.Equal((Length.Mm(450), 10d, 18), (stored.Width, stored.Rotation, stored.ElectricalPanel!.ModulesPerRow));
    }

    [AvaloniaFact]
    public void TheHeightMarkInspectorSetsLevelsAndShowsTheirSpread()
    {
        var window = Open();
        window.ViewModel.Tools.AddHeightMark(new Point(500, 500));
        window.ViewModel.Tools.AddHeightMark(new Point(1500, 500));
        var marks = window.ViewModel.Document.Plan.HeightMarks.Keys.ToArray();
        Select(window, marks[0]);
        Shown<HeightMarkPropertiesView>(window);
        // The first mark gets floor 20 and ceiling 2650. The second, selected after it, gets floor
        // -15.
        window.ViewModel.HeightMarkProperties.FloorLevelText = "20";
        window.ViewModel.HeightMarkProperties.CeilingText = "2650";
        Select(window, marks[1]);
        window.ViewModel.HeightMarkProperties.FloorLevelText = "-15";

        var first = window.ViewModel.Document.Plan.HeightMarks[marks[0]];
        Assert.Equal((Length.Mm(20), Length.Mm(2650)), (first.FloorLevel, first.CeilingHeight));
        // The spread is the gap between the highest and lowest floor levels: 20 - (-15) = 35 mm.
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.FloorLevelSpread, Length.Mm(35).Format(LengthUnit.Millimetre)),
            window.ViewModel.HeightMarkProperties.FloorSpread);
    }

    [AvaloniaFact]
    public async Task TheNoteInspectorRewritesTheTextAndKeepsItWhenBlanked()
    {
        var window = Open();
        // Answer supplies the note's first text to the prompt that adding a note raises.
        await Answer(window, window.ViewModel.Tools.AddNote(new Point(0, 0), new Point(800, 400)), "Check the riser");
        var note = window.ViewModel.Document.Plan.Notes.Keys.Single();
        Select(window, note);
        Shown<NotePropertiesView>(window);

        // The new text is trimmed before it is stored. The later blank entry is ignored, so the
        // trimmed text stays and the last undo step is still the note edit.
        window.ViewModel.NoteProperties.NoteText = "  Move the riser ";
        window.ViewModel.NoteProperties.NoteText = " ";
        Assert.Equal("Move the riser", window.ViewModel.Document.Plan.Notes[note].Text);
        Assert.Equal(Strings.UndoNote, window.ViewModel.Document.History.UndoDescription);
    }

    [AvaloniaFact]
    public void TheRoomInspectorNamesTheRoomPicksFinishesAndTellsWhatIsStillToMeasure()
    {
        var window = Open();
        DrawRoom(window, 4000, 3000);
        // On the rooms sheet the closed walls give one room to select.
        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(sheet => sheet.Kind == SheetKind.Rooms);
        var room = window.ViewModel.Document.Plan.Rooms.Keys.Single();
        // The undo description is taken before selecting, to show that opening the inspector
        // records no edit.
        var undo = window.ViewModel.Document.History.UndoDescription;
        Select(window, room);
        var view = Shown<RoomPropertiesView>(window);
        // Showing the room writes nothing back, and the room's own panels are hosted in its view.
        Assert.Equal(undo, window.ViewModel.Document.History.UndoDescription);
        Assert.Contains(view.GetVisualDescendants().OfType<FloorZonesView>(), zones => zones.IsEffectivelyVisible);

        var properties = window.ViewModel.RoomProperties;
        // 100 mm walls on the axes leave 3900 by 2900 mm inside: a perimeter of 13.6 m.
        Assert.Contains(13.6.ToString("0.00", CultureInfo.CurrentCulture), properties.Measurements);
        // The first two lines of ToMeasure are the to-measure heading and the missing-dimension
        // line with both counts at 4.
        Assert.Equal([Strings.SurveyToMeasure, string.Format(CultureInfo.CurrentCulture, Strings.SurveyNoDimension, 4, 4)],
            properties.ToMeasure.Split(Environment.NewLine).Take(2));
        // The name is trimmed to "Kitchen A", and type, height and finish are each stored as they
        // are set.
        properties.NameText = " Kitchen A ";
        properties.Type = properties.Types.Single(type => type.Value == RoomType.Kitchen);
        properties.HeightText = "2500";
        // The first finish picker stands for one surface; choosing its second option stores that
        // option's code for that surface.
        var picker = properties.Finishes[0];
        picker.Choice = picker.Options[1];

        var stored = window.ViewModel.Document.Plan.Rooms[room];
        Assert.Equal(("Kitchen A", RoomType.Kitchen, (Length?)Length.Mm(2500)), (stored.Name, stored.Type, stored.CeilingHeight));
        Assert.Equal(picker.Options[1].Code, stored.Finish.For(picker.Surface));
    }

    [AvaloniaFact]
    public void AnEntryAnInspectorCannotReadGivesItsErrorAndLeavesThePlanUnchanged()
    {
        var window = Open();
        DrawRoom(window, 4000, 3000);
        window.ViewModel.Tools.AddObject(PlanObjectKind.ElectricalPanel, new Point(500, 500));
        window.ViewModel.Tools.AddHeightMark(new Point(800, 800));
        var document = window.ViewModel.Document;
        var wall = document.Walls.Walls.Keys.First();
        window.ViewModel.Tools.AddOpening(wall, Length.Mm(1500), OpeningKind.Door);
        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(sheet => sheet.Kind == SheetKind.Rooms);
        // Selecting a wall, an opening, a panel, a height mark and a room together makes every
        // inspector live at once, so each refusal below reaches its own view model.
        Select(window, [wall, document.Walls.Openings.Keys.Single(), document.Plan.Objects.Keys.Single(),
            document.Plan.HeightMarks.Keys.Single(), document.Plan.Rooms.Keys.Single()]);
        var project = document.Project;

        // Each case is unreadable or out of range for its field: "12O" ends in the letter O, the
        // survey has two levels instead of three, width and modules are zero, the ceiling is
        // negative, and the height is a word.
        var cases = new (Action<string> Enter, Func<string?> Error, string Text)[]
        {
            (text => window.ViewModel.Properties.ThicknessText = text, () => window.ViewModel.Properties.Error, "12O"),
            (text => window.ViewModel.Properties.LeftSurveyText = text, () => window.ViewModel.Properties.Error, "2.7; 2.71"),
            (text => window.ViewModel.OpeningProperties.WidthText = text, () => window.ViewModel.OpeningProperties.Error, "0"),
            (text => window.ViewModel.ObjectProperties.ModulesPerRowText = text, () => window.ViewModel.ObjectProperties.Error, "0"),
            (text => window.ViewModel.HeightMarkProperties.CeilingText = text, () => window.ViewModel.HeightMarkProperties.Error, "-5"),
            (text => window.ViewModel.RoomProperties.HeightText = text, () => window.ViewModel.RoomProperties.Error, "high"),
        };
        // Each entry must set its own inspector's error with the InvalidInput text that quotes the
        // entry.
        foreach (var (enter, error, text) in cases)
        {
            enter(text);
            Assert.Equal(Invalid(text), error());
        }
        // After all six refusals the document still holds the same project instance.
        Assert.Same(project, document.Project);
    }
}
