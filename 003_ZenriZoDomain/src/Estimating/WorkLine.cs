using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A priced work line.
/// </summary>
/// <param name="Work">The work from the catalog.</param>
/// <param name="Place">Which part of the apartment it was done in.</param>
/// <param name="Room">The room, when there's one.</param>
/// <param name="Counted">Quantity counted from the drawing — the natural one.</param>
/// <param name="Quantity">What the estimate uses. Equals <paramref name="Counted"/> until someone edits
/// it; then it's the manual value and <see cref="IsManual"/> is set.</param>
/// <param name="BasePrice">The catalog's base price.</param>
/// <param name="RegionFactor">The region factor.</param>
/// <remarks>
/// <para>
/// Cost is always <c>Quantity x (BasePrice x RegionFactor)</c>. There's deliberately nowhere to record
/// a total, for the same reasons as <see cref="MaterialLine"/>: whatever is stored alongside the
/// numbers it is derived from is eventually a different number.
/// </para>
/// <para>
/// The full precision of the region factor is carried through.
/// </para>
/// </remarks>
public sealed record WorkLine(
    CatalogWork Work,
    WorkPlace Place,
    Room? Room,
    decimal Counted,
    decimal Quantity,
    decimal BasePrice,
    decimal RegionFactor)
{
    /// <summary>
    /// Where the work was priced from: true when it came from the user's own catalog rather than
    /// the built-in one.
    /// </summary>
    public bool IsOwn { get; init; }

    /// <summary>
    /// Whether someone changed the quantity. A manual line keeps that value — counting doesn't
    /// overwrite it — and says so, rather than pretending the two agree.
    /// </summary>
    public bool IsManual => Quantity != Counted;

    /// <summary>
    /// The unit price, in the region.
    /// </summary>
    public decimal UnitPrice => BasePrice * RegionFactor;

    /// <summary>
    /// Cost of the line.
    /// </summary>
    public decimal Cost => Quantity * UnitPrice;
}
