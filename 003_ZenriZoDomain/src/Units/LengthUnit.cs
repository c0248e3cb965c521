/*
 * Five length units, metric ones first. Millimetre is the default zero value.
 */
namespace ZenriZo.Domain.Units;

public enum LengthUnit
{
    Millimetre,
    Centimetre,
    Metre,
    Inch,
    Foot,
}
