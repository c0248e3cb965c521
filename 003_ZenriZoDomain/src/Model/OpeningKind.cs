/*
 * Five opening kinds. Window is zero and ExteriorDoor is last.
 */
namespace ZenriZo.Domain.Model;

public enum OpeningKind
{
    Window,
    Door,
    Doorway,
    Niche,
    ExteriorDoor,
}
