using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Room properties edited in place: name, type, ceiling height, and what the
/// surface finish follows for each surface. Edits apply back to the selected rooms through
/// the document, so undo and the rest of the plan follow it.
/// </summary>
public sealed partial class RoomPropertiesViewModel : ObservableObject
{
    private readonly Func<ProjectDocument> document;
    private RoomId[] rooms = [];
    private bool refreshing;

    public RoomPropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        WallFinishes = new WallFinishViewModel(this.document);
        Rough = new RoughViewModel(this.document);
        FloorZones = new FloorZonesViewModel(this.document);
        CeilingZones = new CeilingZonesViewModel(this.document);
        Lighting = new LightingDesignViewModel(this.document);
        Bathroom = new BathroomRoomViewModel(this.document);
        Climate = new RoomClimateViewModel(this.document);
        Flooring = new TilingViewModel(this.document, FinishSurface.Floor);
        WallTiles = new TilingViewModel(this.document, FinishSurface.Walls);

        var types = new List<Choice<RoomType>>();
        types.AddRange(Enum.GetValues<RoomType>().Select(type => new Choice<RoomType>(type, TypeName(type))));
        Types = new ItemList<Choice<RoomType>>(types);
        Measurements = "";
        Finishes = [];
        Works = [];
        ToMeasure = "";
        // The initial empty texts must not reach Apply; the flag keeps construction from editing
        // the document.
        refreshing = true;
        NameText = "";
        HeightText = "";
        refreshing = false;
    }

    /// <summary>Wall colours of the selected room.</summary>
    public WallFinishViewModel WallFinishes { get; }

    /// <summary>Shell and services work of the selected room.</summary>
    public RoughViewModel Rough { get; }

    /// <summary>Floor build-up of the selected room, per zone.</summary>
    public FloorZonesViewModel FloorZones { get; }

    /// <summary>Ceiling build-up of the selected room, per zone.</summary>
    public CeilingZonesViewModel CeilingZones { get; }

    /// <summary>Lighting of the selected room.</summary>
    public LightingDesignViewModel Lighting { get; }

    /// <summary>Wet-room settings of the selected room.</summary>
    public BathroomRoomViewModel Bathroom { get; }

    /// <summary>Heating of the selected room.</summary>
    public RoomClimateViewModel Climate { get; }

    /// <summary>Tiles on the floor.</summary>
    public TilingViewModel Flooring { get; }

    /// <summary>Tiles on the wall.</summary>
    public TilingViewModel WallTiles { get; }

    public IReadOnlyList<Choice<RoomType>> Types { get; }

    /// <summary>Whether any room is selected.</summary>
    public bool HasSelection => rooms.Length > 0;

    public string Heading => string.Format(CultureInfo.CurrentCulture, Strings.SelectedRooms, rooms.Length);

    [ObservableProperty]
    public partial string NameText { get; set; }

    [ObservableProperty]
    public partial Choice<RoomType>? Type { get; set; }

    [ObservableProperty]
    public partial string HeightText { get; set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>Area, perimeter and volume of the selected room, read from the drawing,
    /// with the ceiling finish's own deductions when one is laid.</summary>
    public string Measurements { get; private set; }

    /// <summary>What is still to be measured in the selected room.</summary>
    public string ToMeasure { get; private set; }

    /// <summary>Whether each room work in the catalogue is done in the selected room.</summary>
    public IReadOnlyList<RoomWorkChoice> Works { get; private set; }

    /// <summary>What the surface follows, the room's type or a finish chosen for the room. One per
    /// surface that has finishes in the catalogue, in the surface order.</summary>
    public IReadOnlyList<RoomFinishPicker> Finishes { get; private set; }

    public bool HasFinishes => Finishes.Count > 0;

    partial void OnNameTextChanged(string value)
    {
        if (refreshing)
        {
            return;
        }
        // Surrounding spaces are trimmed and a blank name is stored as null, so DisplayName falls
        // back to the type's word.
        Apply(room => room with { Name = string.IsNullOrWhiteSpace(value) ? null : value.Trim() });
    }

    partial void OnTypeChanged(Choice<RoomType>? value)
    {
        if (refreshing || value is null)
        {
            return;
        }
        Apply(room => room with { Type = value.Value });
    }

    partial void OnHeightTextChanged(string value)
    {
        if (refreshing)
        {
            return;
        }
        // Clearing the text removes the room's own height. Blank input is never an error.
        if (value.Trim().Length == 0)
        {
            Apply(room => room with { CeilingHeight = null });
            return;
        }
        // A bare number is read in millimetres. Zero, negative or unreadable input only sets Error
        // and leaves the rooms unchanged.
        if (Length.TryParse(value, LengthUnit.Millimetre, out var height) && height.IsPositive)
        {
            Apply(room => room with { CeilingHeight = height });
            return;
        }
        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    public static string TypeName(RoomType type) => type switch
    {
        RoomType.Living => Strings.RoomLiving,
        RoomType.Bedroom => Strings.RoomBedroom,
        RoomType.Kitchen => Strings.RoomKitchen,
        RoomType.Bathroom => Strings.RoomBathroom,
        RoomType.Toilet => Strings.RoomToilet,
        RoomType.Corridor => Strings.RoomCorridor,
        RoomType.Hall => Strings.RoomHall,
        RoomType.Storage => Strings.RoomStorage,
        RoomType.Balcony => Strings.RoomBalcony,
        RoomType.Loggia => Strings.RoomLoggia,
        RoomType.Other => Strings.RoomOther,
        _ => Strings.RoomUnspecified
    };

    /// <summary>What the room is called on screen and in the lists: its own name or else the
    /// word for its type.</summary>
    public static string DisplayName(Room? room) => room?.Name ?? TypeName(room?.Type ?? RoomType.Unspecified);

    /// <summary>Shows the rooms selected in the drawing. Only rooms are edited;
    /// a selection of walls is left alone.</summary>
    public void Show(IEnumerable<RoomId> selected)
    {
        var current = document();
        var all = current.Plan.Rooms;
        // Ids no longer in the plan are dropped here, so the count in Heading, the "all[id]"
        // lookup below and every Apply later see only rooms that still exist.
        rooms = selected.Where(all.ContainsKey).ToArray();
        var chosen = rooms.Select(id => all[id]).ToArray();
        // Setting the bound properties raises their change handlers; while this flag is up those
        // handlers and Apply return early, so showing a selection never writes back to the
        // document or adds an undo step. The finally block lowers it even if a lookup throws.
        refreshing = true;
        try
        {
            // A missing name counts as the empty text, so rooms with no name and rooms named ""
            // agree; any disagreement leaves the field empty.
            var names = chosen.Select(room => room.Name ?? "").Distinct().ToArray();
            NameText = names is [var name] ? name : "";
            var types = chosen.Select(room => room.Type).Distinct().ToArray();
            // Type stays null when the selected rooms differ; OnTypeChanged ignores null, so a
            // mixed selection is never forced to one type.
            Type = types is [var type] ? Types.First(choice => choice.Value == type) : null;
            var heights = chosen.Select(room => room.CeilingHeight).Distinct().ToArray();
            // Only a single shared, set height is shown; two different heights or a shared missing
            // height both give an empty field.
            HeightText = heights is [{ } height] ? height.Format(LengthUnit.Millimetre) : "";
            // Measurements, survey gaps, works and the per-room panels are shown for exactly one
            // room; with none or several they are empty or given null.
            Measurements = chosen is [var measured] ? Describe(current, measured) : "";
            ToMeasure = chosen is [var gaps] ? Gaps(current, gaps) : "";
            Works = chosen is [var work] ? WorksOf(current, work) : [];
            Finishes = FinishesOf(CatalogFile.Of(current.Project), chosen);
            WallFinishes.Show(chosen is [var wallsOf] ? wallsOf : null);
            Flooring.Show(chosen is [var flooringOf] ? flooringOf : null);
            WallTiles.Show(chosen is [var wallOf] ? wallOf : null);
            Rough.Show(chosen is [var roughOf] ? roughOf : null);
            FloorZones.Show(chosen is [var floorZoneOf] ? floorZoneOf : null);
            CeilingZones.Show(chosen is [var ceilingZoneOf] ? ceilingZoneOf : null);
            Lighting.Show(chosen is [var lightingOf] ? lightingOf : null);
            Bathroom.Show(chosen is [var wetOf] ? wetOf : null);
            Climate.Show(chosen is [var heatedOf] ? heatedOf : null);
            Error = null;
            // These properties have no setter that raises change events, so they are announced by
            // hand after the new values are in place.
            OnPropertyChanged(nameof(HasSelection));
            OnPropertyChanged(nameof(Heading));
            OnPropertyChanged(nameof(Measurements));
            OnPropertyChanged(nameof(ToMeasure));
            OnPropertyChanged(nameof(Works));
            OnPropertyChanged(nameof(Finishes));
            OnPropertyChanged(nameof(HasFinishes));
        }
        finally
        {
            refreshing = false;
        }
    }

    /// <summary>The selected room's area, perimeter and volume.</summary>
    private static string Describe(ProjectDocument current, Room room)
    {
        // The outline comes from walls detected in the proposed view; a room the detection cannot
        // match gives null, and the panel shows nothing rather than zero figures.
        var outline = RoomDetection.OutlineOf(room, RoomDetection.Detect(current.Walls, PlanView.ToBe));
        if (outline is null)
        {
            return "";
        }
        // The floor's ceiling height is handed on here; the room's own height, where set, is read
        // from the room by the volume calculations.
        var height = current.Project.Floor(current.Floor).CeilingHeight;
        // A ceiling finish gives the room its own volume, where the plain height is the
        // rule for a room that has none.
        var volume = room.Finish.CeilingZones.IsEmpty
                ? RoomAreas.VolumeCubicMetres(outline.Area, room, height)
                : CeilingFinishLayout.OfRoom(current.Plan, room, outline, height).VolumeCubicMetres;
        return string.Format(CultureInfo.CurrentCulture, Strings.RoomMeasurements,
            outline.Area.Format(),
            outline.Perimeter.In(LengthUnit.Metre).ToString("0.00", CultureInfo.CurrentCulture),
            volume.ToString("0.0", CultureInfo.CurrentCulture));
    }

    /// <summary>What the room's survey still lacks.</summary>
    private static string Gaps(ProjectDocument current, Room room)
    {
        var outline = RoomDetection.OutlineOf(room, RoomDetection.Detect(current.Walls, PlanView.ToBe));
        if (outline is null)
        {
            return "";
        }
        // Both counts are shown against the total number of faces, e.g. 3 of 8 faces without a
        // dimension.
        var found = SurveyGaps.Of(current.Plan, room, outline);
        if (found.IsComplete)
        {
            return Strings.SurveyComplete;
        }
        var lines = new List<string> { Strings.SurveyToMeasure };
        if (found.FacesWithoutDimension > 0)
        {
            lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.SurveyNoDimension,
                found.FacesWithoutDimension, found.Faces));
        }
        if (found.FacesWithoutSurvey > 0)
        {
            lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.SurveyNoDeviation,
                found.FacesWithoutSurvey, found.Faces));
        }
        if (found.HeightMissing)
        {
            lines.Add(Strings.SurveyNoHeight);
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// One picker per surface the catalogue has finishes for, showing the finish the
    /// selected rooms agree on; each change is written back to the rooms.
    /// </summary>
    private IReadOnlyList<RoomFinishPicker> FinishesOf(Catalog catalog, Room[] chosen)
    {
        // With no finishes in the catalogue or no room selected there is nothing to pick, and
        // HasFinishes turns false.
        if (catalog.Finishes.IsEmpty || chosen.Length == 0)
        {
            return [];
        }
        var pickers = new List<RoomFinishPicker>();
        // Surfaces are taken in enum order and only those with at least one catalogue finish get a
        // picker.
        pickers.AddRange(Enum.GetValues<FinishSurface>()
            .Where(surface => catalog.FinishesOf(surface).Any())
            .Select(surface =>
            {
                // Names the finish the type gives when every selected room agrees on it.
                var label = chosen.Select(room =>
                    {
                        // What the room's type alone gives, ignoring a finish chosen on the room.
                        var set = room with { Finish = RoomFinish.ByType };
                        // The finish is looked up as if the room followed its type, so the first
                        // option can name what "by type" would give even when a finish was chosen
                        // on the room.
                        return catalog.FinishOf(set, surface)?.Name;
                    })
                    .Distinct().ToArray() is [var one] && one is not null
                        ? string.Format(CultureInfo.CurrentCulture, Strings.RoomFinishByTypeOf, one)
                        : Strings.RoomFinishByType;
                // The first option, with a null code, always stands for following the room's type.
                var options = new List<FinishOption> { new(null, label) };
                options.AddRange(catalog.FinishesOf(surface)
                    .Select(finish => new FinishOption(finish.Code, finish.Name)));
                var codes = chosen.Select(room =>
                    {
                        // A code whose catalogue finish is missing or belongs to another surface
                        // is treated as following the type, so the picker never shows an option it
                        // does not list.
                        var finish = catalog.Finish(room.Finish.For(surface));
                        return finish?.Surface == surface ? room.Finish.For(surface) : null;
                    })
                    .Distinct().ToArray();
                // Choice is null when the rooms differ. When they agree, First assumes the shared
                // code is among the options; the check above gives only null or a code of this
                // surface.
                FinishOption? choice = codes is [var code] ? options.First(option => option.Code == code) : null;
                // The change is applied to every selected room with its own undo label; writing
                // one surface keeps the room's other surfaces as they are.
                Action<FinishSurface, string?> changed = (changedSurface, value) =>
                    Apply(room => room with { Finish = room.Finish.With(changedSurface, value) },
                        Strings.UndoRoomFinish);
                return new RoomFinishPicker(surface, SurfaceName(surface), options, choice, changed);
            }));
        return new ItemList<RoomFinishPicker>(pickers);
    }

    private static string SurfaceName(FinishSurface surface) => surface switch
    {
        FinishSurface.Floor => Strings.RoomFinishFloor,
        FinishSurface.Walls => Strings.RoomFinishWalls,
        FinishSurface.Skirting => Strings.RoomFinishSkirting,
        FinishSurface.Ceiling => Strings.RoomFinishCeiling,
        _ => Strings.RoomFinishCornice
    };

    /// <summary>
    /// The room works the catalogue lists, each ticked as the room's type suggests unless
    /// a choice was recorded for this room.
    /// </summary>
    private static IReadOnlyList<RoomWorkChoice> WorksOf(ProjectDocument current, Room room)
    {
        var catalog = CatalogFile.Of(current.Project);
        var works = new List<RoomWorkChoice>();
        works.AddRange(catalog.Works.Where(work => work.Scope == WorkScope.Room).Select(work =>
        {
            var place = new WorkPlace(work.Code, room.Id);
            // The default comes from the room's type. A recorded choice overrides it.
            var byType = catalog.IsDoneByDefault(work, room);
            var isOn = current.Project.Estimate.Choices.GetValueOrDefault(place, byType);
            return new RoomWorkChoice(work.Name, isOn, ticked =>
            {
                // The estimate is read again when the box is ticked, not when the list was built,
                // so choices made since then are kept.
                var estimate = current.Project.Estimate;
                // Back to following the room when the choice is what the room suggests.
                var choices = ticked == byType
                    ? estimate.Choices.Remove(place)
                    : estimate.Choices.SetItem(place, ticked);
                current.Apply(current.Project with { Estimate = estimate with { Choices = choices } },
                    Strings.UndoRoomWorks);
            });
        }));
        return new ItemList<RoomWorkChoice>(works);
    }

    /// <summary>Edits the selected rooms through the document, so undo and the rest of the
    /// plan follow the same path as any other change.</summary>
    private void Apply(Func<Room, Room> change, string? undo = null)
    {
        // This stops writes that come from property changes while Show is filling the fields.
        if (refreshing)
        {
            return;
        }
        Error = null;
        // The selection is copied before the edit; ids the plan no longer holds are skipped inside
        // the edit rather than failing the lookup.
        var selected = rooms;
        // The whole selection changes in one plan edit, so a single undo step covers all rooms.
        // The change runs on each room as the plan holds it at that moment.
        document().EditPlan(plan => plan with
        {
            Rooms = selected.Where(plan.Rooms.ContainsKey).Aggregate(
                plan.Rooms, (current, id) => current.SetItem(id, change(current[id])))
        }, undo ?? Strings.UndoRoomProperties);
    }
}

