using System.Globalization;
using System.Reflection;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using ForgeCanvas.Scene;
using Xunit;
using ZenriZo.App.Controls;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.Tests.Platform;

namespace ZenriZo.Tests.Finishes;

/// <summary>Rough works, the colour palette and the bathroom zones of the selected room.</summary>
public sealed class RoughPaletteBathroomTests
{
    [AvaloniaFact]
    public void AScreedZoneDrawnOnTheRoughSheetIsCountedAtTheScreedThickness()
    {
        var window = new FinishesWindow();
        var rough = window.Inspector.Rough;
        var view = window.View(rough);

        // The thickness must be applied before the zone is drawn, so the zone's volume uses 40 mm.
        rough.ScreedThickness = "40";
        view.Press(rough.ApplySettingsCommand);
        Assert.Equal(Length.Mm(40), window.Room.Rough.ScreedThickness);
        rough.Kind = rough.Kinds.Single(kind => kind.Value == WorkZoneKind.Screed);
        view.Press(rough.DrawZoneCommand);
        Assert.Equal(SheetKind.Rough, window.Model.SelectedSheet.Kind);
        // A 2000 × 1000 mm zone gives 2 m² and, at 40 mm, 2 × 0.04 = 0.08 m³.
        window.TypePolygon((500, 500), (2500, 500), (2500, 1500), (500, 1500));

        var zone = Assert.Single(window.Room.Rough.Zones);
        Assert.Contains(window.Model.Plan.WorkZones.Items, item => item is WorkZoneItem);
        window.SelectRoom();
        // The summary line is named after the catalogue work that matches the zone's code.
        var work = CatalogFile.Of(window.Model.Document.Project).Works.Single(item => item.Code == zone.Code).Name;
        Assert.Contains(string.Create(CultureInfo.CurrentCulture, $"{work}: {2m:0.00} м²; {2 * 0.04m:0.000} м³"),
            rough.Summary.Split(Environment.NewLine));

        rough.FinishedLevel = "-20";
        // Aligning the floor both records the finished level and sets the screed to follow it.
        view.Press(rough.AlignFloorLevelCommand);
        Assert.Equal((true, Length.Mm(-20)), (window.Room.Rough.ScreedToLevel, window.Room.Rough.FinishedFloorLevel));
    }

    [AvaloniaFact]
    public void RoughWorksRefuseBeaconsCloserThanTenCentimetresAndAWallZonePastItsFace()
    {
        var window = new FinishesWindow(SheetKind.Rough);
        var rough = window.Inspector.Rough;
        var before = window.Model.Document.Plan;

        // A 50 mm pitch is below the 100 mm minimum, so it is refused. 100 mm itself is accepted.
        rough.BeaconPitch = "50";
        rough.ApplySettingsCommand.Execute(null);
        Assert.Equal(Strings.RoughInvalid, rough.Error);
        Assert.Same(before, window.Model.Document.Plan);
        rough.BeaconPitch = "100";
        rough.ApplySettingsCommand.Execute(null);
        Assert.Null(rough.Error);

        before = window.Model.Document.Plan;
        (rough.Kind, rough.Surface) = (rough.Kinds.Single(kind => kind.Value == WorkZoneKind.Plaster), rough.Surfaces[1]);
        rough.End = (rough.Faces[0].Length.Millimetres + 1).ToString(CultureInfo.InvariantCulture);
        rough.AddWallZoneCommand.Execute(null);
        Assert.Equal(Strings.RoughInvalid, rough.Error);
        Assert.Same(before, window.Model.Document.Plan);
    }

