/*
 * Five envelope kinds. Wall is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum EnvelopeKind
{
    Wall,
    Glazing,
    Ceiling,
    Floor,
    Manual,
}
