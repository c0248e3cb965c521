using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// What the contractor dictates for a panel: which pattern and the board dimensions.
/// Placements (surface → piece) are derived — they do not live in the model because
/// they can be regenerated; settings, measured and decided, they do.
/// </summary>
public sealed record TilingSettings(
    Length Length,
    Length Width,
    Length Gap,
    double Angle,
    decimal RowOffset,     // fraction of <Length> applied between rows — 0.5 = the half-shift
    TilingPattern Pattern)
{
    /// <summary>
    /// Where the pattern starts, in plan coordinates, as chosen by the contractor.
    /// Null = none chosen.
    /// </summary>
    public PlanPoint? Origin { get; init; }

    /// <summary>
    /// Whether the leftovers of the pieces already cut are reused by the packing
    /// instead of being thrown away. Default on.
    /// </summary>
    public bool ReuseOffcuts { get; init; } = true;

    /// <summary>
    /// The smallest piece the reuse takes from a leftover — smaller leftovers are
    /// skipped. Default 50 mm.
    /// </summary>
    public Length MinimumCut { get; init; } = Length.Mm(50m);

    /// <summary>
    /// The gap must be strictly smaller than both board sides, so a step never consists of gap
    /// alone. A row offset of 1 would shift a whole board, which looks the same as no shift, so the
    /// range is [0, 1). Enum.IsDefined rejects pattern values cast from stray integers. Origin and
    /// ReuseOffcuts are not checked here.
    /// </summary>
    public bool IsValid =>
        Length.Millimetres >= 100m && Width.Millimetres >= 50m &&
        Gap.Millimetres >= 0m && Gap < Width && Gap < Length &&
        !double.IsNaN(Angle) && !double.IsInfinity(Angle) &&
        RowOffset >= 0m && RowOffset < 1m &&
        Enum.IsDefined(Pattern) &&
        MinimumCut.Millimetres >= 0m;

    /// <summary>
    /// Plank floors: 1200 × 200, running-bond, half-offset.
    /// </summary>
    public static readonly TilingSettings Planks = new(
        Length: Length.Mm(1200m),
        Width: Length.Mm(200m),
        Gap: Length.Zero,
        Angle: 0,
        RowOffset: 0.5m,
        Pattern: TilingPattern.Staggered);

    /// <summary>
    /// Porcelain: 600 × 300, straight rows, 2 mm of gap.
    /// </summary>
    public static readonly TilingSettings Tiles = new(
        Length: Length.Mm(600m),
        Width: Length.Mm(300m),
        Gap: Length.Mm(2m),
        Angle: 0,
        RowOffset: 0m,
        Pattern: TilingPattern.Straight);
}

/// <summary>
/// How the rows are laid: aligned, or running-bond (rows shifted by the row offset).
/// </summary>
public enum TilingPattern
{
    /// <summary>
    /// Straight is the enum's default value, so an unset pattern reads as straight rows.
    /// </summary>
    Straight,
    /// <summary>
    /// Only this pattern gives the row offset a visible effect. The straight preset keeps the
    /// offset at 0.
    /// </summary>
    Staggered,
    Herringbone,
}
