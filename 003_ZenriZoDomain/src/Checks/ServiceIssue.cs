/*
 * Holds one service finding: its kind, an optional segment index, and the required and available
 * drop.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

public sealed record ServiceIssue(
    ProblemKind Kind, int? Segment = null, decimal? RequiredDrop = null, decimal? AvailableDrop = null);
