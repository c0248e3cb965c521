/*
 * Pairs a finish name with its shape and optional tiling, converting square-millimetre area to
 * square metres.
 */
using ZenriZo.Domain.Model;
using NetTopologySuite.Geometries;
namespace ZenriZo.Domain.Geometry;

/// <summary>One finish region on a surface.</summary>
public sealed record WallFinishRegion(string Finish, NetTopologySuite.Geometries.Geometry Shape, TilingSettings? Tiles = null)
{
    public decimal SquareMetres => (decimal)Shape.Area / 1_000_000m;
}
