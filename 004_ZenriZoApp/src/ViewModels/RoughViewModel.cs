/*
 * Edits one room's rough-work zones (plaster, screed, waterproofing, insulation) and the room's
 * rough settings. Show rebuilds the wall-face list, the zone rows, the work choices and the
 * summary from the current document while the refreshing flag is set, so the property-change
 * handlers do not cascade into reloads. Commands parse the text fields as millimetre lengths,
 * build a WorkZone and commit it through EditPlan with an undo label. Floor and ceiling zones are
 * outlined by raising DrawRequested and receiving the polygon in CompletePolygon; wall zones come
 * from a chosen face and a start/end/bottom/top rectangle. A failed check sets Error and leaves
 * the plan unchanged.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed partial class RoughViewModel : ObservableObject
{
    /// <summary>
    /// Any kind without its own case, such as Scan, falls back to the floor finish label.
    /// </summary>
    public static string KindName(WorkZoneKind kind) => kind switch
    {
        WorkZoneKind.Plaster => Strings.RoughPlaster,
        WorkZoneKind.Screed => Strings.RoughScreed,
        WorkZoneKind.Waterproofing => Strings.RoughWaterproofing,
        WorkZoneKind.ThermalInsulation => Strings.RoughThermal,
        WorkZoneKind.AcousticInsulation => Strings.RoughAcoustic,
        _ => Strings.RoomFinishFloor,
    };

    /// <summary>
    /// Called on every use, so each method sees the document current at that moment;
    /// CompletePolygon compares these instances by reference.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    /// <summary>
    /// Null when no room is shown; every command that edits a room returns early in that case.
    /// </summary>
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    /// <summary>
    /// The pending draw request: the document and room it was made for, the zone used as a
    /// template, and the identity of the zone to replace (null when adding a new zone).
    /// </summary>
    private (ProjectDocument Document, RoomId Room, WorkZone Zone, Guid? ReplaceIdentity)? drawing;
    /// <summary>
    /// True while Show runs, so the Kind, Surface, Face and SelectedZone handlers skip their work
    /// and a nested Show call returns at once.
    /// </summary>
    private bool refreshing;

    public RoughViewModel(Func<ProjectDocument> document) => this.document = document;

    /// <summary>
    /// Raised by DrawZone and RedrawZone; the handler is expected to collect a polygon and pass it
    /// to CompletePolygon.
    /// </summary>
    public event EventHandler? DrawRequested;

    public bool IsWall => Surface?.Value is FinishSurface.Walls;

    /// <summary>
    /// Scan zones are excluded here and from Zones, so they can be neither picked nor edited in
    /// this view.
    /// </summary>
    public IReadOnlyList<Choice<WorkZoneKind>> Kinds { get; } = Enum.GetValues<WorkZoneKind>()
            .Where(kind => kind != WorkZoneKind.Scan)
            .Select(kind => new Choice<WorkZoneKind>(kind, KindName(kind))).ToList();
    /// <summary>
    /// The order matters: index 0 (Floor) is the default surface and is forced when Screed is
    /// chosen.
    /// </summary>
    public IReadOnlyList<Choice<FinishSurface>> Surfaces { get; } =
    [
        new(FinishSurface.Floor, Strings.RoomFinishFloor),
        new(FinishSurface.Walls, Strings.RoomFinishWalls),
        new(FinishSurface.Ceiling, Strings.RoomFinishCeiling),
    ];
    /// <summary>
    /// These lists are replaced wholesale, and each replacement is announced by hand with
    /// OnPropertyChanged.
    /// </summary>
    public IReadOnlyList<Choice<string>> Works { get; private set; } = [];
    public IReadOnlyList<WallFaceOption> Faces { get; private set; } = [];
    public IReadOnlyList<WorkZoneRow> Zones { get; private set; } = [];

    [ObservableProperty] public partial Choice<WorkZoneKind>? Kind { get; set; }
    partial void OnKindChanged(Choice<WorkZoneKind>? value)
    {
        if (refreshing) { return; }
        // Assigning Surface runs OnSurfaceChanged, which already refreshes the works; the call
        // below covers kinds that leave the surface as it is.
        if (value?.Value is WorkZoneKind.Screed) { Surface = Surfaces[0]; }
        RefreshWorks();
    }
    [ObservableProperty] public partial Choice<FinishSurface>? Surface { get; set; }
    partial void OnSurfaceChanged(Choice<FinishSurface>? value)
    {
        // IsWall depends on Surface, so it is announced even while refreshing.
        OnPropertyChanged(nameof(IsWall));
        if (!refreshing) { RefreshWorks(); }
    }
    [ObservableProperty] public partial Choice<string>? Work { get; set; }
    [ObservableProperty] public partial WallFaceOption? Face { get; set; }
    /// <summary>
    /// Picking a face stretches End to the face length, e.g. a 3200 mm face sets End to "3200".
    /// </summary>
    partial void OnFaceChanged(WallFaceOption? value) { if (!refreshing && value is not null) { End = Number(value.Length); } }
    [ObservableProperty] public partial WorkZoneRow? SelectedZone { get; set; }
    partial void OnSelectedZoneChanged(WorkZoneRow? value)
    {
        // Loads the chosen zone back into the editor. Kind and Surface are set first, and their
        // handlers refresh Works before the zone's Work code is looked up.
        if (refreshing || value is null || roomId is not RoomId id) { return; }
        WorkZone? zone = document().Plan.Rooms[id].Rough.Zones.FirstOrDefault(item => item.Id == value.Id);
        if (zone is null) { return; }
        Kind = Kinds.First(choice => choice.Value == zone.Kind);
        Surface = Surfaces.First(choice => choice.Value == zone.Surface);
        // Null when the zone's code is not among the works now offered; ReadZone then rejects the
        // edit.
        Work = Works.FirstOrDefault(work => work.Value == zone.Code);
        Name = zone.Name;
        Thickness = zone.Thickness is { } thickness ? Number(thickness) : "";
        WallUpturn = Number(zone.WallUpturn);
        // Only wall zones carry a face, so for floor and ceiling zones the rectangle fields keep
        // their previous values.
        if (zone.Face is { } face)
        {
            // Setting Face resets End to the face length through OnFaceChanged; the stored End
            // assigned two lines below must therefore come after it.
            Face = Faces.FirstOrDefault(choice => choice.Wall == face.Wall && choice.Side == face.Side);
            Start = Number(face.Start);
            End = Number(face.End);
            Bottom = Number(face.Bottom);
            Top = Number(face.Top);
        }
    }
    /// <summary>
    /// All text fields hold millimetre values that Read parses; these defaults apply until Show
    /// loads a room's settings.
    /// </summary>
    [ObservableProperty] public partial string Name { get; set; } = "";
    [ObservableProperty] public partial string Thickness { get; set; } = "";
    [ObservableProperty] public partial string WallUpturn { get; set; } = "0";
    [ObservableProperty] public partial string Start { get; set; } = "0";
    [ObservableProperty] public partial string End { get; set; } = "1000";
    [ObservableProperty] public partial string Bottom { get; set; } = "0";
    [ObservableProperty] public partial string Top { get; set; } = "1200";
    [ObservableProperty] public partial string MinimumPlaster { get; set; } = "5";
    [ObservableProperty] public partial string AssumedPlaster { get; set; } = "10";
    [ObservableProperty] public partial string BeaconPitch { get; set; } = "1500";
    [ObservableProperty] public partial bool WithBeacons { get; set; } = true;
    [ObservableProperty] public partial bool PlasterMesh { get; set; }
    [ObservableProperty] public partial bool CheckProductLimits { get; set; } = true;
    [ObservableProperty] public partial bool ScreedToLevel { get; set; }
    [ObservableProperty] public partial string ScreedThickness { get; set; } = "30";
    [ObservableProperty] public partial string FinishedLevel { get; set; } = "0";
    [ObservableProperty] public partial string CoveringThickness { get; set; } = "10";
    [ObservableProperty] public partial string AdditionalLayers { get; set; } = "0";
    [ObservableProperty] public partial string BaseLevel { get; set; } = "-40";
    [ObservableProperty] public partial string Summary { get; private set; } = "";
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>
    /// Reloads the editor for a room, or clears it when room is null. The previously chosen face
    /// and zone are kept by identity if they still exist.
    /// </summary>
    public void Show(Room? room)
    {
        if (refreshing) { return; }
        refreshing = true;
        try
        {
            roomId = room?.Id;
            ProjectDocument document = this.document();
            Catalog catalog = CatalogFile.Of(document.Project);
            WallFaceOption? selectedFace = Face;
            // Null when the room's outline is not found among the rooms detected from the to-be
            // walls; the layout, faces and summary are then empty.
            DetectedRoom? detected = room is null ? null : RoomDetection.OutlineOf(room,
                RoomDetection.Detect(document.Walls, PlanView.ToBe));
            RoughLayout? layout = detected is null || room is null ? null : RoughLayout.Of(document.Plan, room, detected,
                document.Project.Floor(document.Floor).CeilingHeight, catalog);
            IReadOnlyList<WallElevation> elevations = detected is null || room is null ? [] : WallFinishLayout.OfRoom(document.Plan,
                room, detected, document.Project.Floor(document.Floor).CeilingHeight, catalog);
            // Faces are numbered from 1 in elevation order and labelled with their length in
            // millimetres.
            Faces = elevations.Select((wall, index) => new WallFaceOption(wall.Wall.Id, wall.Face.Side,
                string.Format(CultureInfo.CurrentCulture, Strings.WallFaceLabel, index + 1, wall.Face.Length.Millimetres),
                wall.Face.Length)).ToList();
            OnPropertyChanged(nameof(Faces));
            // Because refreshing is set, OnFaceChanged does not overwrite End here.
            Face = Faces.FirstOrDefault(face => face.Wall == selectedFace?.Wall && face.Side == selectedFace.Side)
                ?? Faces.FirstOrDefault();
            Guid? selectedZone = SelectedZone?.Id;
            // Each row reads "name · surface · kind · work", and the work falls back to its code
            // when the catalog has no such entry.
            Zones = (room?.Rough.Zones ?? ImmutableArray<WorkZone>.Empty).Where(zone => zone.Kind != WorkZoneKind.Scan)
                .Select(zone => new WorkZoneRow(zone.Id, zone.Name + " · " + Surfaces.First(surface => surface.Value == zone.Surface).Label +
                    " · " + KindName(zone.Kind) + " · " + (catalog.Works.FirstOrDefault(work => work.Code == zone.Code)?.Name ?? zone.Code))).ToList();
            OnPropertyChanged(nameof(Zones));
            // Set while refreshing, so the editor fields are not reloaded from the zone.
            SelectedZone = Zones.FirstOrDefault(zone => zone.Id == selectedZone);
            // Defaults apply only when nothing is chosen yet.
            Kind ??= Kinds[1];
            Surface ??= Surfaces[0];
            // Called explicitly because the Kind and Surface handlers were suppressed above.
            RefreshWorks();
            // A null room falls back to default settings, so the fields show defaults.
            RoughSettings settings = room?.Rough ?? new();
            MinimumPlaster = Number(settings.MinimumPlasterLayer); AssumedPlaster = Number(settings.AssumedPlasterLayer);
            BeaconPitch = Number(settings.BeaconPitch); WithBeacons = settings.WithBeacons; PlasterMesh = settings.PlasterMesh;
            CheckProductLimits = settings.CheckProductLimits; ScreedToLevel = settings.ScreedToLevel;
            ScreedThickness = Number(settings.ScreedThickness); FinishedLevel = Number(settings.FinishedFloorLevel);
            CoveringThickness = Number(settings.CoveringThickness); AdditionalLayers = Number(settings.AdditionalLayers);
            BaseLevel = Number(settings.AssumedBaseLevel); Summary = layout is null ? "" : Describe(layout, catalog); Error = null;
            OnPropertyChanged(nameof(IsAvailable)); OnPropertyChanged(nameof(IsWall));
        }
        finally { refreshing = false; }
    }

    /// <summary>
    /// Maps Kind and Surface to the allowed catalog work codes, then keeps the current work if it
    /// is still offered and otherwise takes the first. For example, Plaster on Floor matches no
    /// case, so Works is empty, Work becomes null and ReadZone refuses the zone.
    /// </summary>
    private void RefreshWorks()
    {
        string? code = Work?.Value;
        Catalog catalog = CatalogFile.Of(document().Project);
        string[] codes = Kind?.Value switch
        {
            WorkZoneKind.Plaster when IsWall => ["wall-plaster"],
            WorkZoneKind.Plaster when Surface?.Value is FinishSurface.Ceiling => ["ceiling-plaster"],
            WorkZoneKind.Screed => ["floor-screed", "floor-screed-semidry", "floor-leveling"],
            WorkZoneKind.Waterproofing when IsWall => ["wall-waterproofing"],
            WorkZoneKind.Waterproofing when Surface?.Value is FinishSurface.Floor => ["floor-waterproofing"],
            WorkZoneKind.ThermalInsulation => ["thermal-insulation"],
            WorkZoneKind.AcousticInsulation => ["acoustic-insulation"],
            _ => [],
        };
        Works = catalog.Works.Where(work => codes.Contains(work.Code)).Select(work => new Choice<string>(work.Code, work.Name)).ToList();
        OnPropertyChanged(nameof(Works));
        Work = Works.FirstOrDefault(work => work.Value == code) ?? Works.FirstOrDefault();
    }

    [RelayCommand]
    private void ApplySettings()
    {
        // Plaster layers, beacon pitch and screed thickness must be positive; finished and base
        // levels may be negative; covering and extra layers must be zero or more. The first field
        // that fails sets Error and stops.
        if (!Read(MinimumPlaster, out Length minimum, true) || !Read(AssumedPlaster, out Length assumed, true)
            || !Read(BeaconPitch, out Length pitch, true) || !Read(ScreedThickness, out Length screed, true)
            || !Read(FinishedLevel, out Length finished, false, true) || !Read(CoveringThickness, out Length covering)
            || !Read(AdditionalLayers, out Length additional) || !Read(BaseLevel, out Length baseLevel, false, true)) { return; }
        // A pitch below 100 mm, e.g. "50", is refused even though it is positive.
        if (pitch < Length.Mm(100)) { Error = Strings.RoughInvalid; return; }
        RoughSettings settings = new()
        {
            MinimumPlasterLayer = minimum, AssumedPlasterLayer = assumed, ScreedToLevel = ScreedToLevel, ScreedThickness = screed,
            FinishedFloorLevel = finished, CoveringThickness = covering, AdditionalLayers = additional, AssumedBaseLevel = baseLevel,
            BeaconPitch = pitch, WithBeacons = WithBeacons, PlasterMesh = PlasterMesh, CheckProductLimits = CheckProductLimits,
            IsConfigured = true,
        };
        // The new settings replace the whole Rough record, so the room's existing zones are copied
        // back in.
        Change(room => room with { Rough = settings with { Zones = room.Rough.Zones } });
    }

    [RelayCommand]
    private void AlignFloorLevel()
    {
        if (Read(FinishedLevel, out Length level, false, true))
        {
            // Applies the level to every room in the plan, not just the shown one, as one undo
            // step.
            document().EditPlan(plan => plan with { Rooms = plan.Rooms.ToImmutableDictionary(pair => pair.Key, pair =>
                pair.Value with { Rough = pair.Value.Rough with { ScreedToLevel = true, FinishedFloorLevel = level } }) },
                Strings.UndoRough);
        }
    }

    [RelayCommand]
    private void DrawZone()
    {
        // Only floor and ceiling zones are drawn; the template zone has an empty outline until
        // CompletePolygon fills it.
        if (!IsWall && roomId is RoomId id && ReadZone() is { } zone)
        {
            drawing = (document(), id, zone, null);
            DrawRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    public void CompletePolygon(IReadOnlyList<Point> points)
    {
        // Refused when no draw request is pending, when the document instance has changed since
        // the request, or when the room no longer exists.
        if (drawing is not { } request || request.Document != document() || !document().Plan.Rooms.ContainsKey(request.Room))
        { Error = Strings.RoughInvalid; return; }
        // A redraw reuses the old identity, so Add replaces the zone in place instead of appending
        // it.
        WorkZone zone = request.Zone with { Id = request.ReplaceIdentity ?? Guid.NewGuid(),
            Outline = points.Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y))).ToArray().ToImmutableArray() };
        // The outline needs at least three points and must form a valid polygon with positive
        // area.
        if (zone.Outline.Length < 3 || !RoughLayout.Polygon(zone.Outline).IsValid || RoughLayout.Polygon(zone.Outline).Area <= 0)
        { Error = Strings.RoughInvalid; return; }
        Add(zone, request.Room, request.ReplaceIdentity);
    }

    [RelayCommand]
    private void AddWallZone()
    {
        if (roomId is not RoomId room || !IsWall || Face is not { } selectedFace || ReadZone() is not { } zone
            || !Read(Start, out Length start) || !Read(End, out Length end) || !Read(Bottom, out Length bottom)
            || !Read(Top, out Length top)) { return; }
        // Requires start < end ≤ face length and bottom < top; e.g. on a 3000 mm face, start 0
        // with end 3200 is refused.
        if (end <= start || end > selectedFace.Length || top <= bottom) { Error = Strings.RoughInvalid; return; }
        Add(zone with { Face = new WallZoneFace(selectedFace.Wall, selectedFace.Side, start, end, bottom, top) }, room);
    }

    [RelayCommand]
    private void RedrawZone()
    {
        // Wall zones are excluded because they are edited through the face fields, not drawn.
        if (SelectedZone is not { } selected || roomId is not RoomId id || document().Plan.Rooms[id].Rough.Zones
            .FirstOrDefault(zone => zone.Id == selected.Id) is not { Surface: not FinishSurface.Walls } zone) { return; }
        drawing = (document(), id, zone, zone.Id);
        DrawRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void RemoveZone()
    {
        if (SelectedZone is { } selected)
        { Change(room => room with { Rough = room.Rough with { Zones = room.Rough.Zones.Where(zone => zone.Id != selected.Id).ToImmutableArray() } }); }
    }

    [RelayCommand]
    private void UpdateZone()
    {
        // Kind and Surface cannot change through an update; only name, work code, thickness,
        // upturn and, for wall zones, the face rectangle are rewritten.
        if (SelectedZone is not { } selected || ReadZone() is not { } updated) { return; }
        if (roomId is not RoomId id
            || document().Plan.Rooms[id].Rough.Zones.FirstOrDefault(zone => zone.Id == selected.Id) is not { } original
            || original.Kind != updated.Kind || original.Surface != updated.Surface) { Error = Strings.RoughInvalid; return; }
        // Non-wall zones keep their original face value unchanged.
        WallZoneFace? changedFace = original.Face;
        if (original.Surface == FinishSurface.Walls)
        {
            if (Face is not { } selectedFace || !Read(Start, out Length changedStart) || !Read(End, out Length changedEnd)
                || !Read(Bottom, out Length changedBottom) || !Read(Top, out Length changedTop) || changedEnd <= changedStart
                || changedEnd > selectedFace.Length || changedTop <= changedBottom)
            {
                Error = Strings.RoughInvalid;
                return;
            }
            changedFace = new WallZoneFace(selectedFace.Wall, selectedFace.Side, changedStart, changedEnd, changedBottom, changedTop);
        }
        // The outline and identity stay as they are; unlike Add, this path does not recompute the
        // layout.
        Change(room => room with { Rough = room.Rough with { Zones = room.Rough.Zones.Select(zone => zone.Id != selected.Id ? zone :
            zone with { Name = updated.Name, Code = updated.Code, Thickness = updated.Thickness, WallUpturn = updated.WallUpturn,
                Face = changedFace }).ToImmutableArray() } });
    }

    /// <summary>
    /// Builds a zone template from the editor. Screed is allowed only on the floor, insulation
    /// needs a thickness, and any given thickness must be positive. A blank name falls back to the
    /// kind label. Callers replace the new identity or the empty outline as needed.
    /// </summary>
    private WorkZone? ReadZone()
    {
        if (Kind is null || Surface is null || Work is null || (Kind.Value == WorkZoneKind.Screed && Surface.Value != FinishSurface.Floor)
            || ((Kind.Value is WorkZoneKind.ThermalInsulation or WorkZoneKind.AcousticInsulation) && string.IsNullOrWhiteSpace(Thickness))
            || !Read(WallUpturn, out Length upturn) || (!string.IsNullOrWhiteSpace(Thickness) && !Read(Thickness, out _, true))) { Error = Strings.RoughInvalid; return null; }
        return new WorkZone(Guid.NewGuid(), string.IsNullOrWhiteSpace(Name) ? Kind.Label : Name.Trim(), Kind.Value, Surface.Value, Work.Value,
            ImmutableArray<PlanPoint>.Empty)
        {
            Thickness = string.IsNullOrWhiteSpace(Thickness) || !Length.TryParse(Thickness, LengthUnit.Millimetre, out Length thick) ? null : thick,
            WallUpturn = Surface.Value == FinishSurface.Floor && Kind.Value == WorkZoneKind.Waterproofing ? upturn : Length.Zero,
        };
    }

    /// <summary>
    /// Appends the zone, or replaces the one with identity replacement. The change is kept only if
    /// recomputing the room's layout yields this zone with a positive area in square metres.
    /// </summary>
    private void Add(WorkZone zone, RoomId room, Guid? replacement = null)
    {
        ProjectDocument document = this.document();
        Room current = document.Plan.Rooms[room];
        DetectedRoom? detected = RoomDetection.OutlineOf(current, RoomDetection.Detect(document.Walls, PlanView.ToBe));
        // Returns without setting Error when the room outline cannot be detected.
        if (detected is null) { return; }
        // Position of the zone being replaced, or -1 when absent, which is always the case when
        // replacement is null.
        int index = current.Rough.Zones.Select((existing, position) => (Zone: existing, position))
            .Where(entry => entry.Zone.Id == replacement).Select(entry => entry.position).DefaultIfEmpty(-1).First();
        if (replacement is not null && index < 0) { Error = Strings.RoughInvalid; return; }
        Room candidate = current with { Rough = current.Rough with { Zones = replacement is null ? current.Rough.Zones.Add(zone)
            : current.Rough.Zones.SetItem(index, zone) } };
        if (!RoughLayout.Of(document.Plan, candidate, detected, document.Project.Floor(document.Floor).CeilingHeight, CatalogFile.Of(document.Project))
            .Zones.Any(resolved => resolved.Zone.Id == zone.Id && resolved.SquareMetres > 0)) { Error = Strings.RoughInvalid; return; }
        document.EditPlan(plan => plan with { Rooms = plan.Rooms.SetItem(room, candidate) }, Strings.UndoRough);
    }

    private void Change(Func<Room, Room> change)
    {
        if (roomId is not RoomId room) { return; }
        // AppLog.Run returning false means the edit failed, and a generic error is shown.
        if (!AppLog.Run("Edit rough layers", () => document().EditPlan(plan => plan with { Rooms = plan.Rooms.SetItem(room, change(plan.Rooms[room])) },
            Strings.UndoRough))) { Error = Strings.OperationFailed; }
    }

    /// <summary>
    /// Parses millimetres. With signed set, any value passes; with positive set, it must be above
    /// zero; otherwise zero or more is required, so "-5" fails under the defaults. Error is set on
    /// failure but not cleared on success.
    /// </summary>
    private bool Read(string text, out Length length, bool positive = false, bool signed = false)
    {
        if (Length.TryParse(text, LengthUnit.Millimetre, out length) && (signed || (positive ? length.IsPositive : length >= Length.Zero))) { return true; }
        Error = Strings.RoughInvalid;
        return false;
    }

    private static string Number(Length length) => length.Format(LengthUnit.Millimetre, null);
    /// <summary>
    /// One line per work code, with summed area to two decimals and volume to three, then a line
    /// stating how the floor level was found (plane, averaged over the sample count, or assumed),
    /// and a warning when any quantity lacks height.
    /// </summary>
    private static string Describe(RoughLayout layout, Catalog catalog)
    {
        List<string> lines = layout.Quantities.GroupBy(quantity => quantity.Code).Select(group =>
            string.Create(CultureInfo.CurrentCulture, $"{catalog.Works.FirstOrDefault(work => work.Code == group.Key)?.Name ?? group.Key}: {group.Sum(quantity => quantity.Area):0.00} м²; {group.Sum(quantity => quantity.CubicMetres):0.000} м³")).ToList();
        lines.Add(string.Format(CultureInfo.CurrentCulture, layout.FloorLevels.IsPlane ? Strings.RoughPlane : layout.FloorLevels.Samples > 0 ? Strings.RoughAverage : Strings.RoughAssumed, layout.FloorLevels.Samples));
        if (layout.Quantities.Any(quantity => quantity.InsufficientHeight)) { lines.Add(Strings.RoughInsufficient); }
        return string.Join(Environment.NewLine, lines);
    }
}
