using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A bought fixture: something that cost money but has no place in the visualization — a sink, a
/// cabinet, a floor heating mat.
/// </summary>
/// <remarks>
/// <para>
/// They're priced on their own, at the fixture's purchase price.
/// </para>
/// </remarks>
public sealed record FixturePurchase(FloorId Floor, Fixture Fixture, string Name)
{
    /// <summary>
    /// Cost of the purchase.
    /// </summary>
    public decimal Cost => Fixture.PurchasePrice;
}
