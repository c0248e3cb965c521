// A stand-in for ACadSharp's UnitsType, written for this project: the $INSUNITS codes CadImport knows.
namespace ACadSharp.Types.Units;

/// <summary>Drawing units, numbered as the DXF $INSUNITS variable numbers them.</summary>
public enum UnitsType
{
    Unitless = 0,
    Inches = 1,
    Feet = 2,
    Millimeters = 4,
    Centimeters = 5,
    Meters = 6,
    Yards = 10,
    Decimeters = 14,
}
