/*
 * Edits the ceiling zones of one room in a project document. Show rebuilds the zone rows and the
 * ceiling finish choices from the project catalog, and the editable fields (name, height, finish,
 * edge finish) are filled from whichever zone is selected. Draw and Redraw store a pending request
 * and raise DrawRequested; the host then calls CompletePolygon with the drawn points, which checks
 * the outline and adds or replaces the zone. Update and Remove edit the selected zone directly,
 * and every edit goes through Change as one undoable plan edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Services;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed partial class CeilingZonesViewModel : ObservableObject
{
    /// <summary>
    /// A factory that is called on each use. CompletePolygon compares the document captured at
    /// request time with the current one and ignores stale drawings.
    /// </summary>
    private Func<ProjectDocument> document;
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    /// <summary>
    /// True while Show runs. It blocks re-entrant Show calls and stops OnSelectedChanged from
    /// refilling the fields while Selected is reassigned.
    /// </summary>
    private bool refreshing;
    /// <summary>
    /// The pending draw request. Select set to true means replace the zone with the same id
    /// (Redraw); false means add a new zone (Draw).
    /// </summary>
    private (ProjectDocument Document, RoomId Id, CeilingZone Zone, bool Select)? drawing;

    public CeilingZonesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        Finishes = [];
        Zones = [];
        // The default height text, which Read parses in millimetres.
        Height = "2500";
        Name = "";
    }

    public event EventHandler? DrawRequested;

    public bool HasSelected => Selected != null;

    /// <summary>Ceiling finishes offered for a ceiling zone.</summary>
    public IReadOnlyList<Choice<string>> Finishes { get; private set; }

    /// <summary>Existing ceiling zones of the selected room.</summary>
    public IReadOnlyList<WorkZoneRow> Zones { get; private set; }

    [ObservableProperty]
    public partial WorkZoneRow? Selected { get; set; }

    [ObservableProperty]
    public partial Choice<string>? Finish { get; set; }

    [ObservableProperty]
    public partial Choice<string>? EdgeFinish { get; set; }

    /// <summary>Ceiling height, in millimetres.</summary>
    [ObservableProperty]
    public partial string Height { get; set; }

    [ObservableProperty]
    public partial string Name { get; set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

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
            // The selection and finish codes are kept by value so they can be matched against the
            // freshly built lists below.
            var selected = Selected?.Id;
            var code = Finish?.Value;
            var edge = EdgeFinish?.Value;
            Finishes = CatalogFile.Of(document().Project).FinishesOf(FinishSurface.Ceiling)
                .Select(finish => new Choice<string>(finish.Code, finish.Name)).ToList();
            OnPropertyChanged(nameof(Finishes));
            Zones = (room?.Finish.CeilingZones ?? ImmutableArray<CeilingZone>.Empty).Select(zone =>
                new WorkZoneRow(zone.Id, $"{zone.Name} · {zone.Height.Format(LengthUnit.Millimetre)}")).ToList();
            OnPropertyChanged(nameof(Zones));
            // Becomes null when the previously selected zone is gone. Because refreshing is set,
            // the fields are filled explicitly below instead of through OnSelectedChanged.
            Selected = Zones.FirstOrDefault(zone => zone.Id == selected);
            // Fallback order: the previous code, then "ceiling-plasterboard", then the first
            // catalog entry. It is null only when the catalog has no ceiling finishes, and Read
            // then rejects input.
            Finish = Finishes.FirstOrDefault(finish => finish.Value == code)
                     ?? Finishes.FirstOrDefault(finish => finish.Value == "ceiling-plasterboard")
                     ?? Finishes.FirstOrDefault();
            EdgeFinish = Finishes.FirstOrDefault(finish => finish.Value == edge)
                         ?? Finishes.FirstOrDefault(finish => finish.Value == "ceiling-plasterboard")
                         ?? Finishes.FirstOrDefault();
            if (Selected != null && room?.Finish.CeilingZones.FirstOrDefault(zone => zone.Id == Selected.Id) is { } editing)
            {
                Fill(editing);
            }

            OnPropertyChanged(nameof(IsAvailable));
            OnPropertyChanged(nameof(HasSelected));
        }
        finally
        {
            refreshing = false;
        }
    }

    private void Fill(CeilingZone zone)
    {
        Name = zone.Name;
        Height = zone.Height.Format(LengthUnit.Millimetre);
        // A code that is missing from the catalog leaves the choice null, so Read reports
        // CeilingInvalid until another finish is picked.
        Finish = Finishes.FirstOrDefault(finish => finish.Value == zone.Finish);
        EdgeFinish = Finishes.FirstOrDefault(finish => finish.Value == zone.EdgeFinish);
    }

    private CeilingZone? Read()
    {
        // Both finishes must be chosen, and the height must parse as a positive length no greater
        // than 100000 mm. For example "2500" passes, while "0" or "150000" sets Error.
        if (Finish == null || EdgeFinish == null
            || !Length.TryParse(Height, LengthUnit.Millimetre, out var height)
            || !height.IsPositive || height > Length.Mm(100000m))
        {
            Error = Strings.CeilingInvalid;
            return null;
        }

        // The result has an empty outline, which CompletePolygon or Update supplies later. A blank
        // name falls back to the finish label.
        return new CeilingZone(Guid.NewGuid(), string.IsNullOrWhiteSpace(Name) ? Finish.Label : Name.Trim(),
            Finish.Value, height, EdgeFinish.Value, ImmutableArray<PlanPoint>.Empty);
    }

    [RelayCommand]
    private void Draw()
    {
        if (roomId is { } id && Read() is { } zone)
        {
            drawing = (document(), id, zone, false);
            DrawRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    [RelayCommand]
    private void Redraw()
    {
        if (roomId is { } id && Selected is { } row
            && document().Plan.Rooms[id].Finish.CeilingZones.FirstOrDefault(zone => zone.Id == row.Id) is { } zone)
        {
            // Redraw reuses the stored zone unchanged, so only its outline is replaced on
            // completion.
            drawing = (document(), id, zone, true);
            DrawRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    public void CompletePolygon(IReadOnlyList<Avalonia.Point> points)
    {
        // Nothing happens when no request is pending, the document instance has changed, or the
        // room no longer exists.
        if (drawing is not { } request || request.Document != document() || !request.Document.Plan.Rooms.TryGetValue(request.Id, out var room))
        {
            return;
        }

        // An added zone gets a new id at completion, while a redraw keeps the original id.
        // Avalonia point coordinates become plan points directly.
        var zone = request.Zone with
        {
            Id = request.Select ? request.Zone.Id : Guid.NewGuid(),
            Outline = points.Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y))).ToImmutableArray(),
        };
        // Rejected: adding a 257th zone, fewer than 3 or more than 10000 points, any coordinate
        // beyond 1e9, an invalid or zero-area polygon, a room whose outline cannot be detected
        // from the to-be walls, or a polygon with no overlap with the room footprint.
        if ((!request.Select && room.Finish.CeilingZones.Length >= 256)
            || zone.Outline.Length is < 3 or > 10000
            || zone.Outline.Any(point => Math.Abs(point.X) > 1000000000m || Math.Abs(point.Y) > 1000000000m)
            || !RoughLayout.Polygon(zone.Outline).IsValid
            || RoughLayout.Polygon(zone.Outline).Area <= 0
            || RoomDetection.OutlineOf(room, RoomDetection.Detect(request.Document.Walls, PlanView.ToBe)) is not { } footprint
            || RoughLayout.Polygon(zone.Outline).Intersection(SurfaceLayout.Footprint(footprint)).Area <= 0)
        {
            Error = Strings.CeilingInvalid;
            return;
        }

        // The position of the zone being redrawn, or -1. Only redraws use this value.
        var index = room.Finish.CeilingZones.Select((existing, position) => (existing, position)).Where(entry => entry.existing.Id == request.Zone.Id)
            .Select(entry => entry.position).DefaultIfEmpty(-1).First();
        // The zone was removed after Redraw was requested, so the drawing is dropped.
        if (request.Select && index < 0)
        {
            return;
        }

        Change(request.Id, finish => finish with
        {
            CeilingZones = request.Select ? finish.CeilingZones.SetItem(index, zone) : finish.CeilingZones.Add(zone),
        });
    }

    [RelayCommand]
    private void Update()
    {
        // The id and outline of the existing zone are kept. Name, height and both finishes come
        // from the fields, and the id that Read generated is discarded.
        if (roomId is { } id && Selected is { } selected && Read() is { } updated)
        {
            Change(id, finish => finish with
            {
                CeilingZones = finish.CeilingZones.Select(zone => zone.Id != selected.Id
                    ? zone
                    : updated with { Id = zone.Id, Outline = zone.Outline }).ToImmutableArray(),
            });
        }
    }

    [RelayCommand]
    private void Remove()
    {
        if (roomId is { } id && Selected is { } selected)
        {
            Change(id, finish => finish with
            {
                CeilingZones = finish.CeilingZones.Where(zone => zone.Id != selected.Id).ToImmutableArray(),
            });
        }
    }

    /// <summary>
    /// Replaces the room's finish in one EditPlan labelled for undo. Error is cleared when
    /// AppLog.Run reports success and set to OperationFailed otherwise.
    /// </summary>
    private void Change(RoomId id, Func<RoomFinish, RoomFinish> change)
    {
        Error = AppLog.Run("Edit ceiling levels", () =>
        {
            document().EditPlan(plan => plan with { Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with { Finish = change(plan.Rooms[id].Finish) }) },
                Strings.UndoCeilingZone);
        })
            ? null
            : Strings.OperationFailed;
    }

    partial void OnSelectedChanged(WorkZoneRow? value)
    {
        // Fills the fields only for selection changes made outside Show, but HasSelected is raised
        // in every case.
        if (!refreshing && roomId is { } id && value != null
            && document().Plan.Rooms[id].Finish.CeilingZones.FirstOrDefault(zone => zone.Id == value.Id) is { } zone)
        {
            Fill(zone);
        }

        OnPropertyChanged(nameof(HasSelected));
    }
}
