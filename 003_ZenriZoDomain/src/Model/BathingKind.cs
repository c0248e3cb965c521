/*
 * Bathing kinds: a bath, a shower tray, or a shower without a tray.
 */
namespace ZenriZo.Domain.Model;

public enum BathingKind
{
    Bath,
    ShowerTray,
    ShowerWithoutTray,
}
