/*
 * Edits how the selected cable route of the current document's electrical plan is installed.
 * Refresh rebuilds the route list from the plan and then picks a route, and Load copies that
 * route's stored installation into the editable properties. Changing the selection reloads those
 * properties. Apply parses and validates them into a CableRouteInstallation, Remove clears it, and
 * both go through Save, which writes through EditPlan with an undo label. Problems are reported
 * through Error.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed partial class CableInstallationViewModel : ObservableObject
{
    private EditorContext context;
    /// <summary>
    /// The document, floor and variant as of the last Refresh, used to decide whether the current
    /// selection may carry over.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, VariantId Variant)? shown;

    public CableInstallationViewModel(EditorContext context)
    {
        this.context = context;
        Kinds =
        [
            new(CableInstallationKind.Surface, Strings.CableSurface),
            new(CableInstallationKind.Concealed, Strings.CableConcealed)
        ];
    }

    public IReadOnlyList<Choice<CableInstallationKind>> Kinds { get; }
    [ObservableProperty] public partial IReadOnlyList<Choice<CableRouteId>> Routes { get; private set; } =
        System.Array.Empty<Choice<CableRouteId>>();
    [ObservableProperty] public partial Choice<CableRouteId>? SelectedRoute { get; set; }
    [ObservableProperty] public partial Choice<CableInstallationKind>? Kind { get; set; }
    [ObservableProperty] public partial bool? InZoneBoundaryWall { get; set; }
    [ObservableProperty] public partial string MinimumCover { get; set; } = "";
    [ObservableProperty] public partial bool? ZoneSupplyEntryVerified { get; set; }
    [ObservableProperty] public partial bool? ProtectivePathVerified { get; set; }
    [ObservableProperty] public partial string Evidence { get; set; } = "";
    [ObservableProperty] public partial string? Error { get; private set; }
    public bool IsAvailable => SelectedRoute is not null;
    public bool IsConcealed => Kind?.Value == CableInstallationKind.Concealed;

    public void Refresh()
    {
        var current = (context.Document, context.Document.Floor, context.Document.Variant);
        // The selection is kept only when all three are unchanged. After switching document, floor
        // or variant, previous is null and the first route is chosen.
        var previous = shown is var (document, floor, variant)
            && document == current.Document && floor == current.Floor && variant == current.Variant
                ? SelectedRoute?.Value : null;
        shown = current;
        var plan = context.Document.Plan;
        var items = new List<Choice<CableRouteId>>();
        // Labels are numbered from 1 in id order, for example "2. <circuit name> · 3.5 м". When
        // the route's circuit is absent, the generic group name is used instead.
        items.AddRange(plan.Electrical.Routes.Values
            .OrderBy(route => route.Id.Value)
            .Select((route, index) => new Choice<CableRouteId>(route.Id,
                $"{index + 1}. {(plan.Electrical.Circuits.TryGetValue(route.Circuit, out var circuit) ? circuit.Name : Strings.ElectricalGroup)} · {route.LengthMetres(plan):0.##} м")));
        Routes = items;
        // Load is also called directly, so the fields reload even when this assignment leaves the
        // value unchanged and the change hook does not run.
        SelectedRoute = Routes.FirstOrDefault(route => route.Value == previous) ?? Routes.FirstOrDefault();
        Load();
    }

    private void Load()
    {
        var data = SelectedRoute is { } selected
            && context.Document.Plan.Electrical.Routes.TryGetValue(selected.Value, out var route)
                ? route.Installation : null;
        // A route with no stored installation defaults to Concealed, with all other fields empty
        // or unset.
        Kind = Kinds.First(choice => data is null ? choice.Value == CableInstallationKind.Concealed : choice.Value == data.Kind);
        InZoneBoundaryWall = data?.InZoneBoundaryWall;
        // Uses the current culture and drops trailing zeros, so 20.50 shows as "20.5".
        MinimumCover = data?.MinimumCoverMillimetres?.ToString("0.############################", System.Globalization.CultureInfo.CurrentCulture) ?? "";
        ZoneSupplyEntryVerified = data?.ZoneSupplyEntryVerified;
        ProtectivePathVerified = data?.ProtectivePathVerified;
        Evidence = data?.Evidence ?? "";
        Error = null;
        // IsAvailable is derived from SelectedRoute and has no generated notification.
        OnPropertyChanged(nameof(IsAvailable));
    }

    partial void OnSelectedRouteChanged(Choice<CableRouteId>? value) => Load();
    /// <summary>
    /// IsConcealed is derived from Kind, so bindings are told to re-read it.
    /// </summary>
    partial void OnKindChanged(Choice<CableInstallationKind>? value) => OnPropertyChanged(nameof(IsConcealed));

    [RelayCommand]
    private void Apply()
    {
        if (SelectedRoute is null)
        {
            return;
        }
        // Blank text means no cover. A null result for non-blank text marks unparseable input.
        var cover = string.IsNullOrWhiteSpace(MinimumCover)
            ? null : BathroomInput.Parse(MinimumCover);
        // Unparseable cover is rejected only for concealed cables, because surface installations
        // discard the cover below.
        if (IsConcealed && !string.IsNullOrWhiteSpace(MinimumCover) && cover is null)
        {
            Invalid();
            return;
        }
        var data = new CableRouteInstallation
        {
            Kind = Kind?.Value ?? CableInstallationKind.Concealed,
            InZoneBoundaryWall = InZoneBoundaryWall,
            MinimumCoverMillimetres = IsConcealed ? cover : null,
            ZoneSupplyEntryVerified = ZoneSupplyEntryVerified,
            ProtectivePathVerified = ProtectivePathVerified,
            Evidence = Evidence.Trim()
        };
        // Field combinations are checked by the record itself after parsing.
        if (!data.IsValid)
        {
            Invalid();
            return;
        }
        Save(SelectedRoute.Value, data);
    }

    [RelayCommand]
    private void Remove()
    {
        if (SelectedRoute is not null)
        {
            // Saving null removes the route's installation data entirely.
            Save(SelectedRoute.Value, null);
        }
    }

    private void Invalid()
    {
        Error = Strings.CableInstallationInvalid;
        AppLog.Warning("Rejected invalid cable installation input");
    }

    private void Save(CableRouteId id, CableRouteInstallation? data)
    {
        // Read-only documents are never changed. The user sees the read-only message instead.
        if (context.Document.IsReadOnly)
        {
            Error = Strings.ReadOnlyTitle;
            AppLog.Warning("Ignored cable installation edit of a read-only project");
            return;
        }
        // If the route was deleted meanwhile, the list is rebuilt instead of editing a missing
        // key.
        if (!context.Document.Plan.Electrical.Routes.ContainsKey(id))
        {
            Refresh();
            return;
        }
        // Only this route's Installation is replaced, through nested with-copies. The edit is
        // recorded under the electrical undo label, and Run reports success as a bool.
        var success = AppLog.Run("Edit cable installation",
            () => context.Document.EditPlan(plan => plan with
            {
                Electrical = plan.Electrical with
                {
                    Routes = plan.Electrical.Routes.SetItem(id, plan.Electrical.Routes[id] with
                    {
                        Installation = data
                    })
                }
            }, Strings.UndoElectrical));
        Error = success ? null : Strings.OperationFailed;
    }
}
