/*
 * Edits the bathroom settings of one room in a plan document. Show loads a room, or null, into
 * bindable fields and passes its id to the barrier editor. Apply checks those fields and then
 * writes a new settings record, or removes it, as one undoable plan edit. Error holds the outcome
 * of the last Show or Apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
namespace ZenriZo.App.ViewModels;
public sealed partial class BathroomRoomViewModel : ObservableObject
{
    /// <summary>
    /// Invoked on each use, so reads and edits go to whatever document the delegate returns at that
    /// moment.
    /// </summary>
    private Func<ProjectDocument> document;
    /// <summary>
    /// Null until Show receives a room; Apply returns without changes while it is null.
    /// </summary>
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;
    [ObservableProperty]
    private bool enabled;
    [ObservableProperty]
    private Choice<BathroomGeometryBasis>? basis;
    [ObservableProperty]
    private string evidence = "";
    [ObservableProperty]
    private bool jetCleaning;
    [ObservableProperty]
    private bool? bondingVerified;
    [ObservableProperty]
    private string zoneSlice = "";
    [ObservableProperty]
    public partial string? Error { get; private set; }
    public BathroomRoomViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        Barriers = new BathroomBarrierViewModel(this.document);
        Bases =
        [
            new Choice<BathroomGeometryBasis>(BathroomGeometryBasis.UserStatedRule, ZenriZo.App.Resources.Strings.BathConservative),
            new Choice<BathroomGeometryBasis>(
                BathroomGeometryBasis.FigureFootprint,
                ZenriZo.App.Resources.Strings.BathFigures)
        ];
    }
    public BathroomBarrierViewModel Barriers { get; }
    public IReadOnlyList<Choice<BathroomGeometryBasis>> Bases { get; }
    public void Show(Room? room)
    {
        roomId = room?.Id;
        Barriers.Show(room?.Id);
        // A room without bathroom settings still fills the fields from a default record, so the
        // form shows defaults while Enabled stays false.
        BathroomSettings settings = room?.Bathroom ?? new BathroomSettings();
        Enabled = room?.Bathroom is not null;
        // First throws if no choice matches settings.Basis, and Bases holds only the two values
        // listed in the constructor.
        Basis = Bases.First(choice => choice.Value == settings.Basis);
        Evidence = settings.GeometryEvidence;
        JetCleaning = settings.JetCleaning;
        BondingVerified = settings.BondingVerified;
        // Empty text stands for no slice, and Apply turns blank text back into null.
        ZoneSlice = settings.ZoneSliceMillimetres is { } value
            ? BathroomInput.Number(value)
            : "";
        Error = null;
        // IsAvailable is computed from roomId, so its change has to be raised by hand.
        OnPropertyChanged(nameof(IsAvailable));
    }
    [RelayCommand]
    private void Apply()
    {
        if (roomId is not { } id)
        {
            return;
        }
        // Existing settings are the base of the with-copy, so fields this form does not edit, such
        // as Barriers, are kept.
        BathroomSettings previous = document().Plan.Rooms[id].Bathroom ?? new BathroomSettings();
        decimal? parsedSlice = string.IsNullOrWhiteSpace(ZoneSlice)
            ? null
            : BathroomInput.Parse(ZoneSlice);
        // Disabling would drop the settings record together with its barriers, so it is refused
        // while any barrier exists.
        if (!Enabled && !previous.Barriers.IsEmpty)
        {
            Error = ZenriZo.App.Resources.Strings.BathBarrierKeep;
            return;
        }
        // Text that is not blank but does not parse is reported rather than silently cleared.
        if (!string.IsNullOrWhiteSpace(ZoneSlice) && parsedSlice is null)
        {
            Error = ZenriZo.App.Resources.Strings.BathInvalid;
            return;
        }
        // When disabled, settings is null, which removes the bathroom record from the room; a
        // missing Basis choice falls back to UserStatedRule.
        BathroomSettings? settings = Enabled
            ? previous with
            {
                Basis = Basis?.Value ?? BathroomGeometryBasis.UserStatedRule,
                GeometryEvidence = Evidence.Trim(),
                JetCleaning = JetCleaning,
                BondingVerified = BondingVerified,
                ZoneSliceMillimetres = parsedSlice
            }
            : null;
        if (settings is not null && !settings.IsValid)
        {
            Error = ZenriZo.App.Resources.Strings.BathInvalid;
            return;
        }
        // When AppLog.Run returns false, Error shows a general failure message.
        if (!AppLog.Run(
            "Edit bathroom room settings",
            () => document().EditPlan(
                plan => plan with
                {
                    Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with { Bathroom = settings })
                },
                Strings.UndoBathroom)))
        {
            Error = ZenriZo.App.Resources.Strings.OperationFailed;
            return;
        }
        // Error is cleared only after the plan edit has succeeded.
        Error = null;
    }
}
