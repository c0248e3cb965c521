/*
 * Four floor heating kinds. Cable is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum FloorHeatingKind
{
    Cable,
    Mat,
    Film,
    Water,
}
