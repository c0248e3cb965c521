using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A surface to be covered, what it was covered with, and the strips laid over it.
/// </summary>
/// <param name="Room">The room the surface belongs to.</param>
/// <param name="Surface">Floor, ceiling or a wall — the surface identified as one.</param>
/// <param name="Layout">The strips laid over the surface, in surface coordinates.</param>
/// <param name="Wall">The wall, when <paramref name="Surface"/> is one.</param>
/// <param name="Side">Which side of the material is laid, when it has sides.</param>
/// <param name="WallNumber">Room leg index, stored on a door or window over this wall.</param>
/// <param name="CoveredArea">What the product was chosen to cover, minus openings that were cut
/// out — the number the pack size is divided by. Zero when it wasn't recorded.</param>
/// <param name="Finish">What the surface is to be finished with: paint and not a covering of its
/// own, a surface that needs no finishing. Null when unstated.</param>
/// <remarks>
/// <para>
/// Like <see cref="WallpaperPurchase"/>, this carries no currency and no count: the strips and the
/// material line come from the same product's rules, so they agree by construction.
/// </para>
/// </remarks>
public sealed record CoveringPurchase(
    Room Room,
    FinishSurface Surface,
    SurfaceLayout Layout,
    WallId? Wall = null,
    WallSide? Side = null,
    int WallNumber = 0,
    decimal CoveredArea = 0,
    string? Finish = null)
{
    /// <summary>
    /// Wet-zone name, when one was recorded; otherwise null.
    /// </summary>
    public string? ZoneName { get; init; }
}
