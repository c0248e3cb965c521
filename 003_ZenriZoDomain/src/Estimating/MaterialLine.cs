namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A priced material line: a material, how much of it is needed, and what it costs.
/// </summary>
/// <param name="Material">The material from the catalog.</param>
/// <param name="Amount">The amount needed in the material's own unit — elements, m2, m.</param>
/// <param name="Packages">How many packages of this material have been bought.</param>
/// <param name="PackagePrice">Price of the material, from the catalog.</param>
/// <remarks>
/// <para>
/// Cost is determined by <see cref="Packages"/>: a line with no packages bought costs 0.
/// </para>
/// <para>
/// There's deliberately nowhere to record a total for the line. Cost is what the packages say.
/// </para>
/// </remarks>
public sealed record MaterialLine(
    CatalogMaterial Material,
    decimal Amount,
    decimal Packages,
    decimal PackagePrice)
{
    /// <summary>
    /// Whether the material comes from the user's own catalog rather than the built-in one.
    /// </summary>
    public bool IsOwn { get; init; }

    /// <summary>
    /// The source link of <see cref="Material"/> at the time the line was computed, when one
    /// was resolved; otherwise null.
    /// </summary>
    public string? Link { get; init; }

    /// <summary>
    /// Cost of the material.
    /// </summary>
    public decimal Cost => Packages * PackagePrice;
}
