namespace ZenriZo.Domain.Geometry;

/// <summary>One tile of a covering, at its site and at the angle it is to be laid.</summary>
/// <param name="Turned">True when the piece lies at a quarter turn.</param>
/// <param name="CutLength">Millimetres of cut in the tile.</param>
/// <param name="Reusable">The remnant is worth keeping.</param>
/// <param name="IsWhole">The piece needs no cutting.</param>
/// <param name="MinimumWidth">Smallest width of the piece, in mm.</param>
public sealed record CoveringPiece(
    int Row, int Column, bool Turned, NetTopologySuite.Geometries.Geometry Shape, decimal CutLength, bool Reusable, bool IsWhole, double MinimumWidth);