/// <summary>What a surface follows and the finishes the catalogue offers for it, one picker
/// per surface.</summary>
public sealed class RoomFinishPicker
{
    public RoomFinishPicker(FinishSurface surface, string name, IReadOnlyList<FinishOption> options,
        FinishOption? choice, Action<FinishSurface, string?> changed)
    {
        Surface = surface;
        Name = name;
        Options = options;
        this.choice = choice;
        this.changed = changed;
    }

    public FinishSurface Surface { get; }

    /// <summary>The surface's name on the field.</summary>
    public string Name { get; }

    /// <summary>Following the type first, then each finish of the catalogue.</summary>
    public IReadOnlyList<FinishOption> Options { get; }

    /// <summary>The choice it shows, or null where the selected rooms differ; choosing one sets
    /// it on the rooms.</summary>
    public FinishOption? Choice
    {
        get => choice;
        set
        {
            choice = value;
            if (value is not null) Set(Surface, value.Code);
        }
    }

    private FinishOption? choice;

    private readonly Action<FinishSurface, string?> changed;

    /// <summary>Gives the surface its own finish, or back to following the room's type.</summary>
    public void Set(FinishSurface surface, string? code) => changed(surface, code);
}

/// <summary>What a finish field can name.</summary>
public sealed class FinishOption
{
    public FinishOption(string? code, string name)
    {
        Code = code;
        Name = name;
    }

    /// <summary>The catalogue code, or null to follow the room's type.</summary>
    public string? Code { get; }

    /// <summary>The name shown for the option.</summary>
    public string Name { get; }
}
