/*
 * The view model edits the barrier list of one room's bathroom through text fields bound to a
 * view. Show picks the room and rebuilds the list when the room id or its BathroomSettings
 * instance changes. Selecting an entry loads that barrier's values, or defaults near the room seed
 * when nothing is selected. Save parses every field, replaces or appends the barrier by id, checks
 * validity, and passes the new settings to Apply, which edits the document with undo and then
 * reloads through Show. Remove filters out the selected barrier the same way.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Linq;
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>Edits the barriers of the selected room's bathroom.</summary>
public sealed partial class BathroomBarrierViewModel(
    Func<ProjectDocument> document) : ObservableObject
{
    private readonly Func<ProjectDocument> document = document;
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    /// <summary>
    /// The settings instance last shown. Show compares it by reference to skip reloading, so any
    /// edit that stores a new record triggers a rebuild.
    /// </summary>
    private BathroomSettings? loaded;

    public IReadOnlyList<Choice<BathroomBarrierKind>> Kinds { get; } =
    [
        new(BathroomBarrierKind.RigidBarrier, Strings.BathBarrierFixed),
        new(BathroomBarrierKind.ProppedWatertightCurtainSystem, Strings.BathBarrierDoor),
        new(BathroomBarrierKind.Curtain, Strings.BathBarrierCurtain)
    ];

    [ObservableProperty] public partial IReadOnlyList<Choice<Guid>> Items { get; private set; } = [];
    [ObservableProperty] private Choice<Guid>? selected;
    [ObservableProperty] private Choice<BathroomBarrierKind>? kind;
    [ObservableProperty] private string name = "";
    [ObservableProperty] private string startX = "";
    [ObservableProperty] private string startY = "";
    [ObservableProperty] private string endX = "";
    [ObservableProperty] private string endY = "";
    [ObservableProperty] private string thickness = "80";
    [ObservableProperty] private string bottom = "0";
    [ObservableProperty] private string top = "2250";
    [ObservableProperty] private bool? watertightFixedVerified;
    [ObservableProperty] private string evidence = "";
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>Reloads when another room is selected or an external edit changed it.</summary>
    public void Show(RoomId? id)
    {
        // current is null when no id is given, the room is not in the plan, or the room has no
        // bathroom.
        var current = id is not { } roomIdentifier ||
            !document().Plan.Rooms.TryGetValue(roomIdentifier, out var room) ? null : room.Bathroom;
        if (roomId == id && ReferenceEquals(current, loaded)) return;
        // The selected barrier id is kept only when the same room is shown again, so an external
        // edit keeps the selection while switching rooms clears it.
        var selectedIdentifier = roomId == id ? Selected?.Value : null;
        roomId = id;
        loaded = current;
        var values = new List<Choice<Guid>>();
        // Labels number barriers from 1 in list order, so a second barrier named Door shows as "2.
        // Door".
        values.AddRange((current?.Barriers ?? []).Select((barrier, index) =>
            new Choice<Guid>(barrier.Id, $"{index + 1}. {barrier.Name}")));
        Items = values.AsReadOnly();
        // If Selected keeps the same value, no change handler runs, so Load below refreshes the
        // fields anyway.
        Selected = Items.FirstOrDefault(item => item.Value == selectedIdentifier);
        Load();
        // IsAvailable is computed, so its change has to be raised by hand.
        OnPropertyChanged(nameof(IsAvailable));
    }

    partial void OnSelectedChanged(Choice<Guid>? value) => Load();

    private void Load()
    {
        var barrier = loaded?.Barriers.FirstOrDefault(barrier => barrier.Id == Selected?.Value);
        // With no barrier selected, the fields default to the rigid kind and its label as the
        // name.
        Kind = Kinds.First(kind => kind.Value == (barrier?.Kind ?? BathroomBarrierKind.RigidBarrier));
        Name = barrier?.Name ?? Strings.BathBarrierFixed;
        var seed = roomId is { } id && document().Plan.Rooms.TryGetValue(id, out var room)
            ? room.Seed : PlanPoint.Mm(0, 0);
        // Clamping keeps the ±500 mm defaults within ±99500 mm; a seed X of 120000 becomes 99000,
        // giving a default start X of 99500.
        seed = PlanPoint.Mm(Math.Clamp(seed.X, -99000m, 99000m), Math.Clamp(seed.Y, -99000m, 99000m));
        // The defaults form a vertical segment 1000 mm long, 500 mm right of the seed, running
        // from seed Y−500 to seed Y+500.
        StartX = BathroomInput.Number(barrier?.Start.X ?? seed.X + 500m);
        StartY = BathroomInput.Number(barrier?.Start.Y ?? seed.Y - 500m);
        EndX = BathroomInput.Number(barrier?.End.X ?? seed.X + 500m);
        EndY = BathroomInput.Number(barrier?.End.Y ?? seed.Y + 500m);
        Thickness = BathroomInput.Number(barrier?.ThicknessMillimetres ?? 80m);
        Bottom = BathroomInput.Number(barrier?.BottomMillimetres ?? 0m);
        Top = BathroomInput.Number(barrier?.TopMillimetres ?? 2250m);
        WatertightFixedVerified = barrier?.WatertightFixedVerified;
        Evidence = barrier?.Evidence ?? "";
        Error = null;
    }

    /// <summary>Clears the selection so that saving adds a new barrier.</summary>
    [RelayCommand] private void New() { Selected = null; Load(); }
    [RelayCommand] private void Save()
    {
        if (roomId is not { } id) return;
        // If any field fails to parse, the whole save is rejected without touching the document.
        if (BathroomInput.Parse(StartX) is not { } startX ||
            BathroomInput.Parse(StartY) is not { } startY || BathroomInput.Parse(EndX) is not { } endX ||
            BathroomInput.Parse(EndY) is not { } endY || BathroomInput.Parse(Thickness) is not { } thickness ||
            BathroomInput.Parse(Bottom) is not { } bottom || BathroomInput.Parse(Top) is not { } top)
        {
            Invalid(); return;
        }
        // Without a selection, a fresh Guid is used, so the barrier is appended as new.
        var identifier = Selected?.Value ?? Guid.NewGuid();
        var barrier = new BathroomBarrier(
            identifier, Name.Trim(), PlanPoint.Mm(startX, startY), PlanPoint.Mm(endX, endY),
            thickness, bottom, top)
        {
            Kind = Kind?.Value ?? BathroomBarrierKind.RigidBarrier,
            WatertightFixedVerified = WatertightFixedVerified,
            Evidence = Evidence.Trim()
        };
        var current = document().Plan.Rooms[id].Bathroom ?? new BathroomSettings();
        // Filtering out the old entry with this id and appending moves an edited barrier to the
        // end of the list, so its number label changes.
        var updated = current with
        {
            Barriers = ImmutableCollectionsMarshal.AsImmutableArray(
                current.Barriers.Where(item => item.Id != identifier).Append(barrier).ToArray())
        };
        if (!updated.IsValid) { Invalid(); return; }
        // Apply has already rebuilt Items, so the saved barrier is reselected by id to keep its
        // fields shown.
        if (Apply(id, updated)) Selected = Items.FirstOrDefault(item => item.Value == identifier);
    }

    [RelayCommand] private void Remove()
    {
        if (roomId is not { } id || Selected is not { } selectedItem ||
            document().Plan.Rooms[id].Bathroom is not { } current) return;
        // After the reload, the removed id is no longer in Items, so Show leaves the selection
        // empty.
        Apply(id, current with
        {
            Barriers = ImmutableCollectionsMarshal.AsImmutableArray(
                current.Barriers.Where(barrier => barrier.Id != selectedItem.Value).ToArray())
        });
    }

    private bool Apply(RoomId id, BathroomSettings settings)
    {
        if (document().IsReadOnly)
        {
            Error = Strings.ReadOnlyTitle;
            AppLog.Warning("Ignored bathroom barrier edit of a read-only project");
            return false;
        }
        var edited = AppLog.Run("Edit bathroom barrier", () =>
        {
            document().EditPlan(plan => plan with
            {
                Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with { Bathroom = settings })
            }, Strings.UndoBathroom);
        });
        // Clearing loaded makes Show rebuild even if its reference check would otherwise match.
        if (edited) { loaded = null; Show(id); }
        Error = edited ? null : Strings.OperationFailed;
        return edited;
    }

    private void Invalid()
    {
        Error = Strings.BathBarrierInvalid;
        AppLog.Warning("Rejected invalid bathroom barrier input");
    }
}

internal static class BathroomInput
{
    /// <summary>
    /// Commas become points, so "12,5" and "12.5" both parse as 12.5. Only a leading sign and a
    /// decimal point are allowed, so group separators or exponents yield null.
    /// </summary>
    public static decimal? Parse(string text) => decimal.TryParse(
        text.Trim().Replace(',', '.'), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
        CultureInfo.InvariantCulture, out var value) ? value : null;
    /// <summary>
    /// This gives up to three decimals with no grouping; under a comma culture 12.5 shows as
    /// "12,5", which Parse accepts back.
    /// </summary>
    public static string Number(decimal number) => number.ToString("0.###", CultureInfo.CurrentCulture);
}