    [AvaloniaFact]
    public void ASwatchSavedInThePaletteColoursTheRoomsWalls()
    {
        var window = new FinishesWindow(SheetKind.WallFinish);
        // The wall finish sheet shows the palette in the inspector.
        var view = window.Window.Shown<PalettePanel>();
        var palette = Assert.IsType<PaletteViewModel>(view.DataContext);

        view.Press(palette.NewColorCommand);
        (palette.Palette, palette.Code, palette.Name, palette.Rgb) = ("RAL", "9010", "Pure white", "#F1ECE1");
        (palette.Source, palette.UsageRights) = ("RAL card", "Reference only");
        view.Press(palette.SaveColorCommand);
        Assert.Equal("Pure white", Assert.Single(window.Model.Document.Project.ColorSwatches).Name);
        palette.Finish = palette.Finishes.Single(finish => finish.Code == "paint");
        view.Press(palette.ApplyRoomCommand);

        var catalog = CatalogFile.Of(window.Model.Document.Project);
        var coloured = catalog.Finish(window.Room.Finish.Walls)!;
        // Applying a swatch creates a coloured variant of the chosen finish. It is named "finish ·
        // palette code" and carries the swatch colour.
        Assert.Equal(($"{catalog.Finish("paint")!.Name} · RAL 9010", "#F1ECE1"), (coloured.Name, coloured.Color));
        var (length, width) = window.Inside;
        var height = window.Model.Document.Project.Floor(window.Model.Document.Floor).CeilingHeight.Millimetres / 1000;
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.WallFinishQuantity, coloured.Name,
            2 * (length + width) * height), window.Inspector.WallFinishes.Quantities);
    }

    [AvaloniaFact]
    public async Task APaletteExportedFromOneProjectIsImportedIntoAnother()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("zenrizo-palette-").FullName, "palette.json");
        var paths = new AppPaths(Path.GetDirectoryName(file)!);
        // Both view-models share one folder and one shell, so the second one imports the file the
        // first one exported.
        var first = new MainWindowViewModel(PaletteShell.Answering(file), paths).Palette;
        (first.Palette, first.Code, first.Name, first.Rgb, first.Source, first.UsageRights) =
            ("NCS", "S 0502-Y", "Warm white", "#F2EFE4", "NCS atlas", "Reference only");
        first.SaveColorCommand.Execute(null);
        // The three-digit colour is refused, so only the first swatch reaches the exported file.
        first.Rgb = "#FFF";
        first.SaveColorCommand.Execute(null);
        Assert.Equal(Strings.PaletteInvalid, first.Error);
        await first.ExportCommand.ExecuteAsync(null);

        var model = new MainWindowViewModel(PaletteShell.Answering(file), paths);
        await model.Palette.ImportCommand.ExecuteAsync(null);

        var swatch = Assert.Single(model.Document.Project.ColorSwatches);
        Assert.Equal(("S 0502-Y", "#F2EFE4"), (swatch.Code, swatch.Rgb));
        model.Palette.ApplySectionCommand.Execute(null);
        // Applying to a section with none selected is refused with its own message.
        Assert.Equal(Strings.PaletteSelectSection, model.Palette.Error);
    }

    [AvaloniaFact]
    public void ABathWithItsBasinAndOutletsGetsItsWetZonesOnThePlumbingPlan()
    {
        var window = new FinishesWindow();
        var bathroom = window.Inspector.Bathroom;
        var view = window.View(bathroom);
        bathroom.Enabled = true;
        view.Press(bathroom.ApplyCommand);
        Assert.NotNull(window.Room.Bathroom);
        // The barriers are edited in the bathroom view, below its settings.
        var barriers = Assert.IsType<BathroomBarrierViewModel>(view.Shown<BathroomBarrierView>().DataContext);
        view.Press(barriers.NewCommand);
        (barriers.Name, barriers.StartX, barriers.StartY, barriers.EndX, barriers.EndY) = ("Glass screen", "2900", "200", "2900", "1000");
        view.Press(barriers.SaveCommand);
        Assert.Equal("1. Glass screen", Assert.Single(barriers.Items).Label);

        window.Sheet(SheetKind.Plumbing);
        var tools = window.Model.FixtureTools;
        tools.SelectedType = tools.Types.First(type => type.Value.Symbol == FixtureSymbol.Bath);
        tools.Add(new Avalonia.Point(2000, 800));
        // The new bath has to be selected before its fixture properties expose the bathroom
        // settings.
        window.Canvas.Selection.Replace(window.Model.Plan.Fixtures.Items);
        var bath = window.Model.FixtureProperties.Bathroom;
        var fixtureView = window.View(bath);
        // No zones exist until the bath's source settings are applied.
        Assert.Empty(window.Model.Plan.BathroomZones.Items);
        bath.SourceEnabled = true;
        (bath.BasinTop, bath.Outlets) = ("550", "100; 350; 1200");
        fixtureView.Press(bath.ApplyCommand);

        // Applying produces four zones for this bath and its outlets.
        Assert.Equal(4, window.Model.Plan.BathroomZones.Items.Count);
        Assert.Contains(window.Model.Plan.BathroomLabels.Items.OfType<TextItem>(),
            text => text.Text == string.Format(CultureInfo.CurrentCulture, Strings.BathZoneLabel, 0) + ": 0–550 мм");
        // The barrier is drawn beside the zones.
        Assert.Single(window.Model.Plan.BathroomLabels.Items.OfType<SurfaceZoneItem>());
    }

    [AvaloniaFact]
    public void ABathroomKeepsItsSettingsWhileItHasBarriersAndRefusesABarrierItCannotRead()
    {
        var window = new FinishesWindow();
        var bathroom = window.Inspector.Bathroom;
        bathroom.Enabled = true;
        bathroom.ApplyCommand.Execute(null);
        // Saving a barrier with its default values gives the bathroom a barrier.
        bathroom.Barriers.SaveCommand.Execute(null);
        var before = window.Model.Document.Plan;

        bathroom.Barriers.Thickness = "thick";
        bathroom.Barriers.SaveCommand.Execute(null);
        Assert.Equal(Strings.BathBarrierInvalid, bathroom.Barriers.Error);
        bathroom.Enabled = false;
        bathroom.ApplyCommand.Execute(null);
        // The bathroom cannot be switched off while it still has a barrier.
        Assert.Equal(Strings.BathBarrierKeep, bathroom.Error);

        Assert.Same(before, window.Model.Document.Plan);
    }

    /// <summary>Answers the palette file pickers with one file; every other question is dismissed.</summary>
    public class PaletteShell : ShellStandIn
    {
        private string file = "";

        /// <summary>
        /// Create returns an IShell whose calls come back through Invoke. The cast through object
        /// reaches the PaletteShell behind it, so the file can be stored before any call is made.
        /// </summary>
        public static IShell Answering(string file)
        {
            var shell = Create<IShell, PaletteShell>();
            ((PaletteShell)(object)shell).file = file;
            return shell;
        }

        /// <summary>
        /// Every method whose name starts with PickPalette gets a finished Task&lt;string?&gt;
        /// holding the file, so those methods must return that type. Every other call goes to the
        /// base behaviour.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.Name.StartsWith("PickPalette", StringComparison.Ordinal) ? Task.FromResult<string?>(file) : base.Invoke(method, args);
    }
}
