/*
 * Two wall sides. Left is the default zero value.
 */
namespace ZenriZo.Domain.Geometry;

public enum WallSide
{
    Left,
    Right,
}
