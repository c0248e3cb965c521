/*
 * Edits the floor heating zones stored in one room's climate design. Show loads a room, rebuilds
 * the device and zone choices and recomputes the summary text. Selecting a zone copies its values
 * into string drafts through OnSelectedChanged, and New resets them. Draft parses those strings
 * into a FloorHeatingZone. Apply saves the zone with its existing outline, while Draw stores a
 * snapshot so that CompletePolygon can later save the zone with a drawn outline. Save checks the
 * outline against the room, writes it as one undoable plan edit, then reloads through Show.
 */
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>Invariant climate draft and commit workflow for one room-owned floor heating zone.</summary>
public sealed partial class FloorHeatingViewModel : ObservableObject
{
    /// <summary>
    /// Invoked on every use instead of being cached, so each step reads the current document
    /// revision.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    /// <summary>
    /// Null means no room is loaded, and every command that needs a room then returns without doing
    /// anything.
    /// </summary>
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    /// <summary>
    /// Snapshot taken by Draw and consumed by CompletePolygon; null when no drawing is pending.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, VariantId Variant, RoomId Room, FloorHeatingZone Zone)? drawing;

    /// <summary>Creates floor heating input.</summary>
    public FloorHeatingViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        // One choice per enum value in declaration order; New uses the first entry as the default
        // kind.
        Kinds = [.. Enum.GetValues<FloorHeatingKind>().Select(kind => new Choice<FloorHeatingKind>(kind, KindName(kind)))];
    }

    /// <summary>Stored kinds.</summary>
    public IReadOnlyList<Choice<FloorHeatingKind>> Kinds { get; }

    /// <summary>Room zones.</summary>
    [ObservableProperty]
    public partial IReadOnlyList<Choice<FloorHeatingZone>> Zones { get; private set; } = [];

    /// <summary>Assignable devices.</summary>
    [ObservableProperty]
    public partial IReadOnlyList<Choice<Guid?>> Devices { get; private set; } = [];

    /// <summary>Selected zone.</summary>
    [ObservableProperty]
    public partial Choice<FloorHeatingZone>? Selected { get; set; }

    /// <summary>Selected floor heating kind.</summary>
    [ObservableProperty]
    public partial Choice<FloorHeatingKind>? Kind { get; set; }

    /// <summary>Thermostat selection.</summary>
    [ObservableProperty]
    public partial Choice<Guid?>? Thermostat { get; set; }

    /// <summary>Sensor selection.</summary>
    [ObservableProperty]
    public partial Choice<Guid?>? Sensor { get; set; }

    /// <summary>Name draft.</summary>
    [ObservableProperty]
    public partial string? Name { get; set; } = "";

    /// <summary>Specific heat draft.</summary>
    [ObservableProperty]
    public partial string? WattsPerSquareMetre { get; set; } = "0";

    /// <summary>Rated watts draft.</summary>
    [ObservableProperty]
    public partial string? RatedWatts { get; set; } = "0";

    /// <summary>Cable heat draft.</summary>
    [ObservableProperty]
    public partial string? WattsPerMetre { get; set; } = "0";

    /// <summary>Spacing draft.</summary>
    [ObservableProperty]
    public partial string? Spacing { get; set; } = "0";

    /// <summary>Leads draft.</summary>
    [ObservableProperty]
    public partial string? Leads { get; set; } = "0";

    /// <summary>Reserve draft.</summary>
    [ObservableProperty]
    public partial string? Reserve { get; set; } = "0";

    /// <summary>Source draft.</summary>
    [ObservableProperty]
    public partial string? Source { get; set; } = "";

    /// <summary>Computed summary.</summary>
    [ObservableProperty]
    public partial string Summary { get; private set; } = "";

    /// <summary>Last visible rejection.</summary>
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>Localized kind name.</summary>
    public static string KindName(FloorHeatingKind kind) => kind switch
    {
        FloorHeatingKind.Cable => Strings.HeatFloorCable,
        FloorHeatingKind.Mat => Strings.HeatFloorMat,
        FloorHeatingKind.Film => Strings.HeatFloorFilm,
        _ => Strings.HeatFloorWater
    };

    /// <summary>Loads editable floor heating zones for one selected room.</summary>
    public void Show(Room? room)
    {
        // The previous selection id is kept only when the same room is shown again, as happens
        // after Save reloads it.
        var switchedRoom = roomId != room?.Id;
        var id = switchedRoom ? null : Selected?.Value.Id;
        roomId = room?.Id;
        // The first entry has a null value so a thermostat or sensor can be left unassigned.
        // Labels fall back from the fixture label to the catalog type name to the raw type.
        Devices = [new Choice<Guid?>(null, Strings.HeatFloorDeviceMissing), .. document().Plan.Fixtures.Values
            .Select(fixture => new Choice<Guid?>(fixture.Id.Value, fixture.Label ?? FixtureCatalog.Of(document().Project).Type(fixture.Type)?.Name ?? fixture.Type))];
        Zones = [.. room?.Climate?.FloorHeating.Select(zone => new Choice<FloorHeatingZone>(zone, zone.Name)) ?? []];
        // An unmatched or null id leaves Selected null, and OnSelectedChanged then leaves the
        // drafts unchanged.
        Selected = Zones.FirstOrDefault(row => row.Value.Id == id);
        // Runs after Devices is rebuilt so the device defaults come from the new list.
        if (switchedRoom) New();
        if (room is not null)
        {
            var result = ClimateCalculation.OfRoom(document().Plan, room, document().Project.Floor(document().Floor).CeilingHeight, FixtureCatalog.Of(document().Project));
            // A null calculation result clears the summary; otherwise there is one Describe line
            // per zone result.
            Summary = result is null ? "" : string.Join(Environment.NewLine, result.FloorHeating.Select(Describe));
        }
        else Summary = "";
        // IsAvailable is computed from roomId and has no generated notification, so it is raised
        // here.
        OnPropertyChanged(nameof(IsAvailable));
    }

    /// <summary>New zone draft.</summary>
    [RelayCommand]
    private void New()
    {
        // With no selection, Apply does nothing, so a new zone can only be stored through Draw.
        Selected = null;
        Name = Strings.HeatFloorZone;
        Kind = Kinds[0];
        WattsPerSquareMetre = "0";
        WattsPerMetre = "0";
        Spacing = "0";
        Leads = "0";
        Reserve = "0";
        RatedWatts = "0";
        Source = "";
        Thermostat = Devices.FirstOrDefault();
        Sensor = Devices.FirstOrDefault();
        Error = null;
    }

    /// <summary>Raised when the canvas should start drawing a zone outline.</summary>
    public event EventHandler? DrawRequested;

    /// <summary>Begins polygon drawing bound to the current immutable document revision.</summary>
    [RelayCommand]
    private void Draw()
    {
        // The draft is validated before drawing starts; an invalid draft sets Error and raises no
        // event.
        if (roomId is not { } id || Draft() is not { } zone) return;
        var current = document();
        drawing = (current, current.Floor, current.Variant, id, zone);
        DrawRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Commits a completed polygon unless the document changed while it was being drawn.</summary>
    public void CompletePolygon(IReadOnlyList<Point> points)
    {
        if (drawing is not { } request) return;
        // Cleared before the checks, so each Draw accepts at most one polygon and later calls
        // return early.
        drawing = null;
        // Reference comparison discards the polygon after any edit that produced a new document.
        // The same happens if the floor or variant changed or the room no longer exists.
        if (!ReferenceEquals(request.Document, document()) || request.Floor != document().Floor || request.Variant != document().Variant || !document().Plan.Rooms.ContainsKey(request.Room))
        {
            Error = Strings.AccessDrawingChanged;
            AppLog.Warning("Discarded floor heating drawing after document changed");
            return;
        }
        // The zone keeps the draft's id. A draft taken from the selected zone replaces it in Save,
        // and a fresh id adds a new zone.
        Save(request.Room, request.Zone with { Outline = [.. points.Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y)))] });
    }

    /// <summary>Applies the draft.</summary>
    [RelayCommand]
    private void Apply()
    {
        // Requires a selected zone, so Apply only updates existing zones and keeps the outline
        // that Draft copied from them.
        if (roomId is not { } id || Selected is null || Draft() is not { } zone) return;
        Save(id, zone);
    }

    private void Save(RoomId id, FloorHeatingZone zone)
    {
        // Rejects an invalid zone, an invalid outline polygon, or an outline with an area under 1.
        if (!zone.IsValid || !RoughLayout.Polygon(zone.Outline).IsValid || RoughLayout.Polygon(zone.Outline).Area < 1)
        {
            Invalid();
            return;
        }
        var room = document().Plan.Rooms[id];
        var design = room.Climate ?? new RoomClimate();
        // An index of -1 means a new zone that will be appended; otherwise the zone is replaced at
        // the same position.
        var index = Array.FindIndex(design.FloorHeating.ToArray(), item => item.Id == zone.Id);
        // Adding is refused once a room has 512 zones, but existing zones can still be replaced at
        // that count.
        if (index < 0 && design.FloorHeating.Length >= 512) { Invalid(); return; }
        var detected = RoomDetection.OutlineOf(room, RoomDetection.Detect(document().Walls, PlanView.ToBe));
        // The outline must overlap the room footprint, detected from the walls in the ToBe view,
        // by an area of at least 1.
        if (detected is null || RoughLayout.Polygon(zone.Outline).Intersection(SurfaceLayout.Footprint(detected)).Area < 1) { Invalid(); return; }
        // AppLog.Run returning false leaves the document unchanged and shows OperationFailed. A
        // room without a climate design gets a new one here.
        if (!AppLog.Run("Edit floor heating zone", () => document().EditPlan(plan => plan with
        {
            Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with
            {
                Climate = design with { FloorHeating = index < 0 ? design.FloorHeating.Add(zone) : design.FloorHeating.SetItem(index, zone) }
            })
        }, Strings.ClimateUndo))) { Error = Strings.OperationFailed; return; }
        Show(document().Plan.Rooms[id]);
        // Selecting by the saved id also selects a newly added zone and re-formats the drafts from
        // the stored values.
        Selected = Zones.FirstOrDefault(row => row.Value.Id == zone.Id);
        Error = null;
    }

    /// <summary>Removes the selected zone.</summary>
    [RelayCommand]
    private void Remove()
    {
        // The zone is removed by id, and on success the drafts are reset for a new zone.
        if (roomId is not { } id || Selected is not { } selected) return;
        if (AppLog.Run("Remove floor heating zone", () => document().EditPlan(plan => plan with
        {
            Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with
            { Climate = plan.Rooms[id].Climate with { FloorHeating = [.. plan.Rooms[id].Climate.FloorHeating.Where(item => item.Id != selected.Value.Id)] } })
        }, Strings.ClimateUndo))) { Show(document().Plan.Rooms[id]); New(); }
        else Error = Strings.OperationFailed;
    }

    /// <summary>Localized result line.</summary>
    public static string Describe(FloorHeatingResult result) => string.Format(
        System.Globalization.CultureInfo.CurrentCulture, Strings.HeatFloorSummary,
        result.Zone.Name, result.SquareMetres, result.Watts, result.Metres?.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) ?? "—", result.Spacing?.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) ?? "—");

    private FloorHeatingZone? Draft()
    {
        // Any of the six numeric drafts failing to parse sets the error and returns null.
        if (Parse(WattsPerSquareMetre) is not { } area || Parse(WattsPerMetre) is not { } cable || Parse(Spacing) is not { } spacing || Parse(Leads) is not { } leads || Parse(Reserve) is not { } reserve || Parse(RatedWatts) is not { } rated) { Invalid(); return null; }
        // New zones get a fresh Guid and a placeholder triangle with 10 mm legs until a drawn
        // outline replaces it. Hydraulics are copied from the selected zone so they are kept.
        var zone = new FloorHeatingZone(Selected?.Value.Id ?? Guid.NewGuid(), Name.Trim(), Kind?.Value ?? FloorHeatingKind.Cable, Selected?.Value.Outline ?? [PlanPoint.Mm(0, 0), PlanPoint.Mm(10, 0), PlanPoint.Mm(0, 10)])
        {
            WattsPerSquareMetre = area, RatedElectricalWatts = rated, WattsPerMetre = cable, SpacingMillimetres = spacing, LeadsMetres = leads, ReservePercent = reserve,
            Source = Source.Trim(), Hydraulics = Selected?.Value.Hydraulics, Thermostat = Thermostat?.Value, Sensor = Sensor?.Value
        };
        if (!zone.IsValid) { Invalid(); return null; }
        return zone;
    }

    private static decimal? Parse(string? value) => FurnitureAccessInput.Parse(value);
    /// <summary>
    /// Keeps at most two decimals, for example 150.5 becomes "150.5" and 150 becomes "150".
    /// </summary>
    private static string Format(decimal value) => value.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
    /// <summary>
    /// Logs the rejection and shows it through Error without throwing.
    /// </summary>
    private void Invalid() { AppLog.Warning("Invalid floor heating zone draft"); Error = Strings.ClimateInvalid; }

    partial void OnSelectedChanged(Choice<FloorHeatingZone>? value)
    {
        // A null selection, as set by New, leaves the current drafts untouched.
        if (value is not { Value: var zone }) return;
        Name = zone.Name;
        // Kinds holds every enum value, so exactly one choice matches.
        Kind = Kinds.Single(choice => choice.Value == zone.Kind);
        WattsPerSquareMetre = Format(zone.WattsPerSquareMetre);
        RatedWatts = Format(zone.RatedElectricalWatts);
        WattsPerMetre = Format(zone.WattsPerMetre);
        Spacing = Format(zone.SpacingMillimetres);
        Leads = Format(zone.LeadsMetres);
        Reserve = Format(zone.ReservePercent);
        Source = zone.Source;
        // An unknown or missing device id falls back to the first choice, which is the unassigned
        // entry.
        Thermostat = Devices.FirstOrDefault(choice => choice.Value == zone.Thermostat) ?? Devices.FirstOrDefault();
        Sensor = Devices.FirstOrDefault(choice => choice.Value == zone.Sensor) ?? Devices.FirstOrDefault();
        Error = null;
    }
}
