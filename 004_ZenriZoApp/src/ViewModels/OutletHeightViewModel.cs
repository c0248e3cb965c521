/*
 * Turns a chosen outlet reference, or a hand-entered axis height and optional inner diameter, into
 * a height for the start or end of the shared route draft. Picking a reference fills the axis text
 * and source from EngineeringReferences and refreshes the hint. The UseStart and UseEnd commands
 * then parse the text and compute the height with OutletHeight.FromAxis under the draft's system.
 * They write the height and trimmed source back into the draft, or set Error. A nested helper
 * reads and writes route points as three ';'-separated numbers.
 */
using System.Collections.Immutable;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed partial class OutletHeightViewModel : ObservableObject
{
    /// <summary>
    /// Route draft shared with the other tools; this view model reads its system and writes only
    /// its start or end height and source.
    /// </summary>
    private readonly ServiceToolsViewModel _routes;
    [ObservableProperty]
    private Choice<OutletReferenceKind>? _reference;
    [ObservableProperty]
    private string _axisHeight = "";
    [ObservableProperty]
    private string _innerDiameter = "";
    [ObservableProperty]
    private string _source = "";
    /// <summary>
    /// Localized message from the last failed Use, cleared by a success or by a change of
    /// reference.
    /// </summary>
    [ObservableProperty]
    public partial string? Error { get; private set; }

    public OutletHeightViewModel(ServiceToolsViewModel routes)
    {
        _routes = routes;
        References =
        [
            new(OutletReferenceKind.Manual, Strings.OutletManual),
            new(OutletReferenceKind.BasinWater, Strings.OutletBasinWater),
            new(OutletReferenceKind.BasinDrain, Strings.OutletBasinDrain),
            new(OutletReferenceKind.BathMixer, Strings.OutletBathMixer),
            new(OutletReferenceKind.ShowerMixer, Strings.OutletShowerMixer),
            new(OutletReferenceKind.SharedMixer, Strings.OutletSharedMixer)
        ];
    }

    public IReadOnlyList<Choice<OutletReferenceKind>> References { get; }
    /// <summary>
    /// Computed from Reference, so it gets no generated change notification and OnReferenceChanged
    /// raises it by hand; a null Reference reads as Manual.
    /// </summary>
    public string Hint => (Reference?.Value ?? OutletReferenceKind.Manual) switch
    {
        OutletReferenceKind.BasinWater => Strings.OutletBasinWaterHint,
        OutletReferenceKind.BasinDrain => Strings.OutletBasinDrainHint,
        OutletReferenceKind.BathMixer
        or OutletReferenceKind.ShowerMixer
        or OutletReferenceKind.SharedMixer => Strings.OutletMixerHint,
        _ => Strings.OutletManualHint
    };

    [RelayCommand]
    private void UseStart() => Use(true);
    [RelayCommand]
    private void UseEnd() => Use(false);

    /// <summary>
    /// Gives the route draft's start or end the height its endpoint needs for the outlet's axis
    /// under the draft's system, with the outlet's source; an axis or diameter that does not
    /// parse or fit the system is reported instead.
    /// </summary>
    private void Use(bool start)
    {
        // A blank diameter means none and passes null; non-blank text that fails to parse is
        // turned into the error below.
        var inner = string.IsNullOrWhiteSpace(InnerDiameter) ? null : FurnitureAccessInput.Parse(InnerDiameter);
        try
        {
            if (FurnitureAccessInput.Parse(AxisHeight) is not { } axis
                || (!string.IsNullOrWhiteSpace(InnerDiameter) && inner is null))
                throw new ArgumentOutOfRangeException(nameof(AxisHeight));
            // With no system chosen, cold water is assumed; any ArgumentOutOfRangeException raised
            // while computing also ends in the catch.
            var height = Number(OutletHeight.FromAxis(_routes.System?.Value ?? ServiceSystem.ColdWater, axis, inner));
            if (start)
            {
                _routes.StartHeight = height;
                _routes.StartHeightSource = Source.Trim();
            }
            else
            {
                _routes.EndHeight = height;
                _routes.EndHeightSource = Source.Trim();
            }
            Error = null;
        }
        catch (ArgumentOutOfRangeException)
        {
            Error = Strings.OutletInvalid;
        }
    }

    /// <summary>
    /// Drops trailing zeros and keeps up to 28 decimals in the current culture: 1200.50 gives
    /// "1200.5", 1200 gives "1200".
    /// </summary>
    private static string Number(decimal value) => value.ToString("0.############################", CultureInfo.CurrentCulture);

    partial void OnReferenceChanged(Choice<OutletReferenceKind>? value)
    {
        var reference = EngineeringReferences.Outlet(value?.Value ?? OutletReferenceKind.Manual);
        // A reference without a fixed axis clears the text so the user must enter one.
        AxisHeight = reference.FixedAxis is { } axis ? Number(axis) : "";
        Source = reference.Source;
        OnPropertyChanged(nameof(Hint));
        Error = null;
    }

    private static class OutletRoutes
    {
        public static ServicePoint Parse(string line)
        {
            var p = line.Split(';');
            // Needs exactly three parts that each parse and form a point whose IsValid holds;
            // "1;2" or a fourth part fails.
            if (p.Length == 3
                && FurnitureAccessInput.Parse(p[0]) is { } x
                && FurnitureAccessInput.Parse(p[1]) is { } y
                && FurnitureAccessInput.Parse(p[2]) is { } z
                && new ServicePoint(x, y, z) is { IsValid: true } point)
                return point;
            throw new InvalidDataException("Invalid outlet route coordinates.");
        }

        /// <summary>
        /// The ';' separator stays distinct from a comma decimal separator that the current culture
        /// may give Number.
        /// </summary>
        public static string Format(ServicePoint point) => $"{OutletHeightViewModel.Number(point.X)}; {OutletHeightViewModel.Number(point.Y)}; {OutletHeightViewModel.Number(point.Z)}";
    }
}
