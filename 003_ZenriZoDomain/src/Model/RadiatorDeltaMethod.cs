/*
 * Two radiator delta methods. Arithmetic is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum RadiatorDeltaMethod
{
    Arithmetic,
    Logarithmic,
}
