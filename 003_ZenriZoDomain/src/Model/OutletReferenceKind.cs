/*
 * Six outlet reference kinds. Manual is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum OutletReferenceKind
{
    Manual,
    BasinWater,
    BasinDrain,
    BathMixer,
    ShowerMixer,
    SharedMixer,
}
