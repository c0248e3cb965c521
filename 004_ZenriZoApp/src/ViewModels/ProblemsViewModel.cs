/*
 * Runs the plan checks on the current document and turns each found problem into a display line
 * with a severity mark and readable text, which it exposes as Lines along with a summary Heading.
 * Refresh is the entry point: it reruns the checks, rebuilds Lines, logs any check that fell back
 * to a conservative result, and then raises change notifications so bindings re-read Lines and
 * Heading. Until Refresh is first called, Lines is empty and Heading shows the no-problems text.
 * The Show command links a line back to the canvas by selecting items whose Tag equals the
 * problem's element and raising FocusRequested with the problem's location.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ForgeCanvas.Scene;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Список проблем проекта с описанием каждой и переходом к элементу-источнику.
/// </summary>
public sealed partial class ProblemsViewModel : ObservableObject
{
    /// <summary>
    /// Every read goes through _context.Document when it happens, so Refresh and Heading always use
    /// the current plan, project and floor rather than values captured at construction.
    /// </summary>
    private EditorContext _context;
    /// <summary>
    /// Called anew on each Show, so matching runs against the canvas items that exist at that
    /// moment.
    /// </summary>
    private System.Func<IEnumerable<CanvasItem>> _selectableItems;

    public ProblemsViewModel(EditorContext context, System.Func<IEnumerable<CanvasItem>> selectableItems)
    {
        _context = context;
        _selectableItems = selectableItems;
        // An empty array lets Heading and bindings work before the first Refresh.
        Lines = System.Array.Empty<ProblemLine>();
    }

    /// <summary>
    /// Refresh replaces the whole list, and the setter raises no notification of its own, so
    /// Refresh raises it explicitly.
    /// </summary>
    public IReadOnlyList<ProblemLine> Lines { get; private set; }

    /// <summary>Заголовок списка: число проблем и число отключённых правил.</summary>
    public string Heading
    {
        get
        {
            // Heading is worked out each time it is read. With 3 lines, ProblemsCount is formatted
            // with 3; with no lines, ProblemsNone is used. The disabled-rules suffix is then
            // appended, so 3 problems and 2 disabled rules give the count text followed by
            // RulesDisabledHeading formatted with 2.
            var text = Lines.Count == 0
                ? Strings.ProblemsNone
                : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ProblemsCount, Lines.Count);

            // The disabled count is read from the plan's check settings at read time. The view
            // only sees a changed count after a Heading notification, which Refresh raises.
            return text + (_context.Document.Plan.CheckSettings.Disabled.Count > 0
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.RulesDisabledHeading, _context.Document.Plan.CheckSettings.Disabled.Count)
                : "");
        }
    }

    /// <summary>Текст проблемы, понятный человеку.</summary>
    public static string Describe(Problem problem)
    {
        // The three prefixes are always joined in the order circuit, bath zone, access, and each
        // is empty when its source is null. A circuit "C1" with access "Door" and no zone gives
        // "C1: Door: " before the message.
        var circuit = problem.CircuitName is null ? "" : problem.CircuitName + ": ";
        var zone = problem.BathroomZone is { } id
            ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.BathZonePrefix, id)
            : "";
        var access = problem.AccessName is null
            ? ""
            : problem.AccessName + ": ";
        // A hydraulic issue wins over Kind, and its wording comes from the hydraulics view model,
        // so the kind-specific branches below are skipped for it.
        if (problem.HydraulicIssue is { } hydraulic)
        {
            return circuit + zone + access + HydraulicsViewModel.IssueText(hydraulic);
        }
        // The available width is rounded down and a missing value counts as 0, so 79.6 shows as
        // 79. The required width is passed through as it is.
        if (problem.Kind == ProblemKind.PassageBlocked)
        {
            return circuit + zone + access
                + string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.AccessPassageBlocked,
                    System.Math.Floor(problem.AvailableWidth ?? 0), problem.RequiredWidth);
        }
        // For this kind Describe builds a detailed message from the segment, required drop and
        // available drop, so MessageOf's generic slope text is not reached from here.
        if (problem.Kind == ProblemKind.ServiceSlope)
        {
            return circuit + zone + access + string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.ServiceSlopeProblem, problem.ServiceSegment,
                problem.RequiredDrop, problem.AvailableDrop);
        }
        // Arguments go in the order available cover, then required cover, matching the
        // placeholders of CableCoverInsufficient.
        if (problem.Kind == ProblemKind.BathroomRouteCover)
        {
            return circuit + zone + access + string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.CableCoverInsufficient,
                problem.AvailableCoverMillimetres,
                problem.RequiredCoverMillimetres);
        }
        // Every other kind gets the fixed message for its kind, still preceded by the same
        // prefixes.
        return circuit + zone + access + MessageOf(problem.Kind);
    }

    /// <summary>
    /// Maps each kind to its localized message. Any kind without its own arm falls to the discard
    /// and shows ProblemMaybeLoadBearing, so a newly added ProblemKind needs an arm here or it will
    /// display that text.
    /// </summary>
    public static string MessageOf(ProblemKind kind) => kind switch
    {
        ProblemKind.HydraulicUnavailable => Strings.HydraulicMissingData,
        ProblemKind.HydraulicTransition => Strings.HydraulicTransition,
        ProblemKind.HydraulicCriteriaMissing => Strings.HydraulicNoCriteria,
        ProblemKind.HydraulicPressureNotChecked => Strings.HydraulicPressureNotChecked,
        ProblemKind.HydraulicVelocity => Strings.HydraulicVelocityExceeded,
        ProblemKind.HydraulicLoss => Strings.HydraulicLossExceeded,
        ProblemKind.HydraulicPressure => Strings.HydraulicPressureExceeded,
        ProblemKind.OpenWallEnd => Strings.ProblemOpenWallEnd,
        ProblemKind.ShortWall => Strings.ProblemShortWall,
        ProblemKind.OpeningBeyondWall => Strings.ProblemOpeningBeyondWall,
        ProblemKind.OpeningOverJunction => Strings.ProblemOpeningOverJunction,
        ProblemKind.OpeningsOverlap => Strings.ProblemOpeningsOverlap,
        ProblemKind.LoadBearingDemolished => Strings.ProblemLoadBearingDemolished,
        ProblemKind.ElectricalWithoutCircuit => Strings.ProblemElectricalWithoutCircuit,
        ProblemKind.ElectricalWithoutPower => Strings.ProblemElectricalWithoutPower,
        ProblemKind.ElectricalOverload => Strings.ProblemElectricalOverload,
        ProblemKind.ElectricalIncompleteProtection => Strings.ProblemElectricalIncompleteProtection,
        ProblemKind.ElectricalWithoutPanel => Strings.ProblemElectricalWithoutPanel,
        ProblemKind.ElectricalRouteWithoutCircuit => Strings.ProblemElectricalRouteWithoutCircuit,
        ProblemKind.ElectricalDesignMissing => Strings.CableNotConfigured,
        ProblemKind.ElectricalDesignUnsupported => Strings.CableUnsupported,
        ProblemKind.ElectricalCableUndersized => Strings.CableUndersized,
        ProblemKind.ElectricalVoltageDrop => Strings.CableDropExceeded,
        ProblemKind.ElectricalDropNotChecked => Strings.CableDropNotChecked,
        ProblemKind.ElectricalFaultTrip => Strings.CableFaultTripFailed,
        ProblemKind.ElectricalBreakingCapacity => Strings.CableBreakingFailed,
        ProblemKind.ElectricalFaultNotChecked => Strings.CableFaultNotChecked,
        ProblemKind.ElectricalCableLabelMismatch => Strings.CableLabelMismatch,
        ProblemKind.LightingNotChecked => Strings.LightNotChecked,
        ProblemKind.LightingBelowTarget => Strings.LightBelowTarget,
        ProblemKind.LightingOutsideRoom => Strings.LightOutsideRoom,
        ProblemKind.BathroomGeometryReview => Strings.BathGeometryReview,
        ProblemKind.BathroomSourceMissing => Strings.BathSourceMissing,
        ProblemKind.BathroomSourceOutside => Strings.BathSourceOutside,
        ProblemKind.BathroomBonding => Strings.BathBonding,
        ProblemKind.BathroomRouteZero => Strings.BathRouteZero,
        ProblemKind.BathroomRouteInstallationMissing => Strings.CableInstallationMissing,
        ProblemKind.BathroomRouteCover => Strings.CableCoverInsufficient,
        ProblemKind.BathroomRouteEntry => Strings.CableEntryNotVerified,
        ProblemKind.BathroomRouteProtectivePath => Strings.CableProtectivePathNotVerified,
        ProblemKind.BathroomBarrierReview => Strings.BathBarrierReview,
        ProblemKind.BathroomSafetyMissing => Strings.BathSafetyMissing,
        ProblemKind.BathroomNeutral => Strings.BathNeutral,
        ProblemKind.BathroomSpecialProtection => Strings.BathSpecialProtection,
        ProblemKind.BathroomSeparationMultiple => Strings.BathSeparationMultiple,
        ProblemKind.BathroomRcd => Strings.BathRcd,
        ProblemKind.BathroomEarth => Strings.BathEarth,
        ProblemKind.BathroomRcdCompatibility => Strings.BathRcdCompatibility,
        ProblemKind.BathroomCircuitMissing => Strings.BathCircuitMissing,
        ProblemKind.BathroomEquipmentMissing => Strings.BathEquipmentMissing,
        ProblemKind.BathroomDeviceNotVerified => Strings.BathDeviceNotVerified,
        ProblemKind.BathroomBasicProtection => Strings.BathBasicProtection,
        ProblemKind.BathroomIngressProtection => Strings.BathIngressProtection,
        ProblemKind.BathroomSelvVoltage => Strings.BathSelvVoltage,
        ProblemKind.FixturesOverlap => Strings.ProblemFixturesOverlap,
        ProblemKind.FixtureServiceBlocked => Strings.ProblemFixtureServiceBlocked,
        ProblemKind.FixtureOpeningBlocked => Strings.AccessOpeningBlocked,
        ProblemKind.FixtureOpeningsConflict => Strings.AccessOpeningsConflict,
        ProblemKind.DoorFurnitureBlocked => Strings.AccessDoorBlocked,
        ProblemKind.PassageHeightBlocked => Strings.AccessLowHeight,
        ProblemKind.ServiceMissingAnchor => Strings.ServiceMissingAnchor,
        ProblemKind.ServiceCollapsed => Strings.ServiceCollapsed,
        ProblemKind.ServiceUphill => Strings.ServiceUphill,
        ProblemKind.ServiceSlope => Strings.ServiceSlopeGeneric,
        ProblemKind.ServiceCriterionMissing => Strings.ServiceCriterionMissing,
        ProblemKind.ServiceLongRun => Strings.ServiceLongRun,
        ProblemKind.ServiceNoDrainTarget => Strings.ServiceNoDrainTarget,
        ProblemKind.ServiceInaccessible => Strings.ServiceInaccessible,
        ProblemKind.ClimateGeometryMissing => Strings.ClimateGeometryMissing,
        ProblemKind.ClimateInputsMissing => Strings.ClimateInputsMissing,
        ProblemKind.ClimateCoolingInsufficient => Strings.ClimateCoolingInsufficient,
        ProblemKind.ClimateAirflowInsufficient => Strings.ClimateAirflowInsufficient,
        ProblemKind.ClimateHeaterRatingMissing => Strings.ClimateHeaterRatingMissing,
        ProblemKind.ClimateHeatingInsufficient => Strings.ClimateHeatingInsufficient,
        ProblemKind.FloorHeatingEmpty => Strings.HeatFloorEmpty,
        ProblemKind.FloorHeatingInputsMissing => Strings.HeatFloorInputsMissing,
        ProblemKind.FloorHeatingControlMissing => Strings.HeatFloorControlMissing,
        ProblemKind.FloorHeatingOverlap => Strings.HeatFloorOverlap,
        ProblemKind.RoughUnknownWork => Strings.RoughMissingWork,
        ProblemKind.RoughMissingWall => Strings.RoughMissingWall,
        ProblemKind.RoughEmptyZone => Strings.RoughEmptyZone,
        ProblemKind.RoughInsufficientHeight => Strings.RoughInsufficient,
        ProblemKind.RoughFloorAssumed => Strings.RoughFloorApproximation,
        ProblemKind.RoughWallAssumed => Strings.RoughNoWallSurvey,
        ProblemKind.FloorZoneUnknownFinish => Strings.FloorZoneUnknownFinish,
        ProblemKind.FloorZoneEmpty => Strings.FloorZoneEmpty,
        ProblemKind.CeilingUnknownFinish => Strings.CeilingUnknownFinish,
        ProblemKind.CeilingEmptyZone => Strings.CeilingEmptyZone,
        ProblemKind.CeilingAboveSurvey => Strings.CeilingAboveSurvey,
        ProblemKind.CeilingFixtureConflict => Strings.CeilingFixtureConflict,
        ProblemKind.CeilingOpeningConflict => Strings.CeilingOpeningConflict,
        ProblemKind.KitchenIncomplete => Strings.KitchenIncomplete,
        ProblemKind.KitchenCriteriaMissing => Strings.KitchenCriteriaMissing,
        ProblemKind.KitchenLegOutside => Strings.KitchenLegOutside,
        ProblemKind.KitchenPerimeterOutside => Strings.KitchenPerimeterOutside,
        ProblemKind.KitchenObstructed => Strings.KitchenObstructed,
        ProblemKind.KitchenPassageThrough => Strings.KitchenPassageThrough,
        ProblemKind.SpatialRuleIncomplete => Strings.SpatialRuleIncomplete,
        ProblemKind.SpatialRuleOutside => Strings.SpatialRuleOutside,
        ProblemKind.ElectricalDisconnectionUnknown => Strings.FaultDisconnectUnknown,
        ProblemKind.ElectricalDisconnectionExceeded => Strings.FaultDisconnectExceeded,
        ProblemKind.ElectricalThermalUnknown => Strings.FaultThermalUnknown,
        ProblemKind.ElectricalThermalExceeded => Strings.FaultThermalExceeded,
        _ => Strings.ProblemMaybeLoadBearing,
    };

    /// <summary>
    /// Carries the problem's Where point so a subscriber can centre the canvas on it. Nothing here
    /// depends on whether a subscriber is attached.
    /// </summary>
    public event System.EventHandler<Vec2>? FocusRequested;

    /// <summary>Выделяет элемент-источник и просит центрировать на нём холст.</summary>
    [RelayCommand]
    private void Show(ProblemLine line)
    {
        // When there is no selection object, the selection step is skipped but focus is still
        // requested. Items are matched with object.Equals on Tag, so every item carrying the same
        // element is selected together.
        _context.Selection?.Replace(_selectableItems().Where(item => Equals(item.Tag, line.Problem.Element)));
        // Raised even when no canvas item matched, so the view still moves to the problem's
        // location.
        FocusRequested?.Invoke(this, line.Problem.Where);
    }

    /// <summary>
    /// Error maps to the stop sign and Warning to the warning sign. Every other severity gets the
    /// info mark.
    /// </summary>
    private static string MarkOf(Severity severity) => severity switch
    {
        Severity.Error => "⛔",
        Severity.Warning => "⚠",
        _ => "ℹ",
    };

    public void Refresh()
    {
        // The checks run fresh on each call. The fixture catalog and catalog file are built from
        // the project, and the ceiling height comes from the currently shown floor.
        var problems = PlanChecks.Run(_context.Document.Plan, FixtureCatalog.Of(_context.Document.Project),
            CatalogFile.Of(_context.Document.Project),
            _context.Document.Project.Floor(_context.Document.Floor).CeilingHeight);
        var lines = new List<ProblemLine>();
        // Problems that carry layer limits are shown as RoughProductWarning, filled with product,
        // limit minimum and maximum, under-tile minimum (or "—" when absent), the problem's own
        // layer range, and source. That branch skips Describe, so no circuit, zone or access
        // prefix is added.
        lines.AddRange(problems.Select(problem => new ProblemLine(
            problem, MarkOf(problem.Severity),
            problem.LayerLimits is { } limits
            ? string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.RoughProductWarning,
                limits.Product,
                limits.Minimum,
                limits.Maximum,
                limits.UnderTileMinimum?.ToString(System.Globalization.CultureInfo.CurrentCulture) ?? "—",
                problem.LayerMinimum,
                problem.LayerMaximum,
                limits.Source)
            : Describe(problem))));
        // Wrapping the list in a read-only collection means consumers cannot change it. The next
        // Refresh builds a new list rather than editing this one.
        Lines = new ReadOnlyCollection<ProblemLine>(lines);
        // Runs after Lines is assigned and before the notifications, so each logged fallback
        // matches a line that is about to be shown.
        foreach (var line in Lines.Where(line => line.Problem.EvaluationFailure is not null))
        {
            ZenriZo.App.Services.AppLog.Warning(
                line.Problem.EvaluationFailure!,
                "Project check used conservative fallback: {Kind}",
                line.Problem.Kind);
        }
        // Heading depends on Lines.Count, so both notifications are needed. Without the second,
        // the count in the heading would stay stale.
        OnPropertyChanged(nameof(Lines));
        OnPropertyChanged(nameof(Heading));
    }
}
