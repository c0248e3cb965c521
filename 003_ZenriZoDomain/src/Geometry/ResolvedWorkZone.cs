using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// A work zone together with the shape it resolves to on a wall elevation.
/// </summary>
public sealed record ResolvedWorkZone(
    WorkZone Zone,
    NetTopologySuite.Geometries.Geometry Shape,
    WallElevation Wall)
{
    /// <summary>The area of <see cref="Shape"/> in square metres.</summary>
    public decimal SquareMetres => (decimal)Shape.Area / 1_000_000m;
}
