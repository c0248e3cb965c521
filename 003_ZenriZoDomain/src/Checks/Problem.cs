using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// A technical check of the variant (<see cref="StructuralChecks.Run"/>). It lives
/// in the model, not in the interface: the app only displays the list it receives.
/// </summary>
public sealed record Problem(ProblemKind Kind, Severity Severity, object Element, Vec2 Where)
{
    /// <summary>
    /// Calculation outcome (unsolved piping, reverse return, extreme flow,
    /// missing reference performance). Only set for kinds
    /// <see cref="ProblemKind.Hydraulic"/>.
    /// </summary>
    public HydraulicIssue? HydraulicIssue { get; init; }

    /// <summary>
    /// Required vs. available free cover depth, in millimetres (for kinds
    /// <see cref="ProblemKind.CoverTooShallow"/>/
    /// <see cref="ProblemKind.CoverMissing"/>). Absent for all other problem kinds.
    /// </summary>
    public decimal? RequiredCoverMillimetres { get; init; }

    /// <summary>
    /// Set for the same kinds as RequiredCoverMillimetres. Read the two together.
    /// </summary>
    public decimal? AvailableCoverMillimetres { get; init; }

    /// <summary>
    /// The individual calculation that failed: the fixture in
    /// <see cref="Problem.Element"/> could not be included
    /// (<see cref="ProblemKind.HydraulicEvaluationFailed"/>). <c>null</c> otherwise.
    /// </summary>
    public Exception? EvaluationFailure { get; init; }

    /// <summary>
    /// Circuit name for element-related checks, so the report does not need to
    /// resolve it through the plan. Absent for plan-level checks.
    /// </summary>
    public string? CircuitName { get; init; }

    /// <summary>
    /// Access (manhole/stub) name for elevation and cover/insulation kinds. Absent
    /// for all others.
    /// </summary>
    public string? AccessName { get; init; }

    /// <summary>
    /// Access identity for <see cref="Problem.AccessName"/>; <c>null</c> for the
    /// same kinds as <c>AccessName</c>.
    /// </summary>
    public Guid? AccessId { get; init; }

    /// <summary>
    /// Service segment for gradient kinds; <c>null</c> for the same kinds as
    /// <c>AccessId</c>. Required, together with <c>AccessId</c>, to resolve a
    /// duplicate access name in the report.
    /// </summary>
    public int? ServiceSegment { get; init; }

    /// <summary>
    /// Available and required vertical drop (millimetres) for
    /// <see cref="ProblemKind.GradientTooFlat"/>/
    /// <see cref="StructuralChecks.GradientInsufficient"/>.
    /// <see cref="Problem.Where"/> stays the plan-coordinate anchor; the drop value
    /// itself (millimetres, may be negative) is these fields rather than a
    /// coordinate component.
    /// </summary>
    public decimal? RequiredDrop { get; init; }

    /// <summary>
    /// Set for the same kinds as RequiredDrop. The two are compared in millimetres.
    /// </summary>
    public decimal? AvailableDrop { get; init; }

    /// <summary>
    /// For <see cref="ProblemKind.BathroomZoneWetLocationTooNarrow"/>: the available
    /// width, measured against <see cref="Problem.RequiredWidth"/>.
    /// Absent for every other problem kind.
    /// </summary>
    public double? AvailableWidth { get; init; }
    /// <summary>
    /// This is decimal while AvailableWidth is double, so comparing them needs an explicit
    /// conversion.
    /// </summary>
    public decimal? RequiredWidth { get; init; }

    /// <summary>
    /// For <see cref="ProblemKind.BathroomZoneWetLocationTooNarrow"/>: the
    /// IEC 60364-7-701 bathroom zone (0/1/2, defined on
    /// <see cref="StructuralChecks.BathroomZoneRadiusMetres"/>) an affected
    /// luminaire's shortfall is measured in. <c>null</c> for every other kind.
    /// </summary>
    public int? BathroomZone { get; init; }

    /// <summary>
    /// Circuit identity (<see cref="Problem.CircuitName"/> is a presentation-only
    /// expected name, possibly a report fallback) for the checks whose duplicate
    /// name collides: <see cref="ProblemKind.ConsumerUnreachable"/>,
    /// <see cref="ProblemKind.LowVoltageLineTooLong"/> and
    /// <see cref="ProblemKind.CircuitNotTight"/> (both cable kinds). <c>null</c> for
    /// problems not tied to one of these circuits.
    /// </summary>
    public CircuitId? Circuit { get; init; }

    /// <summary>
    /// Room identity (<see cref="Problem.RoomName"/> is a presentation-only
    /// expected name, possibly a report fallback) for the checks whose duplicate
    /// name collides: <see cref="ProblemKind.SocketMissing"/> and
    /// <see cref="StructuralChecks.SocketBelowLayerMinimum"/>. <c>null</c> for
    /// problems not tied to one of those rooms.
    /// </summary>
    public RoomId? Room { get; init; }

    /// <summary>
    /// For <see cref="StructuralChecks.CableAbovePvcLimit"/> only: the PVC pull
    /// temperature limit (under surface / embedded) the route's worst segment is
    /// measured against. <c>null</c> for every other kind, and absent when the
    /// weakest stated temperature limit is a medium cable's own conductor limit
    /// rather than PVC's. When present, <c>RequiredCoverMillimetres</c>/
    /// <c>AvailableCoverMillimetres</c> still carry the segment's required and
    /// actual cover depth (this issue only arises on a
    /// <see cref="ProblemKind.CoverTooShallow"/> mounting).
    /// </summary>
    public LayerLimits? LayerLimits { get; init; }

    public decimal? LayerMinimum { get; init; }

    public decimal? LayerMaximum { get; init; }
}
