/*
 * Five finish surfaces. Floor is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum FinishSurface
{
    Floor,
    Walls,
    Skirting,
    Ceiling,
    Cornice,
}
