/*
 * Seven wall materials. Block is zero and Other is last.
 */
namespace ZenriZo.Domain.Model;

public enum WallMaterial
{
    Block,
    Brick,
    Concrete,
    Plasterboard,
    Wood,
    Glass,
    Other,
}
