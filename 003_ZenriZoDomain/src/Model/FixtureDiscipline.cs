/*
 * Nine fixture disciplines. Furniture is zero and Other is last.
 */
namespace ZenriZo.Domain.Model;

public enum FixtureDiscipline
{
    Furniture,
    Appliance,
    Plumbing,
    Heating,
    Electrics,
    Lighting,
    Ventilation,
    Communications,
    Other,
}
