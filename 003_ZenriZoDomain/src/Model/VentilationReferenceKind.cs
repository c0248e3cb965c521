/*
 * Eight ventilation reference kinds. Storage is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum VentilationReferenceKind
{
    Storage,
    ElectricKitchen,
    GasKitchen,
    Bathroom,
    ToiletLaundry,
    LivingArea,
    LivingNatural,
    LivingMechanical,
}
