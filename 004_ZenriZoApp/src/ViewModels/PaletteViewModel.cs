/*
 * Lets the user edit a project's color swatches, assign a swatch to room finishes or to one wall
 * section, and import or export palettes. Refresh reloads the swatch list only when the editor's
 * project instance has been replaced. Choosing a surface rebuilds the list of catalog finishes.
 * Each edit builds a new project with `with` expressions and hands it to the document's Apply
 * together with an undo label. Commands that change data do nothing on read-only documents.
 * Exceptions are logged and turned into a localized error message.
 */
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed partial class PaletteViewModel : ObservableObject
{
    private readonly EditorContext editor;
    /// <summary>
    /// Queried each time a section command runs, so it reflects the current selection; it may
    /// return null.
    /// </summary>
    private readonly Func<WallSectionRow?> section;
    /// <summary>
    /// The project last loaded into Colors. It is compared by reference, so Refresh does nothing
    /// until the document holds a different project instance.
    /// </summary>
    private ZenriZo.Domain.Model.Project? shown;

    public PaletteViewModel(EditorContext context, Func<WallSectionRow?> selectedSection)
    {
        editor = context;
        section = selectedSection;
        Surfaces = new[]
        {
            new Choice<FinishSurface>(FinishSurface.Floor, Strings.PaletteFloor),
            new Choice<FinishSurface>(FinishSurface.Walls, Strings.PaletteWalls),
            new Choice<FinishSurface>(FinishSurface.Ceiling, Strings.PaletteCeiling),
            new Choice<FinishSurface>(FinishSurface.Skirting, Strings.PaletteSkirting),
            new Choice<FinishSurface>(FinishSurface.Cornice, Strings.PaletteCornice)
        };
        Colors = Array.Empty<ColorSwatch>();
        Finishes = Array.Empty<FinishOption>();
    }

    public IReadOnlyList<Choice<FinishSurface>> Surfaces { get; }

    [ObservableProperty] public partial IReadOnlyList<ColorSwatch> Colors { get; private set; }

    [ObservableProperty]
    private ColorSwatch? selected;

    [ObservableProperty] private string palette = "";
    [ObservableProperty] private string code = "";
    [ObservableProperty] private string name = "";

    [ObservableProperty]
    private string rgb = "#FFFFFF";

    [ObservableProperty] private string source = "";
    [ObservableProperty] private string usageRights = "";
    [ObservableProperty] private Choice<FinishSurface>? surface;
    [ObservableProperty] public partial IReadOnlyList<FinishOption> Finishes { get; private set; }
    [ObservableProperty] private FinishOption? finish;
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>
    /// Only '#' followed by exactly six hex digits passes. For example "#12AB3" (length 6) or
    /// "#12AB3G" fall back to white, so the preview binding never receives a malformed color.
    /// </summary>
    public string PreviewRgb => Rgb is ['#', .. var hex] && Rgb.Length == 7 && hex.All(char.IsAsciiHexDigit)
        ? Rgb
        : "#FFFFFF";

    public void Refresh()
    {
        var project = editor.Document.Project;
        if (ReferenceEquals(shown, project)) return;
        shown = project;
        var choice = Selected;
        Colors = project.ColorSwatches;
        // The new project holds new swatch instances, so the previous choice is matched by palette
        // and code rather than by reference. If nothing matches, the first swatch is chosen, or
        // null when the list is empty. Setting Selected also overwrites the edit fields.
        Selected = Colors.FirstOrDefault(color => color.Palette == choice?.Palette && color.Code == choice?.Code)
            ?? Colors.FirstOrDefault();
        // Walls is the default surface, used only when none has been chosen yet. The explicit
        // RefreshFinishes call covers the case where Surface was already set and no change event
        // fires.
        Surface ??= Surfaces[1];
        RefreshFinishes();
    }

    private void RefreshFinishes()
    {
        // The previous finish code is kept so the same finish stays selected after the list is
        // rebuilt; otherwise the first finish is chosen.
        var finishCode = Finish?.Code;
        Finishes = Surface is null ? Array.Empty<FinishOption>()
            : CatalogFile.Of(editor.Document.Project).FinishesOf(Surface.Value)
                .Where(finish => finish.Swatch is null)
                .Select(finish => new FinishOption(finish.Code, finish.Name))
                .ToArray();
        Finish = Finishes.FirstOrDefault(item => item.Code == finishCode) ?? Finishes.FirstOrDefault();
    }

    [RelayCommand]
    private void NewColor()
    {
        // OnSelectedChanged returns early on null, so the fields below are reset here instead.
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
        if (editor.Document.IsReadOnly) return;
        try
        {
            // Every field is trimmed, and the RGB value is upper-cased so stored codes have one
            // form.
            var color = new ColorSwatch(Palette.Trim(), Code.Trim(), Name.Trim(), Rgb.Trim().ToUpperInvariant(),
                Source.Trim(), UsageRights.Trim());
            var old = Selected;
            // The entry with the edited swatch's palette and code is dropped and the new swatch
            // appended, so saving an edit replaces it instead of duplicating it. With no
            // selection, this adds a new swatch. If Validate throws, Fail reports it.
            var swatches = ColorPalette.Validate([.. editor.Document.Project.ColorSwatches
                .Where(item => old is null || item.Palette != old.Palette || item.Code != old.Code),
                color]);
            editor.Document.Apply(editor.Document.Project with { ColorSwatches = swatches }, Strings.PaletteUndo);
            Selected = color;
            Error = null;
        }
        catch (Exception exception) { Fail(exception); }
    }

    [RelayCommand]
    private void RemoveColor()
    {
        if (editor.Document.IsReadOnly || Selected is null) return;
        editor.Document.Apply(editor.Document.Project with
        {
            ColorSwatches = [.. editor.Document.Project.ColorSwatches.Where(item => item != Selected)]
        }, Strings.PaletteUndo);
    }

    [RelayCommand]
    private void ApplyRoom()
    {
        if (editor.Document.IsReadOnly) return;
        try
        {
            var rooms = editor.SelectedTags<RoomId>().ToArray();
            // Four things are required: at least one selected room, a swatch, a surface, and a
            // finish code that resolves in the catalog. If any is missing, a hint is shown
            // instead.
            if (rooms.Length == 0 || Selected is not { } color || Surface is not { } target
                || CatalogFile.Of(editor.Document.Project).Finish(Finish?.Code) is not { } finish)
            {
                Error = Strings.PaletteSelectTarget;
                return;
            }
            var document = editor.Document;
            // WithColor yields an updated catalog plus a finish code. That code is then written
            // into each room's finish for the target surface.
            var assigned = ColorPalette.WithColor(CatalogFile.Of(document.Project), finish, color);
            var project = (document.Project with { Catalog = assigned.Catalog })
                .UpdateVariant(document.Floor, document.Variant, plan => plan with
                {
                    Rooms = plan.Rooms.SetItems(rooms.Where(plan.Rooms.ContainsKey).Select(id =>
                        new KeyValuePair<RoomId, Room>(id, plan.Rooms[id] with
                        { Finish = plan.Rooms[id].Finish.With(target.Value, assigned.Code) })))
                });
            document.Apply(project, Strings.PaletteAssignUndo);
            Error = null;
        }
        catch (Exception exception) { Fail(exception); }
    }

    [RelayCommand]
    private void ApplySection()
    {
        if (editor.Document.IsReadOnly) return;
        try
        {
            var document = editor.Document;
            if (section() is not { } current || Selected is not { } color
                || document.Plan.Rooms.Values.FirstOrDefault(room => room.Finish.WallSections
                    .Any(item => item.Id == current.Id)) is not { } room
                || CatalogFile.Of(document.Project).Finish(room.Finish.WallSections
                    .Single(item => item.Id == current.Id).Finish) is not { } finish)
            {
                Error = Strings.PaletteSelectSection;
                return;
            }
            var assigned = ColorPalette.WithColor(CatalogFile.Of(document.Project), finish, color);
            var project = (document.Project with { Catalog = assigned.Catalog })
                .UpdateVariant(document.Floor, document.Variant, plan => plan with
                {
                    Rooms = plan.Rooms.SetItem(room.Id, room with
                    {
                        Finish = room.Finish with
                        {
                            WallSections = [.. room.Finish.WallSections.Select(item => item.Id != current.Id ? item
                                : item with { Finish = assigned.Code })]
                        }
                    })
                });
            document.Apply(project, Strings.PaletteAssignUndo);
            Error = null;
        }
        catch (Exception exception) { Fail(exception); }
    }

    [RelayCommand]
    private async Task Import()
    {
        if (editor.Document.IsReadOnly) return;
        var document = editor.Document;
        // The project is captured before the file dialog and the background read, so later changes
        // can be detected.
        var before = document.Project;
        if (await editor.Shell.PickPaletteToOpen() is not { } path) return;
        try
        {
            var swatches = await Task.Run(() =>
            {
                using var stream = File.OpenRead(path);
                return ColorPalette.Read(stream);
            });
            // The user may have switched documents or edited the project during the awaits.
            // Merging into the stale snapshot would discard those edits, so the import is
            // abandoned with a message.
            if (document != editor.Document || !ReferenceEquals(before, document.Project))
            {
                Error = Strings.AccessDrawingChanged;
                return;
            }
            document.Apply(before with { ColorSwatches = ColorPalette.Merge(before.ColorSwatches, swatches) },
                Strings.PaletteUndo);
            Error = null;
        }
        catch (Exception exception) { Fail(exception); }
    }

    [RelayCommand]
    private async Task Export()
    {
        // The swatches are read before the dialog, so the export matches the state when the
        // command started.
        var colors = editor.Document.Project.ColorSwatches;
        if (await editor.Shell.PickPaletteToSave() is not { } path) return;
        // The file is written to a uniquely named file beside the target and moved over it only
        // after the write completes. A failed write therefore leaves any existing palette file
        // untouched.
        var temporary = path + ".partial-" + Guid.NewGuid().ToString("N");
        try
        {
            await Task.Run(() =>
            {
                using var stream = File.Create(temporary);
                ColorPalette.Write(stream, colors);
            });
            File.Move(temporary, path, true);
            Error = null;
        }
        catch (Exception exception) { Fail(exception); }
        finally
        {
            // If the move never happened, the leftover temporary file is deleted; AppLog.Run wraps
            // the deletion.
            if (File.Exists(temporary)) AppLog.Run("Remove incomplete palette output", () => File.Delete(temporary));
        }
    }

    private void Fail(Exception exception)
    {
        AppLog.Error(exception, "Cannot edit, assign or transfer color palette");
        Error = Strings.PaletteInvalid;
    }

    /// <summary>
    /// Copies the chosen swatch into the edit fields. A null selection leaves the fields alone so
    /// NewColor can reset them itself.
    /// </summary>
    partial void OnSelectedChanged(ColorSwatch? value)
    {
        if (value is null) return;
        Palette = value.Palette;
        Code = value.Code;
        Name = value.Name;
        Rgb = value.Rgb;
        Source = value.Source;
        UsageRights = value.UsageRights;
    }

    /// <summary>
    /// PreviewRgb is computed from Rgb, so its change has to be raised by hand.
    /// </summary>
    partial void OnRgbChanged(string value) => OnPropertyChanged(nameof(PreviewRgb));
    partial void OnSurfaceChanged(Choice<FinishSurface>? value) => RefreshFinishes();
}
