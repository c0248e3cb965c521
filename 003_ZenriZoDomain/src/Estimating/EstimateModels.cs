using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>One applied work instance in a floor: which work, where, and how many units counted.</summary>
public sealed record WorkLine(
    CatalogWork Work,
    WorkPlace Place,
    Room Room,
    decimal Counted,
    decimal Quantity,
    decimal BasePrice,
    decimal RegionFactor)
{
    public bool IsOwn { get; init; }
    /// <summary>
    /// Any difference from Counted, including a fractional one, flags the line as manual; setting
    /// Quantity back to Counted clears the flag.
    /// </summary>
    public bool IsManual => Quantity != Counted; // qty — ручной override
    /// <summary>Base rate times the geozone factor — what the room's markup must key off.</summary>
    public decimal UnitPrice => BasePrice * RegionFactor;
    /// <summary>
    /// Priced from Quantity, not Counted, so a manual override changes the cost. Example: Quantity
    /// 12, BasePrice 100, RegionFactor 1.2 gives UnitPrice 120 and Cost 1440.
    /// </summary>
    public decimal Cost => Quantity * UnitPrice;
}

/// <summary>One applied material: a catalog unit with the amount worked out from rooms.</summary>
public sealed record MaterialLine(
    CatalogMaterial Material,
    decimal Amount,
    decimal Packages,
    decimal PackagePrice)
{
    public bool IsOwn { get; init; }
    public string? Link { get; init; }
    /// <summary>
    /// Amount does not enter the cost; only Packages does. Example: 3 packages at 450 cost 1350.
    /// </summary>
    public decimal Cost => Packages * PackagePrice;
}

/// <summary>
/// One fixture or unit of equipment bought — a market mixer, a boiler. Building materials follow from
/// work and geometry; fixtures are a purchase list, and the estimate is where that list is kept whole.
/// </summary>
public sealed record FixturePurchase(FloorId Floor, Fixture Fixture, string Name)
{
    /// <summary>What an order of one costs. Zero means wanted but not yet priced.</summary>
    public decimal Cost => Fixture.PurchasePrice;
}

/// <summary>One room's wallpaper — rolls counted from the walls' perimeter, no cut waste.</summary>
public sealed record WallpaperPurchase(Room Room, WallpaperLayout Layout);

/// <summary>
/// One net piece of a covering bought for a surface — a panel, a range of tiles, a run of trim.
/// Which pieces are one buyer's package depends on the covering's joint policy, not on the piece
/// itself, so this names the pieces without grouping them.
/// </summary>
public sealed record CoveringPurchase(
    Room Room,
    FinishSurface Surface,
    SurfaceLayout Layout,
    WallId? Wall = null,
    WallSide? Side = null,
    int WallNumber = 0,
    decimal CoveredArea = 0m,
    string? Finish = null)
{
    /// <summary>Where the covered area sits — which ceiling; null for a wall.</summary>
    public string? ZoneName { get; init; }
}
