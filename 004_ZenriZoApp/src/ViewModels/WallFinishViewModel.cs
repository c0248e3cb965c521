/*
 * Keeps the wall-finishing panel for one room. Show rebuilds everything from the current document:
 * the finish choices, the wall faces (from the detected room outline), the section rows, the
 * wallpaper fields and the square-metre totals. Each command parses its text fields as millimetre
 * lengths and passes its change to Apply. Apply rewrites the room's RoomFinish inside the plan
 * under one undo label. The roomId set by Show is the only link to the room, so commands make no
 * edit while it is null.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Finishing of a room's walls: the finish and height of the lower band, finished
/// wall sections on single faces and the wallpaper settings.
/// </summary>
public sealed partial class WallFinishViewModel : ObservableObject
{
    /// <summary>
    /// Called again on each Show, Apply and tile lookup, so every read sees the document as it is
    /// at that moment.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    /// <summary>
    /// Apply looks this id up in the plan again, so an edit becomes a no-op once the room has left
    /// the plan.
    /// </summary>
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    /// <summary>
    /// True only while Show reassigns fields, so that OnFaceChanged leaves the typed End alone
    /// during a rebuild.
    /// </summary>
    private bool refreshing;

    /// <summary>
    /// Lists stay empty and IsAvailable stays false until Show is first called; the text fields
    /// start as millimetre strings.
    /// </summary>
    public WallFinishViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        Finishes = [];
        Faces = [];
        Sections = [];
        Quantities = "";
        Start = "0";
        Bottom = "0";
        End = "1000";
        Top = "1200";
        PaperWidth = "1060";
        RollLength = "10050";
        Repeat = "0";
        Shift = "0";
        Trim = "100";
    }

    /// <summary>The finishes offered for each wall band (the first choice is none).</summary>
    public IReadOnlyList<FinishOption> Finishes { get; private set; }

    /// <summary>The visible wall faces of the room.</summary>
    public IReadOnlyList<WallFaceOption> Faces { get; private set; }

    /// <summary>Finished wall sections of the selected room.</summary>
    public IReadOnlyList<WallSectionRow> Sections { get; private set; }

    /// <summary>Per-finish square-metre totals of the room.</summary>
    public string Quantities { get; private set; }

    /// <summary>
    /// A FinishOption whose Code is null stands for the "none" choice.
    /// </summary>
    [ObservableProperty] private FinishOption? lowerFinish;
    [ObservableProperty] private string lowerHeight = "0";
    [ObservableProperty] private WallFaceOption? face;
    [ObservableProperty] private FinishOption? sectionFinish;
    [ObservableProperty] private WallSectionRow? selectedSection;
    [ObservableProperty] private string start;
    [ObservableProperty] private string end;
    [ObservableProperty] private string bottom;
    [ObservableProperty] private string top;
    [ObservableProperty] private string paperWidth;
    [ObservableProperty] private string rollLength;
    [ObservableProperty] private string repeat;
    [ObservableProperty] private string shift;
    [ObservableProperty] private string trim;
    /// <summary>
    /// Set by Read and the validation in the commands; within this class only Show clears it.
    /// </summary>
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>Loads the active room's finishing settings and surfaces.</summary>
    public void Show(Room? room)
    {
        var document = this.document();
        // Captured before any rebuild so the old face and section can be found again in the new
        // lists.
        var retained = Face;
        var retainedSection = SelectedSection?.Id;
        roomId = room?.Id;
        refreshing = true;

        var catalog = CatalogFile.Of(document.Project);
        // The "none" entry is always at index 0, which the lower-finish fallback in Show relies
        // on.
        var choices = new List<FinishOption> { new(null, Strings.WallLowerNone) };
        choices.AddRange(catalog
            .FinishesOf(FinishSurface.Walls)
            .Select(finish => new FinishOption(finish.Code, finish.Name)));
        Finishes = choices;
        OnPropertyChanged(nameof(Finishes));

        // Empty when there is no room or no outline is detected for it, which leaves Faces empty
        // and Quantities blank.
        IReadOnlyList<WallElevation> elevations = room is not null
            && RoomDetection.OutlineOf(room,
                RoomDetection.Detect(document.Walls, PlanView.ToBe)) is { } outline
            ? WallFinishLayout.OfRoom(document.Plan, room, outline,
                document.Project.Floor(document.Floor).CeilingHeight, catalog)
            : [];

        var faces = new List<WallFaceOption>();
        faces.AddRange(elevations.Select((elevation, index) => new WallFaceOption(
            elevation.Wall.Id, elevation.Face.Side,
            string.Format(CultureInfo.CurrentCulture, Strings.WallFaceLabel,
                index + 1, elevation.Face.Length.Millimetres),
            elevation.Face.Length)));
        Faces = faces;
        OnPropertyChanged(nameof(Faces));
        // The face set follows the geometry, so re-select by wall + side rather
        // than trusting the previously selected object across rebuilds.
        Face = Faces.FirstOrDefault(face => face.Wall == retained?.Wall && face.Side == retained.Side)
            ?? Faces.FirstOrDefault();

        // Keeps the previous finish code if the catalog still offers it, otherwise takes the first
        // real finish; this is null only when the catalog has no wall finishes.
        SectionFinish = Finishes.FirstOrDefault(finish => finish.Code == SectionFinish?.Code && finish.Code is not null)
            ?? Finishes.FirstOrDefault(finish => finish.Code is not null);
        // Falls back to the "none" entry when the room's code is null or no longer in the catalog.
        LowerFinish = Finishes.FirstOrDefault(finish => finish.Code == room?.Finish.LowerWalls)
            ?? Finishes[0];
        LowerHeight = Number(room?.Finish.LowerWallHeight ?? Length.Zero);

        var sections = new List<WallSectionRow>();
        sections.AddRange((room?.Finish.WallSections ?? [])
            .Select(section =>
            {
                // A section whose wall and side match no current face still gets a row, labelled
                // as missing, so it can still be removed.
                var faceLabel = Faces.FirstOrDefault(face => face.Wall == section.Wall && face.Side == section.Side)?.Label
                    ?? Strings.WallFaceMissing;
                var limits = string.Format(CultureInfo.CurrentCulture, Strings.WallSectionLabel, faceLabel,
                    catalog.Finish(section.Finish)?.Name ?? section.Finish,
                    section.Start.Millimetres, section.End.Millimetres,
                    section.Bottom.Millimetres, section.Top.Millimetres);
                // Shows the tile size with up to two decimals, for example 297.5 by 200 as " ·
                // 297.5 × 200 мм".
                var tiles = section.Tiles is { } grid
                    ? string.Create(CultureInfo.CurrentCulture,
                        $" · {grid.Length.Millimetres:0.##} × {grid.Width.Millimetres:0.##} мм")
                    : "";
                return new WallSectionRow(section.Id, limits + tiles);
            }));
        Sections = sections;
        OnPropertyChanged(nameof(Sections));
        // Becomes null when the previously selected section no longer exists.
        SelectedSection = Sections.FirstOrDefault(section => section.Id == retainedSection);

        var settings = room?.Finish.Wallpaper ?? WallpaperSettings.Default;
        PaperWidth = Number(settings.Width);
        RollLength = Number(settings.RollLength);
        Repeat = Number(settings.Repeat);
        Shift = Number(settings.PatternShift);
        Trim = Number(settings.Trim);

        // Regions are grouped by finish code across all faces, so 4.2 m² and 3.1 m² of one finish
        // give one line of 7.3; a code without a catalog name uses the "not chosen" label.
        Quantities = string.Join(Environment.NewLine,
            elevations.SelectMany(elevation => elevation.Finishes)
                .GroupBy(region => region.Finish)
                .Select(group => string.Format(CultureInfo.CurrentCulture,
                    Strings.WallFinishQuantity,
                    catalog.Finish(group.Key)?.Name ?? Strings.FinishNotChosen,
                    group.Sum(region => region.SquareMetres))));

        // The flag is cleared only after all assignments. The lists have no generated change
        // notification of their own, so each is announced by hand before its choice is made from it.
        Error = null;
        refreshing = false;
        OnPropertyChanged(nameof(IsAvailable));
        OnPropertyChanged(nameof(Quantities));
    }

    [RelayCommand]
    private void ApplyLower()
    {
        // On a parse failure Read has already set Error, so the method just returns.
        if (!Read(LowerHeight, out var height))
        {
            return;
        }

        // LowerWalls becomes null when the "none" option is chosen.
        Apply(finish => finish with { LowerWalls = LowerFinish?.Code, LowerWallHeight = height });
    }

    [RelayCommand]
    private void AddSection()
    {
        // With no face or no real finish selected it returns without setting Error; bad text gets
        // an Error from Read.
        if (Face is not { } face || SectionFinish?.Code is not { } finish
            || !Read(Start, out var start) || !Read(End, out var end)
            || !Read(Bottom, out var bottom) || !Read(Top, out var top))
        {
            return;
        }

        // On a 3000 mm face, start 500 with end 3200 is rejected, and so is end equal to start;
        // negative values never get here because Read refuses them.
        if (end <= start || top <= bottom || end > face.Length)
        {
            Error = Strings.WallSectionInvalid;
            return;
        }

        // The new Guid is how removal, tile setting and reselection after Show find this section.
        var section = new WallFinishSection(Guid.NewGuid(), face.Wall, face.Side, finish,
            start, end, bottom, top);
        Apply(finish => finish with { WallSections = finish.WallSections.Add(section) });
    }

    [RelayCommand]
    private void RemoveSection()
    {
        if (SelectedSection is not { } selected)
        {
            return;
        }

        // Filters by Id, so an id that is already gone leaves the list as it was.
        Apply(finish => finish with
        {
            WallSections = finish.WallSections
                .Where(section => section.Id != selected.Id)
                .ToImmutableArray(),
        });
    }

    /// <summary>Sets the active room's wall grid on the selected section only.</summary>
    [RelayCommand]
    private void SetSectionTiles()
    {
        if (roomId is not { } id || SelectedSection is not { } section)
        {
            return;
        }

        // The grid is taken from the room's WallTiles in the current plan when the command runs,
        // not from a cached copy.
        if (!document().Plan.Rooms.TryGetValue(id, out var room))
        {
            return;
        }

        var grid = room.Finish.WallTiles;
        if (grid is null)
        {
            Error = Strings.WallTileSectionHint;
            return;
        }

        Apply(finish => finish with
        {
            WallSections = finish.WallSections
                .Select(current => current.Id == section.Id ? current with { Tiles = grid } : current)
                .ToImmutableArray(),
        });
    }

    [RelayCommand]
    private void ClearSectionTiles()
    {
        if (SelectedSection is not { } section)
        {
            return;
        }

        // Removes the grid from the selected section only; the room's own WallTiles is not
        // touched.
        Apply(finish => finish with
        {
            WallSections = finish.WallSections
                .Select(current => current.Id == section.Id ? current with { Tiles = null } : current)
                .ToImmutableArray(),
        });
    }

    [RelayCommand]
    private void ApplyWallpaper()
    {
        if (!Read(PaperWidth, out var width) || !Read(RollLength, out var roll)
            || !Read(Repeat, out var repeat) || !Read(Shift, out var shift)
            || !Read(Trim, out var pieceTrim))
        {
            return;
        }

        var settings = new WallpaperSettings(width, roll, repeat, shift, pieceTrim);
        // Beyond the settings' own IsValid check, a width under 100 mm or a roll under 1000 mm is
        // refused; a 50 mm width, for example, sets WallpaperInvalid.
        if (!settings.IsValid || width.Millimetres < 100m || roll.Millimetres < 1000m)
        {
            Error = Strings.WallpaperInvalid;
            return;
        }

        Apply(finish => finish with { Wallpaper = settings });
    }

    private bool Read(string text, out Length length)
    {
        // Zero is accepted and negative lengths are refused, so every parsed field is at least 0
        // mm.
        if (Length.TryParse(text, LengthUnit.Millimetre, out length) && length.Millimetres >= 0m)
        {
            return true;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
        return false;
    }

    private void Apply(Func<RoomFinish, RoomFinish> change)
    {
        if (roomId is not { } id)
        {
            return;
        }

        var document = this.document();
        // A room missing from the plan returns the plan unchanged; otherwise only that room's
        // Finish is replaced through the given change.
        document.EditPlan(plan => plan.Rooms.TryGetValue(id, out var room)
            ? plan with { Rooms = plan.Rooms.SetItem(id, room with { Finish = change(room.Finish) }) }
            : plan, Strings.UndoRoomFinish);
    }

    /// <summary>
    /// The output is formatted in millimetres, the same unit Read parses, so a value shown by Show
    /// reads back to the same length.
    /// </summary>
    private static string Number(Length length) => length.Format(LengthUnit.Millimetre);

    /// <summary>A newly chosen face makes its full length the default end of a section.</summary>
    partial void OnFaceChanged(WallFaceOption? value)
    {
        // When Show reselects a face, refreshing is true, so the rebuild does not reset End.
        if (!refreshing && value is not null)
        {
            End = Number(value.Length);
        }
    }
}
