/*
 * Edits the floor finish zones of one room: it lists the room's zones and the floor finishes from
 * the project catalog, draws or redraws a zone outline, renames, refinishes or removes the
 * selected zone, and toggles the floor joint profile. Show reloads all of this from a room while
 * the refreshing flag keeps the change handlers from writing back into the document. Draw and
 * Redraw store a pending request and raise DrawRequested, and the drawn polygon returns through
 * CompletePolygon, which checks it before saving. Every document edit goes through Change, which
 * also sets Error from its outcome.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed partial class FloorZonesViewModel : ObservableObject
{
    /// <summary>
    /// A factory rather than a stored document, so each use reads the current one; CompletePolygon
    /// compares against it to drop a request begun on another document.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    /// <summary>
    /// True while Show runs, so that setting Selected or WithJointProfile during a reload does not
    /// start an edit, and a nested Show call returns at once.
    /// </summary>
    private bool refreshing;

    public FloorZonesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        // Tiling reads the selected zone id through this callback each time it needs it.
        Tiling = new(document, FinishSurface.Floor, () => Selected?.Id);
    }

    public TilingViewModel Tiling { get; }
    public IReadOnlyList<Choice<string>> Finishes { get; private set; } = [];
    public IReadOnlyList<WorkZoneRow> Zones { get; private set; } = [];
    [ObservableProperty] private WorkZoneRow? selected;
    [ObservableProperty] private Choice<string>? finish;
    [ObservableProperty] private string name = "";
    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] private bool withJointProfile;
    public event EventHandler? DrawRequested;
    public bool HasSelected => Selected is not null;

    public void Show(Room? room)
    {
        if (refreshing)
        {
            return;
        }
        refreshing = true;
        try
        {
            roomId = room?.Id;
            WithJointProfile = room?.Finish.WithFloorJointProfile ?? false;
            // The old selection and finish code are kept before the lists are replaced, so both
            // can be restored by id and code afterwards.
            var selected = Selected?.Id;
            var code = Finish?.Value;
            var current = new List<Choice<string>>();
            current.AddRange(CatalogFile.Of(document().Project).FinishesOf(FinishSurface.Floor)
                .Select(finish => new Choice<string>(finish.Code, finish.Name)));
            Finishes = current;
            OnPropertyChanged(nameof(Finishes));
            var rows = new List<WorkZoneRow>();
            rows.AddRange(room?.Finish.FloorZones.Select(a => new WorkZoneRow(a.Id, a.Name))
                ?? Enumerable.Empty<WorkZoneRow>());
            Zones = rows;
            OnPropertyChanged(nameof(Zones));
            Selected = Zones.FirstOrDefault(zone => zone.Id == selected);
            // If the old finish code is no longer in the catalog, the first finish is used; with
            // an empty catalog Finish becomes null.
            Finish = Finishes.FirstOrDefault(finish => finish.Value == code) ?? Finishes.FirstOrDefault();
            if (Selected is { } row && room?.Finish.FloorZones.FirstOrDefault(e => e.Id == row.Id) is { } zone)
            {
                Name = zone.Name;
                // The selected zone's own finish wins, and gives null if its code is not in the
                // catalog.
                Finish = Finishes.FirstOrDefault(finish => finish.Value == zone.Finish);
            }
            Tiling.Show(room);
            OnPropertyChanged(nameof(IsAvailable));
            OnPropertyChanged(nameof(HasSelected));
        }
        finally
        {
            refreshing = false;
        }
    }

    [RelayCommand]
    private void Draw()
    {
        if (roomId is { } id && Finish is { } finish)
        {
            // The new zone starts with an empty outline and takes the finish label as its name
            // when Name is blank; CompletePolygon supplies the outline.
            drawing = (document(), id, new FloorFinishZone(Guid.NewGuid(),
                string.IsNullOrWhiteSpace(Name) ? finish.Label : Name.Trim(), finish.Value,
                System.Collections.Immutable.ImmutableArray<PlanPoint>.Empty), false);
            DrawRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    [RelayCommand]
    private void Redraw()
    {
        if (roomId is { } id && Selected is { } selected
            && document().Plan.Rooms[id].Finish.FloorZones.FirstOrDefault(zone => zone.Id == selected.Id) is { } zone)
        {
            // Existing is true here, so CompletePolygon keeps the zone's id and replaces it in
            // place.
            drawing = (document(), id, zone, true);
            DrawRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    (ProjectDocument Document, RoomId Room, FloorFinishZone Zone, bool Existing)? drawing;
    public void CompletePolygon(IReadOnlyList<Avalonia.Point> points)
    {
        // The request is dropped if the document was replaced or the room removed since drawing
        // began.
        if (drawing is not { Document: var owner, Room: var id, Zone: var zone } request
            || owner != document() || !owner.Plan.Rooms.TryGetValue(id, out var room))
        {
            return;
        }
        // A new zone gets another fresh id, and the canvas points become plan points.
        zone = zone with
        {
            Id = request.Existing ? zone.Id : Guid.NewGuid(),
            Outline = ImmutableArray.Create(points
                .Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y))).ToArray())
        };
        var count = zone.Outline.Length;
        // The outline needs 3 to 10,000 points, a valid polygon with positive area, a room outline
        // found from the to-be walls, and some overlap with the room footprint; a square drawn
        // wholly outside the room has zero overlap and is rejected.
        if (count < 3 || count > 10_000 || !RoughLayout.Polygon(zone.Outline).IsValid
            || RoughLayout.Polygon(zone.Outline).Area <= 0
            || RoomDetection.OutlineOf(room, RoomDetection.Detect(owner.Walls, PlanView.ToBe)) is not { } outline
            || RoughLayout.Polygon(zone.Outline).Intersection(SurfaceLayout.Footprint(outline)).Area <= 0)
        {
            Error = Strings.FloorZoneInvalid;
            return;
        }
        // Position of the zone with this id, or -1; for a new zone it is always -1, since its id
        // is fresh.
        var index = room.Finish.FloorZones.Select((existing, position) => (existing, position))
            .Where(entry => entry.existing.Id == zone.Id).Select(entry => entry.position).DefaultIfEmpty(-1).First();
        // A zone removed while it was being redrawn is ignored without an error.
        if (request.Existing && index < 0)
        {
            return;
        }
        var candidate = room.Finish with
        {
            FloorZones = request.Existing ? room.Finish.FloorZones.SetItem(index, zone)
                : room.Finish.FloorZones.Add(zone)
        };
        Change(id, _ => candidate);
    }

    [RelayCommand]
    private void Update()
    {
        if (roomId is { } id && Selected is { } selected && Finish is { } finish)
        {
            // Only the matching zone changes, and the order of the zones is kept.
            Change(id, current => current with
            {
                FloorZones = current.FloorZones.Select(zone => zone.Id != selected.Id ? zone
                    : zone with { Name = string.IsNullOrWhiteSpace(Name) ? finish.Label : Name.Trim(), Finish = finish.Value }).ToArray().ToImmutableArray()
            });
        }
    }

    [RelayCommand]
    private void Remove()
    {
        if (roomId is { } id && Selected is { } selected)
        {
            Change(id, current => current with
            {
                FloorZones = current.FloorZones.Where(zone => zone.Id != selected.Id).ToArray().ToImmutableArray()
            });
        }
    }

    /// <summary>
    /// The room is read again inside the EditPlan callback, so the change applies to the plan as it
    /// is then; a false result from AppLog.Run sets OperationFailed, and success clears Error.
    /// </summary>
    private void Change(RoomId id, Func<RoomFinish, RoomFinish> change)
    {
        if (!AppLog.Run("Edit floor finish zones", () => document().EditPlan(plan => plan with
        {
            Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with { Finish = change(plan.Rooms[id].Finish) })
        }, Strings.UndoFloorZone)))
        {
            Error = Strings.OperationFailed;
        }
        else
        {
            Error = null;
        }
    }

    /// <summary>
    /// When the user picks a zone, its name and finish are copied into the editors and the tiling
    /// view is refreshed.
    /// </summary>
    partial void OnSelectedChanged(WorkZoneRow? value)
    {
        if (refreshing || roomId is not { } id)
        {
            return;
        }
        var room = document().Plan.Rooms[id];
        if (value is not null && room.Finish.FloorZones.FirstOrDefault(a => a.Id == value.Id) is { } zone)
        {
            Name = zone.Name;
            Finish = Finishes.FirstOrDefault(finish => finish.Value == zone.Finish);
        }
        Tiling.Show(room);
        OnPropertyChanged(nameof(HasSelected));
    }

    /// <summary>
    /// The toggle is written to the document at once, except during a reload.
    /// </summary>
    partial void OnWithJointProfileChanged(bool value)
    {
        if (!refreshing && roomId is { } id)
        {
            Change(id, finish => finish with { WithFloorJointProfile = value });
        }
    }
}
