/*
 * Nine work zone kinds. FloorFinish is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum WorkZoneKind
{
    FloorFinish,
    Plaster,
    Screed,
    Waterproofing,
    ThermalInsulation,
    AcousticInsulation,
    Heating,
    LevelingCompound,
    Scan,
}
