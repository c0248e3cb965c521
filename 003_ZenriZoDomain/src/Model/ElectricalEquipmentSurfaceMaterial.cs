namespace ZenriZo.Domain.Model;

/// <summary>
/// What the accessible surface of an electrical fixture is made of; an insulating surface may
/// stand in bathroom zones 1 and 2 on an ordinary circuit.
/// </summary>
public enum ElectricalEquipmentSurfaceMaterial
{
    Unspecified,
    Conductive,
    Insulating,
}
