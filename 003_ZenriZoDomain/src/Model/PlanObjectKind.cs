/*
 * Twelve plan object kinds, including risers, ducts and panels. Column is zero.
 */
namespace ZenriZo.Domain.Model;

public enum PlanObjectKind
{
    Column,
    Beam,
    WaterRiser,
    SewerRiser,
    HeatingRiser,
    GasRiser,
    VentDuct,
    ElectricalPanel,
    FloorOpening,
    Stairs,
    LowVoltagePanel,
    Chimney,
}
