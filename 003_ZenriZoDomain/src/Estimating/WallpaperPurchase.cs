using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A wall, a width of paper, and the layout the paper is hung to.
/// </summary>
/// <param name="Room">The room the wall belongs to.</param>
/// <param name="Layout">The layout of the strips, in wall coordinates.</param>
/// <remarks>
/// <para>
/// Purchasing produces this rather than a number of panels because the number isn't free-floating:
/// it's the number of lanes the wall needs, and that's exactly what the layout records.
/// </para>
/// </remarks>
public sealed record WallpaperPurchase(Room Room, WallpaperLayout Layout);
