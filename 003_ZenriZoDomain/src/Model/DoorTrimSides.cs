/*
 * Door trim can be on no sides, one side, or both sides. None is zero.
 */
namespace ZenriZo.Domain.Model;

public enum DoorTrimSides
{
    None,
    One,
    Both,
}
