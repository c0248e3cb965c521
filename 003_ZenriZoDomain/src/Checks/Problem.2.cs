using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// One rule violation found by <see cref="IComplianceRule.Check"/>.
/// </summary>
public sealed record Problem(ProblemKind Kind, Severity Severity, object Element, Vec2 Where)
{
    /// <summary>Set only when <see cref="Kind"/> is <see cref="ProblemKind.HydraulicFlowProblem"/>.</summary>
    public HydraulicIssue? HydraulicIssue { get; init; }

    /// <summary>Retains the source exception for <see cref="ProblemKind.RuleEvaluationFailed"/>.</summary>
    public Exception? EvaluationFailure { get; init; }

    /// <summary>Set for <see cref="ProblemKind.ServiceZoneBoundaryCover"/>.</summary>
    public decimal? RequiredCoverMillimetres { get; init; }

    /// <summary>Set for <see cref="ProblemKind.ServiceZoneBoundaryCover"/>.</summary>
    public decimal? AvailableCoverMillimetres { get; init; }

    /// <summary>Optional circuit context.</summary>
    public string? CircuitName { get; init; }

    /// <summary>Set for <see cref="ProblemKind.WashingMachineOutletMissingAccess"/>.</summary>
    public string? AccessName { get; init; }

    /// <summary>Set for <see cref="ProblemKind.WashingMachineOutletMissingAccess"/>.</summary>
    public Guid? AccessId { get; init; }

    /// <summary>Set for <see cref="ProblemKind.WashingMachineOutletMissingAccess"/>.</summary>
    public int? ServiceSegment { get; init; }

    /// <summary>Set for <see cref="ProblemKind.UndergroundWaterDropInvalid"/>.</summary>
    public decimal? RequiredDrop { get; init; }

    /// <summary>Set for <see cref="ProblemKind.UndergroundWaterDropInvalid"/>.</summary>
    public decimal? AvailableDrop { get; init; }

    /// <summary>Set for <see cref="ProblemKind.PipeThroughBuildingElement"/>.</summary>
    public double? AvailableWidth { get; init; }

    /// <summary>Set for <see cref="ProblemKind.PipeThroughBuildingElement"/>.</summary>
    public decimal? RequiredWidth { get; init; }

    /// <summary>Set for <see cref="ProblemKind.ElectricalMountingHeightOutsideHabitableZone"/>.</summary>
    public int? BathroomZone { get; init; }

    /// <summary>Set for <see cref="ProblemKind.StructuralWorkInUnticketedWall"/>.</summary>
    public CircuitId? Circuit { get; init; }

    /// <summary>Set for <see cref="ProblemKind.StructuralWorkInUnticketedWall"/>.</summary>
    public RoomId? Room { get; init; }

    /// <summary>Set for <see cref="ProblemKind.PlasterLayerOutOfSystemLimits"/>.</summary>
    public LayerLimits? LayerLimits { get; init; }

    /// <summary>Set for <see cref="ProblemKind.PlasterLayerOutOfSystemLimits"/>.</summary>
    public decimal? LayerMinimum { get; init; }

    /// <summary>Set for <see cref="ProblemKind.PlasterLayerOutOfSystemLimits"/>.</summary>
    public decimal? LayerMaximum { get; init; }
}
