/*
 * Backs the color palette panel: it lists the project's swatches, edits one swatch through
 * separate text fields, and paints a chosen swatch onto room surfaces or a single wall section.
 * Each edit builds a new project value and hands it to the document's Apply with an undo label.
 * Refresh must be called when the document's project may have changed; it reloads the list only
 * when the project reference differs. Commands other than Export do nothing on a read-only
 * document, and failures are logged and reported through Error instead of being thrown.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using System.Runtime.InteropServices;

namespace ZenriZo.App.ViewModels;

public sealed partial class PaletteViewModel : ObservableObject
{
    private readonly EditorContext context;
    /// <summary>
    /// Queried only when ApplySection runs, so it always reads the section selected at that moment.
    /// </summary>
    private readonly Func<WallSectionRow?> selectedSection;
    /// <summary>
    /// The project last loaded into Colors; comparing by reference lets Refresh skip reloading when
    /// nothing has been applied since.
    /// </summary>
    private Project? shown;

    public PaletteViewModel(EditorContext context, Func<WallSectionRow?> selectedSection)
    {
        this.context = context;
        this.selectedSection = selectedSection;
        Surfaces =
        [
            new(FinishSurface.Floor, Strings.PaletteFloor),
            new(FinishSurface.Walls, Strings.PaletteWalls),
            new(FinishSurface.Ceiling, Strings.PaletteCeiling),
            new(FinishSurface.Skirting, Strings.PaletteSkirting),
            new(FinishSurface.Cornice, Strings.PaletteCornice)
        ];
        Colors = [];
        Finishes = [];
    }

    public IReadOnlyList<Choice<FinishSurface>> Surfaces { get; }
    [ObservableProperty] public partial IReadOnlyList<ColorSwatch> Colors { get; private set; }
    [ObservableProperty] private ColorSwatch? selected;
    [ObservableProperty] private string palette = "";
    [ObservableProperty] private string code = "";
    [ObservableProperty] private string name = "";
    [ObservableProperty] private string rgb = "#FFFFFF";
    [ObservableProperty] private string source = "";
    [ObservableProperty] private string usageRights = "";
    [ObservableProperty] private Choice<FinishSurface>? surface;
    [ObservableProperty] public partial IReadOnlyList<FinishOption> Finishes { get; private set; }
    [ObservableProperty] private FinishOption? finish;
    [ObservableProperty] public partial string? Error { get; private set; }
    /// <summary>
    /// Falls back to white unless the text is '#' plus six hex digits: "#1a2B3c" passes, while
    /// "#12345" or "1A2B3C7" show "#FFFFFF".
    /// </summary>
    public string PreviewRgb => Rgb is { Length: 7 } value && value[0] == '#' && value.Skip(1).All(char.IsAsciiHexDigit) ? value : "#FFFFFF";

    public void Refresh()
    {
        var project = context.Document.Project;
        if (ReferenceEquals(shown, project))
        {
            return;
        }
        var previous = Selected;
        shown = project;
        Colors = (IReadOnlyList<ColorSwatch>)project.ColorSwatches;
        // Keeps the same palette and code selected across reloads. With no previous selection, the
        // match compares against null and normally fails, so the first swatch is chosen.
        Selected = Colors.FirstOrDefault(color => color.Palette == previous?.Palette && color.Code == previous?.Code) ?? Colors.FirstOrDefault();
        // Walls is the default surface the first time a project is shown.
        Surface ??= Surfaces[1];
        RefreshFinishes();
    }

    private void RefreshFinishes()
    {
        var previous = Finish?.Code;
        Finishes = Surface is { } value
            ? [.. CatalogFile.Of(context.Document.Project).FinishesOf(value.Value).Where(finish => finish.Swatch is null).Select(finish => new FinishOption(finish.Code, finish.Name))]
            : [];
        // Keeps the chosen finish if its code is still listed, otherwise takes the first, or null
        // when the list is empty.
        Finish = Finishes.FirstOrDefault(item => item.Code == previous) ?? Finishes.FirstOrDefault();
    }

    [RelayCommand]
    private void NewColor()
    {
        // OnSelectedChanged ignores null, so the fields are cleared explicitly below.
        Selected = null;
        Palette = "";
        Code = "";
        Name = "";
        Rgb = "#FFFFFF";
        Source = "";
        UsageRights = "";
        Error = null;
    }

    [RelayCommand]
    private void SaveColor()
    {
        if (context.Document.IsReadOnly)
        {
            return;
        }
        try
        {
            // Stored values are trimmed and the RGB text is uppercased. Reselecting the saved
            // swatch afterwards writes these values back into the fields.
            var color = new ColorSwatch(Palette.Trim(), Code.Trim(), Name.Trim(), Rgb.Trim().ToUpperInvariant(), Source.Trim(), UsageRights.Trim());
            var previous = Selected;
            // An edit replaces the swatch matching the previously selected palette and code. With
            // nothing selected, the new swatch is simply appended, and Validate decides whether
            // that is acceptable.
            var colors = context.Document.Project.ColorSwatches.Where(item => previous is null || item.Palette != previous.Palette || item.Code != previous.Code).Append(color).ToArray();
            // Wraps the local array without copying. This is acceptable because nothing else holds
            // the array.
            var validated = ColorPalette.Validate(ImmutableCollectionsMarshal.AsImmutableArray(colors));
            context.Document.Apply(context.Document.Project with { ColorSwatches = validated }, Strings.PaletteUndo);
            Selected = color;
            Error = null;
        }
        catch (Exception exception)
        {
            Fail(exception);
        }
    }

    [RelayCommand]
    private void RemoveColor()
    {
        if (context.Document.IsReadOnly || Selected is not { } color)
        {
            return;
        }
        // Removes every swatch equal to the selected one. Rooms or catalog entries that used it
        // are left untouched.
        context.Document.Apply(context.Document.Project with { ColorSwatches = ImmutableCollectionsMarshal.AsImmutableArray(context.Document.Project.ColorSwatches.Where(item => item != color).ToArray()) }, Strings.PaletteUndo);
    }

    [RelayCommand]
    private void ApplyRoom()
    {
        if (context.Document.IsReadOnly)
        {
            return;
        }
        try
        {
            var rooms = context.SelectedTags<RoomId>().ToArray();
            var document = context.Document;
            // Every precondition collapses into one message: at least one selected room, a swatch,
            // a surface, and a catalog finish for the chosen code.
            if (rooms.Length == 0 || Selected is not { } color || Surface is not { } surface || CatalogFile.Of(document.Project).Finish(Finish?.Code) is not { } definition)
            {
                Error = Strings.PaletteSelectTarget;
                return;
            }
            var assigned = ColorPalette.WithColor(CatalogFile.Of(document.Project), definition, color);
            // Selected ids that are no longer in the plan are filtered out, so SetItems only
            // updates existing rooms. Only the current floor and variant change.
            var project = (document.Project with { Catalog = assigned.Catalog }).UpdateVariant(document.Floor, document.Variant, plan => plan with { Rooms = plan.Rooms.SetItems(rooms.Where(plan.Rooms.ContainsKey).Select(id => KeyValuePair.Create(id, plan.Rooms[id] with { Finish = plan.Rooms[id].Finish.With(surface.Value, assigned.CatalogCode) }))) });
            document.Apply(project, Strings.PaletteAssignUndo);
            Error = null;
        }
        catch (Exception exception)
        {
            Fail(exception);
        }
    }

    [RelayCommand]
    private void ApplySection()
    {
        if (context.Document.IsReadOnly)
        {
            return;
        }
        try
        {
            var document = context.Document;
            var section = selectedSection();
            // Finds the room that owns the selected section. Single throws if the id occurs twice
            // in that room, and the catch below reports it.
            if (section is null || Selected is not { } color || document.Plan.Rooms.Values.FirstOrDefault(room => room.Finish.WallSections.Any(item => item.Id == section.Id)) is not { } room
                || CatalogFile.Of(document.Project).Finish(room.Finish.WallSections.Single(item => item.Id == section.Id).Finish) is not { } definition)
            {
                Error = Strings.PaletteSelectSection;
                return;
            }
            var assigned = ColorPalette.WithColor(CatalogFile.Of(document.Project), definition, color);
            // Only the matching section's finish code is replaced, and the other sections keep
            // their order.
            var project = (document.Project with { Catalog = assigned.Catalog }).UpdateVariant(document.Floor, document.Variant, plan => plan with { Rooms = plan.Rooms.SetItem(room.Id, room with { Finish = room.Finish with { WallSections = [.. room.Finish.WallSections.Select(item => item.Id == section.Id ? item with { Finish = assigned.CatalogCode } : item)] } }) });
            document.Apply(project, Strings.PaletteAssignUndo);
            Error = null;
        }
        catch (Exception exception)
        {
            Fail(exception);
        }
    }

    [RelayCommand]
    private async Task Import()
    {
        if (context.Document.IsReadOnly)
        {
            return;
        }
        var document = context.Document;
        // Snapshots taken before awaiting, so the merge can later be checked against edits made
        // while the picker or the read was running.
        var before = document.Project;
        var path = await context.Shell.PickPaletteToOpen();
        if (path is null)
        {
            return;
        }
        try
        {
            // The file is read off the UI thread. A read or parse failure ends in Fail and leaves
            // the project unchanged.
            var imported = await Task.Run(() =>
            {
                using var stream = File.OpenRead(path);
                return ColorPalette.Read(stream);
            });
            // Abandons the import if the open document or its project was replaced meanwhile,
            // rather than merging into stale data.
            if (!ReferenceEquals(document, context.Document) || !ReferenceEquals(before, document.Project))
            {
                Error = ZenriZo.App.Resources.Strings.AccessDrawingChanged;
                return;
            }
            document.Apply(before with { ColorSwatches = ColorPalette.Merge(before.ColorSwatches, imported) }, Strings.PaletteUndo);
            Error = null;
        }
        catch (Exception exception)
        {
            Fail(exception);
        }
    }

    [RelayCommand]
    private async Task Export()
    {
        // Captured before the picker opens, so the exported swatches are the ones present when the
        // command started.
        var colors = context.Document.Project.ColorSwatches;
        var path = await context.Shell.PickPaletteToSave();
        if (path is null)
        {
            return;
        }
        // Writes to a uniquely named sibling file first, so an interrupted write never leaves a
        // truncated palette at the target path.
        var temporary = $"{path}.partial-{Guid.NewGuid():N}";
        try
        {
            await Task.Run(() =>
            {
                using var stream = File.Create(temporary);
                ColorPalette.Write(stream, colors);
            });
            // Overwrites any existing file at the chosen path.
            File.Move(temporary, path, true);
            Error = null;
        }
        catch (Exception exception)
        {
            Fail(exception);
        }
        finally
        {
            // The temporary file still exists only if writing or moving failed. Deletion goes
            // through AppLog.Run.
            if (File.Exists(temporary))
            {
                AppLog.Run("Remove incomplete palette output", () => File.Delete(temporary));
            }
        }
    }

    private void Fail(Exception exception)
    {
        AppLog.Error(exception, "Cannot edit, assign or transfer color palette");
        // Any failure shows the same generic message, and the details go only to the log.
        Error = Strings.PaletteInvalid;
    }

    partial void OnSelectedChanged(ColorSwatch? value)
    {
        // Null means a new swatch is being entered, so the fields keep whatever NewColor set.
        if (value is null)
        {
            return;
        }
        Palette = value.Palette;
        Code = value.Code;
        Name = value.Name;
        Rgb = value.Rgb;
        Source = value.Source;
        UsageRights = value.UsageRights;
    }

    /// <summary>
    /// PreviewRgb is computed, so its change notice must be raised by hand.
    /// </summary>
    partial void OnRgbChanged(string value) => OnPropertyChanged(nameof(PreviewRgb));

    /// <summary>
    /// A different surface has a different set of finishes, so the list and the current choice are
    /// rebuilt.
    /// </summary>
    partial void OnSurfaceChanged(Choice<FinishSurface>? value) => RefreshFinishes();
}
