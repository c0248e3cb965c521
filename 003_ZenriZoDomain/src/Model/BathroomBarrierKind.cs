/*
 * Three bathroom barrier kinds. FixedScreen is the default zero.
 */
namespace ZenriZo.Domain.Model;

public enum BathroomBarrierKind
{
    FixedScreen,
    ClosedShowerDoor,
    Curtain,
}
