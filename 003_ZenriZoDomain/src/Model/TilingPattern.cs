/*
 * Three tiling patterns. Straight is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum TilingPattern
{
    Straight,
    Staggered,
    Herringbone,
}
