/*
 * Drives the finishes inspector of a single room through a FinishesWindow harness. The tests cover
 * wall finishes and sections, floor and ceiling zones drawn as polygons, and floor covering
 * layout. Expected quantities come from the room's inside size and the floor's ceiling height,
 * both in metres. Each refused edit is checked both by its error text and by the plan instance
 * staying the same, so that nothing half-applied reaches the document.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Xunit;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Tests.Finishes;

/// <summary>Wall finishes, floor and ceiling zones and the covering layout of the selected room.</summary>
public sealed class RoomFinishesTests
{
    /// <summary>
    /// Builds one expected line of the wall quantities list, formatted in the current culture.
    /// </summary>
    private static string Quantity(string finish, decimal squareMetres) =>
        string.Format(CultureInfo.CurrentCulture, Strings.WallFinishQuantity, finish, squareMetres);

    [AvaloniaFact]
    public void ALowerBandAndATiledSectionAreCountedInSquareMetresPerFinish()
    {
        var window = new FinishesWindow(SheetKind.WallFinish);
        var walls = window.Inspector.WallFinishes;
        var view = window.View(walls);
        var catalog = CatalogFile.Of(window.Model.Document.Project);
        // The ceiling height is stored in millimetres and converted to metres here, so it matches
        // the square-metre quantities.
        var height = window.Model.Document.Project.Floor(window.Model.Document.Floor).CeilingHeight.Millimetres / 1000;
        var (length, width) = window.Inside;

        walls.LowerFinish = walls.Finishes.Single(finish => finish.Code == "paint");
        walls.LowerHeight = "1200";
        view.Press(walls.ApplyLowerCommand);
        // The face is picked by its length, so the section lies on one of the room's long walls.
        walls.Face = walls.Faces.First(face => face.Length.Millimetres == length * 1000);
        walls.SectionFinish = walls.Finishes.Single(finish => finish.Code == "wall-tile");
        (walls.Start, walls.End, walls.Bottom, walls.Top) = ("0", "1000", "1200", "2000");
        view.Press(walls.AddSectionCommand);
        // The section's own tile grid is the room's wall tiling, set beside it.
        window.Inspector.WallTiles.ApplyCommand.Execute(null);
        walls.SelectedSection = Assert.Single(walls.Sections);
        view.Press(walls.SetSectionTilesCommand);

        // The paint band covers the whole perimeter up to 1.2 m. Wallpaper fills the rest of the
        // height minus the tiled 0.8 m², which sits above the band.
        var perimeter = 2 * (length + width);
        Assert.Equal(new[]
        {
            Quantity(catalog.Finish("paint")!.Name, perimeter * 1.2m),
            Quantity(catalog.Finish("wall-tile")!.Name, 0.8m),
            Quantity(catalog.Finish("wallpaper")!.Name, perimeter * (height - 1.2m) - 0.8m),
        }.Order(), walls.Quantities.Split(Environment.NewLine).Order());
        Assert.EndsWith(" · 600 × 300 мм", walls.SelectedSection?.Label);
        // Shown again after the edits, each list shows the choice the room gives it.
        Assert.All(view.GetVisualDescendants().OfType<ComboBox>(), combo => Assert.NotNull(combo.SelectedItem));
        // The section keeps its own copy of the tile size taken from the room's wall tiling.
        Assert.Equal(Length.Mm(600), Assert.Single(window.Room.Finish.WallSections).Tiles!.Length);
    }

    [AvaloniaFact]
    public void WallFinishRefusesASectionPastItsFaceAndTooNarrowWallpaper()
    {
        var window = new FinishesWindow(SheetKind.WallFinish);
        var walls = window.Inspector.WallFinishes;
        var before = window.Model.Document.Plan;

        walls.Face = walls.Faces[0];
        // The end point is one millimetre past the face, which is the smallest overrun.
        walls.End = (walls.Faces[0].Length.Millimetres + 1).ToString(CultureInfo.InvariantCulture);
        walls.AddSectionCommand.Execute(null);
        Assert.Equal(Strings.WallSectionInvalid, walls.Error);
        walls.PaperWidth = "90";
        walls.ApplyWallpaperCommand.Execute(null);
        Assert.Equal(Strings.WallpaperInvalid, walls.Error);
        walls.LowerHeight = "-1";
        walls.ApplyLowerCommand.Execute(null);
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, "-1"), walls.Error);

        // Three refused edits in a row still leave the plan instance untouched.
        Assert.Same(before, window.Model.Document.Plan);
    }

    [AvaloniaFact]
    public void AFloorZoneIsDrawnOnTheFlooringSheetAndGetsItsOwnTiling()
    {
        var window = new FinishesWindow();
        var zones = window.Inspector.FloorZones;
        var view = window.View(zones);
        zones.Name = "By the door";
        zones.Finish = zones.Finishes.Single(finish => finish.Value == "floor-tile");

        view.Press(zones.DrawCommand);
        Assert.Equal(SheetKind.Flooring, window.Model.SelectedSheet.Kind);
        // The outline is a 1500 × 1000 mm rectangle inside the room, or 1.5 m².
        window.TypePolygon((500, 500), (2000, 500), (2000, 1500), (500, 1500));

        var zone = Assert.Single(window.Room.Finish.FloorZones);
        Assert.Equal(("By the door", "floor-tile", 4), (zone.Name, zone.Finish, zone.Outline.Length));
        // The zone is also drawn on the plan's work zone layer, as the same zone value.
        Assert.Equal(zone, Assert.Single(window.Model.Plan.WorkZones.Items.OfType<FloorZoneItem>()).Zone);

        // Chosen in the list, the zone is tiled in the section the floor zones view shows below it.
        window.SelectRoom();
        zones.Selected = Assert.Single(zones.Zones);
        var tiling = zones.Tiling;
        (tiling.PieceLength, tiling.PieceWidth, tiling.Pattern) = ("500", "500", tiling.Patterns[0]);
        view.Press(tiling.OptimizeCommand);
        // With 500 mm square tiles, 1500 × 1000 takes 3 × 2 = 6 tiles, all of them whole, for 1.5
        // m² and no waste.
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.TilingSummary, 6, 6, 1.5m, 0), tiling.Summary);
        Assert.NotNull(window.Room.Finish.FloorZones[0].Layout);
        // The layout belongs to the zone, and the room's own floor layout stays unset.
        Assert.Null(window.Room.Finish.FloorLayout);
    }

    [AvaloniaFact]
    public void AFloorZoneOutsideTheRoomIsRefused()
    {
        var window = new FinishesWindow(SheetKind.Flooring);
        var zones = window.Inspector.FloorZones;
        zones.DrawCommand.Execute(null);
        var before = window.Model.Document.Plan;

        // This triangle lies outside the room, so the zone is refused when the polygon is
        // finished.
        window.TypePolygon((5000, 500), (6000, 500), (6000, 1500));

        Assert.Equal(Strings.FloorZoneInvalid, zones.Error);
        Assert.Same(before, window.Model.Document.Plan);
    }

    [AvaloniaFact]
    public void ACeilingLevelIsDrawnOnTheCeilingsSheetAndTakesItsVolumeFromTheRoom()
    {
        var window = new FinishesWindow();
        var ceiling = window.Inspector.CeilingZones;
        var view = window.View(ceiling);
        var before = window.Model.Document.Plan;

        ceiling.Height = "0";
        view.Press(ceiling.DrawCommand);
        // A zero height is refused before drawing starts, so the sheet stays on Rooms.
        Assert.Equal((Strings.CeilingInvalid, SheetKind.Rooms), (ceiling.Error, window.Model.SelectedSheet.Kind));
        Assert.Same(before, window.Model.Document.Plan);

        (ceiling.Name, ceiling.Height) = ("Bulkhead", "2400");
        view.Press(ceiling.DrawCommand);
        Assert.Equal(SheetKind.Ceilings, window.Model.SelectedSheet.Kind);
        window.TypePolygon((1000, 1000), (3000, 1000), (3000, 2000), (1000, 2000));

        var zone = Assert.Single(window.Room.Finish.CeilingZones);
        Assert.Equal(("Bulkhead", Length.Mm(2400)), (zone.Name, zone.Height));
        Assert.Contains(window.Model.Plan.WorkZones.Items.OfType<CeilingZoneItem>(), item => item.Zone == zone);
        window.SelectRoom();
        var (length, width) = window.Inside;
        var height = window.Model.Document.Project.Floor(window.Model.Document.Floor).CeilingHeight.Millimetres / 1000;
        // The 2 × 1 m level hangs 300 mm below the ceiling.
        var volume = (length * width * height - 2 * 1 * (height - 2.4m)).ToString("0.0", CultureInfo.CurrentCulture);
        Assert.EndsWith($" {volume} m³.", window.Inspector.Measurements);
    }

    [AvaloniaFact]
    public void TheFloorCoveringIsLaidFromItsOriginAndTheOriginOptimisedToWholePieces()
    {
        var window = new FinishesWindow(SheetKind.Flooring);
        var flooring = window.Inspector.Flooring;
        // The main window builds the covering section in code (MainWindow.3) for every tiling view-model.
        var view = window.View(flooring);
        var (length, width) = window.Inside;

        (flooring.PieceLength, flooring.PieceWidth, flooring.Pattern) = ("300", "100", flooring.Patterns[0]);
        (flooring.OriginX, flooring.OriginY) = ("0", "0");
        view.Press(flooring.ApplyCommand);
        // Laid from the wall line, the rows start half a wall into the room and are cut at each wall.
        var whole = (int)(length * 1000 / 300 * (width * 1000 / 100));
        // From origin (0, 0) the summary must differ from the all-whole count, because the rows
        // are cut at the walls.
        Assert.NotEqual(string.Format(CultureInfo.CurrentCulture, Strings.TilingSummary, whole, whole, length * width, 0),
            flooring.Summary);

        view.Press(flooring.OptimizeCommand);
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.TilingSummary, whole, whole, length * width, 0),
            flooring.Summary);
        Assert.Contains(view.GetLogicalDescendants().OfType<TextBlock>(), text => text.Text == flooring.Summary);
        // Optimising moves the origin to (50, 50) mm, where the pieces fit the room whole.
        Assert.Equal(PlanPoint.Mm(50, 50), window.Room.Finish.FloorLayout!.Origin);

        var before = window.Model.Document.Plan;
        flooring.PieceLength = "0";
        view.Press(flooring.ApplyCommand);
        // A zero piece length is refused, and the plan instance stays the same.
        Assert.Equal(Strings.TilingInvalid, flooring.Error);
        Assert.Same(before, window.Model.Document.Plan);
    }
}
