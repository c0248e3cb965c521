/*
 * Eight service systems. ServiceChecks requires a drain target only for Sewer.
 */
namespace ZenriZo.Domain.Model;

public enum ServiceSystem
{
    ColdWater,
    HotWater,
    Sewer,
    HeatingSupply,
    HeatingReturn,
    Refrigerant,
    Condensate,
    Ventilation,
}
