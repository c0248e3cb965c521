/*
 * Three wall alignments. Center is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum WallAlignment
{
    Center,
    Left,
    Right,
}
