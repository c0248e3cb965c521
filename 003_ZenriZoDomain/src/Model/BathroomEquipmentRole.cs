/*
 * Seven bathroom equipment roles. Automatic is the default zero.
 */
namespace ZenriZo.Domain.Model;

public enum BathroomEquipmentRole
{
    Automatic,
    Load,
    Socket,
    Control,
    Junction,
    RazorSupply,
    Passive,
}
