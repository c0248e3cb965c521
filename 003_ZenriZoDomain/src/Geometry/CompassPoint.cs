/*
 * Eight compass points declared clockwise from North, so North is zero.
 */
namespace ZenriZo.Domain.Geometry;

public enum CompassPoint
{
    North,
    NorthEast,
    East,
    SouthEast,
    South,
    SouthWest,
    West,
    NorthWest,
}
