/*
 * Edits the cable design of one electrical circuit through text fields bound to a view. Show
 * copies the circuit's stored design into the fields, or defaults based on the circuit's phase
 * count when it has none, and builds a summary. Read parses the fields back into a CableDesign; on
 * any failure it sets Error and returns null. Apply stores that design, or null when the design is
 * disabled, as an undoable document edit. Suggest asks the calculation for a conductor section and
 * shows it without saving. Both commands do nothing until Show has set circuitId.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using Choice = ZenriZo.App.ViewModels.Choice<ZenriZo.Domain.Model.CableInstallation>;

namespace ZenriZo.App.ViewModels;

public sealed partial class CableDesignViewModel : ObservableObject
{
    private readonly EditorContext context;
    /// <summary>
    /// Null while no circuit is shown. Apply and Suggest return early in that case.
    /// </summary>
    private CircuitId? circuitId;

    /// <summary>
    /// When false, Apply removes the circuit's design instead of reading the fields.
    /// </summary>
    [ObservableProperty]
    private bool enabled;
    [ObservableProperty]
    private Choice method;
    [ObservableProperty]
    private string loaded = "2";
    [ObservableProperty]
    private string section = "2.5";
    [ObservableProperty]
    private string temperature = "30";
    [ObservableProperty]
    private string groupCount = "1";
    [ObservableProperty]
    private string factor = "1";
    [ObservableProperty]
    private string loop = "0";
    [ObservableProperty]
    private string faultFactor = "0.8";
    [ObservableProperty]
    private string fault = "0";
    [ObservableProperty]
    private string breaking = "0";
    [ObservableProperty]
    private string trip = "10";
    [ObservableProperty]
    private string dropLimit = "3";
    [ObservableProperty]
    private string upstreamDrop = "0";
    /// <summary>
    /// Blank means no design length is given. Show writes blank for a null length, and Read turns
    /// blank back into null.
    /// </summary>
    [ObservableProperty]
    private string length = "";
    [ObservableProperty]
    private string evaluatedFault = "0";
    [ObservableProperty]
    private string clearingSeconds = "0";
    [ObservableProperty]
    private string disconnectLimit = "0";
    [ObservableProperty]
    private string disconnectSource = "";
    [ObservableProperty]
    private string thermalCoefficient = "0";
    [ObservableProperty]
    private string letThrough = "0";
    [ObservableProperty]
    private string thermalDuration = "0";
    [ObservableProperty]
    private bool energyEnvelopeVerified;
    [ObservableProperty]
    private string thermalSource = "";

    public CableDesignViewModel(EditorContext context)
    {
        this.context = context;
        // Show picks the entry whose Value equals the design's installation using First, which
        // throws if an installation has no entry here.
        Methods = [new Choice(CableInstallation.InsulatedWallA2, ZenriZo.App.Resources.Strings.CableA2), new Choice(CableInstallation.ConduitWallB2, ZenriZo.App.Resources.Strings.CableB2), new Choice(CableInstallation.DirectWallC, ZenriZo.App.Resources.Strings.CableC)];
    }

    public IReadOnlyList<Choice> Methods { get; }

    /// <summary>Whether a circuit is loaded to design.</summary>
    public bool IsAvailable => circuitId is not null;

    [ObservableProperty]
    public partial string? Summary { get; private set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    public void Show(ElectricalCircuit? circuit)
    {
        circuitId = circuit?.Id;
        // A circuit with no design gets a default with three loaded conductors when it has three
        // phases, and two otherwise. With Phases 1, or with a null circuit, this gives 2.
        var design = circuit?.Design ?? new CableDesign { LoadedConductors = circuit?.Phases == 3 ? 3 : 2 };
        Enabled = circuit?.Design is not null;
        Method = Methods.First(choice => choice.Value == design.Installation);
        Loaded = design.LoadedConductors.ToString(CultureInfo.CurrentCulture);
        Section = Number(design.Section);
        Temperature = Number(design.AmbientCelsius);
        GroupCount = design.BunchedCircuits.ToString(CultureInfo.CurrentCulture);
        Factor = Number(design.AdditionalFactor);
        Loop = Number(design.LoopImpedanceOhms);
        FaultFactor = Number(design.FaultVoltageFactor);
        Fault = Number(design.ShortCircuitAmps);
        Breaking = Number(design.BreakingCapacityAmps);
        Trip = Number(design.MagneticTripMultiplier);
        DropLimit = Number(design.MaximumDropPercent);
        UpstreamDrop = Number(design.UpstreamDropPercent);
        Length = design.DesignLengthMetres is null ? "" : Number(design.DesignLengthMetres.Value);
        // When no fault protection is stored, the fields show the values of a default instance.
        var fault = design.FaultProtection ?? new FaultProtection();
        EvaluatedFault = Number(fault.EvaluatedFaultAmps);
        ClearingSeconds = Number(fault.ClearingSeconds);
        DisconnectLimit = Number(fault.MaximumDisconnectSeconds);
        DisconnectSource = fault.DisconnectSource;
        ThermalCoefficient = Number(fault.ThermalCoefficient);
        LetThrough = Number(fault.MaximumLetThroughI2t);
        ThermalDuration = Number(fault.ThermalDurationSeconds);
        EnergyEnvelopeVerified = fault.EnergyEnvelopeVerified;
        ThermalSource = fault.ThermalSource;
        // The summary is computed from the stored plan and circuit, not from the field values just
        // written.
        Summary = circuit?.Design is null ? ZenriZo.App.Resources.Strings.CableNotConfigured : Describe(context.Document.Plan, circuit);
        Error = null;
        // Raised by name because IsAvailable has no generated notifier here.
        OnPropertyChanged("IsAvailable");
    }
    /// <summary>
    /// Runs CableCalculation, then FaultVerification on that result. It formats load, capacity,
    /// voltage drop and minimum fault current, using the "not checked" text for any null value, and
    /// appends the fault summary on a new line.
    /// </summary>
    public static string Describe(PlanVariant plan, ElectricalCircuit circuit)
    {
        var result = CableCalculation.Of(plan, circuit);
        var fault = FaultVerification.Of(plan, circuit, result);
        return string.Format(CultureInfo.CurrentCulture, ZenriZo.App.Resources.Strings.CableCalculation, result.LoadAmps, result.CapacityAmps is null ? ZenriZo.App.Resources.Strings.CableNotChecked : Number(result.CapacityAmps.Value), result.VoltageDropPercent is null ? ZenriZo.App.Resources.Strings.CableNotChecked : Number(result.VoltageDropPercent.Value), result.MinimumFaultAmps is null ? ZenriZo.App.Resources.Strings.CableNotChecked : Number(result.MinimumFaultAmps.Value)) + Environment.NewLine + DescribeFault(fault);
    }
    public static string DescribeFault(FaultVerification verification)
    {
        // null maps to "not checked", true to within the entered limits, and false to outside
        // them.
        string Result(bool? passed)
        {
            return passed is null ? ZenriZo.App.Resources.Strings.CableNotChecked : passed.Value ? ZenriZo.App.Resources.Strings.FaultWithinEntered : ZenriZo.App.Resources.Strings.FaultOutsideEntered;
        }
        return string.Format(CultureInfo.CurrentCulture, ZenriZo.App.Resources.Strings.FaultSummary, Result(verification.DisconnectionPassed), Result(verification.ThermalPassed), verification.ThermalLimit is null ? "—" : Number(verification.ThermalLimit.Value));
    }

    /// <summary>
    /// Returns null with Error set if any field fails to parse or the built design is not valid.
    /// Length is optional: blank is accepted, but non-blank text must parse. Loaded and GroupCount
    /// are parsed as integers with int.TryParse.
    /// </summary>
    private CableDesign? Read()
    {
        if (Method is null || !int.TryParse(Loaded, out var loaded) || !int.TryParse(GroupCount, out var group) ||
            Parse(Section) is not { } section || Parse(Temperature) is not { } temperature || Parse(Factor) is not { } factor ||
            Parse(Loop) is not { } loop || Parse(FaultFactor) is not { } eff || Parse(Fault) is not { } fault ||
            Parse(Breaking) is not { } breaking || Parse(Trip) is not { } trip || Parse(DropLimit) is not { } drop ||
            Parse(UpstreamDrop) is not { } upstream || (!string.IsNullOrWhiteSpace(Length) && Parse(Length) is null))
        {
            Error = ZenriZo.App.Resources.Strings.CableInvalid;
            return null;
        }

        // Fault protection fields are checked separately from the core fields, and a failure here
        // is also logged as a warning.
        if (Parse(EvaluatedFault) is not { } evaluated || Parse(ClearingSeconds) is not { } clearing ||
            Parse(DisconnectLimit) is not { } disconnectLimit || Parse(ThermalCoefficient) is not { } k ||
            Parse(LetThrough) is not { } let || Parse(ThermalDuration) is not { } thermalDuration)
        {
            AppLog.Warning("Invalid fault protection draft");
            Error = ZenriZo.App.Resources.Strings.CableInvalid;
            return null;
        }
        // The two source texts are trimmed before storing.
        var protection = new FaultProtection
        {
            EvaluatedFaultAmps = evaluated,
            ClearingSeconds = clearing,
            MaximumDisconnectSeconds = disconnectLimit,
            DisconnectSource = DisconnectSource.Trim(),
            ThermalCoefficient = k,
            MaximumLetThroughI2t = let,
            ThermalDurationSeconds = thermalDuration,
            EnergyEnvelopeVerified = EnergyEnvelopeVerified,
            ThermalSource = ThermalSource.Trim()
        };
        // A protection that compares equal to a fresh default instance is stored as null. This
        // matches Show, which fills in the default values when none is stored.
        var design = new CableDesign
        {
            Installation = Method.Value,
            LoadedConductors = loaded,
            Section = section,
            AmbientCelsius = temperature,
            BunchedCircuits = group,
            AdditionalFactor = factor,
            LoopImpedanceOhms = loop,
            FaultVoltageFactor = eff,
            ShortCircuitAmps = fault,
            BreakingCapacityAmps = breaking,
            MagneticTripMultiplier = trip,
            MaximumDropPercent = drop,
            UpstreamDropPercent = upstream,
            DesignLengthMetres = string.IsNullOrWhiteSpace(Length) ? null : Parse(Length),
            FaultProtection = protection == new FaultProtection() ? null : protection
        };
        // The domain's own validity rules run after every field has parsed.
        if (!design.IsValid)
        {
            Error = ZenriZo.App.Resources.Strings.CableInvalid;
            return null;
        }
        return design;
    }

    [RelayCommand]
    private void Apply()
    {
        // Without a shown circuit there is nothing to edit.
        if (circuitId is not CircuitId id)
        {
            return;
        }
        // When disabled, design stays null and the edit clears the circuit's design. When enabled,
        // a failed Read has already set Error, so the method just stops.
        var design = Enabled ? Read() : null;
        if (Enabled && design is null)
        {
            return;
        }
        Error = null;
        // Replaces only this circuit's Design inside immutable copies of the plan, electrical data
        // and circuit map, recorded under the electrical undo label. If AppLog.Run reports
        // failure, the generic error is shown.
        if (!AppLog.Run("Edit cable design", () => context.Document.EditPlan(plan => plan with { Electrical = plan.Electrical with { Circuits = plan.Electrical.Circuits.SetItem(id, plan.Electrical.Circuits[id] with { Design = design }) } }, ZenriZo.App.Resources.Strings.UndoElectrical)))
        {
            Error = ZenriZo.App.Resources.Strings.OperationFailed;
        }
    }
    [RelayCommand]
    private void Suggest()
    {
        if (circuitId is not CircuitId id)
        {
            return;
        }
        // Uses the same validation as Apply, so an invalid field stops the suggestion with Error
        // set.
        var design = Read();
        if (design is null)
        {
            return;
        }
        var plan = context.Document.Plan;
        // Builds a temporary plan holding the draft design so the calculation sees unsaved values.
        // The document itself is not changed.
        var circuit = plan.Electrical.Circuits[id] with { Design = design };
        var planWithDesign = plan with { Electrical = plan.Electrical with { Circuits = plan.Electrical.Circuits.SetItem(id, circuit) } };
        var result = CableCalculation.Of(planWithDesign, circuit);
        // No suggestion is shown unless the breaker rating and the load are both positive and the
        // calculation returned a section.
        if (circuit.BreakerAmps <= 0 || result.LoadAmps <= 0 || result.SuggestedSection is not { } suggested)
        {
            Error = ZenriZo.App.Resources.Strings.CableNoSuggestion;
            return;
        }
        Section = Number(suggested);
        // A second temporary plan carries the suggested section so the summary describes it. The
        // new Section text is saved only if Apply runs later.
        circuit = circuit with { Design = design with { Section = suggested } };
        planWithDesign = planWithDesign with { Electrical = planWithDesign.Electrical with { Circuits = planWithDesign.Electrical.Circuits.SetItem(id, circuit) } };
        Summary = Describe(planWithDesign, circuit);
        // The suggestion still stands without a route length, but this warns that voltage drop was
        // not checked.
        Error = result.HasRouteLength ? null : ZenriZo.App.Resources.Strings.CableDropNotChecked;
    }

    private static decimal? Parse(string text)
    {
        // Commas become dots and parsing uses the invariant culture, so "2,5" and "2.5" both give
        // 2.5. Only a decimal point and a leading sign are allowed, so text with spaces or an
        // exponent fails, and "1,000" reads as 1.
        return decimal.TryParse(text.Replace(',', '.'), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number) ? number : null;
    }
    private static string Number(decimal number)
    {
        // Shows at most three decimals in the current culture and drops trailing zeros, so 2.500
        // becomes "2.5", or "2,5" in a comma culture, which Parse reads back as 2.5.
        return number.ToString("0.###", CultureInfo.CurrentCulture);
    }
}
