/*
 * Formats a length in the chosen unit, using the given culture or else the current one; any unit
 * other than the four metric and inch cases gets feet and inches.
 */
namespace ZenriZo.Domain.Units;

using System.Globalization;

/// <summary>Unit-aware length labels for export and reports.</summary>
public static class LengthLabel
{
    public static string Of(Length length, LengthUnit unit, IFormatProvider? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;
        return unit switch
        {
            LengthUnit.Millimetre => length.In(unit).ToString("0", culture),
            LengthUnit.Centimetre => length.In(unit).ToString("0.#", culture),
            LengthUnit.Metre => length.In(unit).ToString("0.00", culture),
            LengthUnit.Inch => length.In(unit).ToString("0.#", culture) + "\"",
            _ => FeetAndInches(length, culture),
        };
    }

    private static string FeetAndInches(Length length, IFormatProvider culture)
    {
        // Rounding to a tenth before splitting avoids labels like 11' 12": 143.96 inches becomes
        // 144.0, so 12 feet and a remainder of 0 print as 12' 0". The sign is reapplied from the
        // millimetre value.
        var inches = decimal.Round(decimal.Abs(length.In(LengthUnit.Inch)), 1);
        var feet = decimal.Floor(inches / 12m);
        var remainder = inches - (feet * 12m);
        var sign = length.Millimetres < 0m ? "-" : string.Empty;
        return $"{sign}{feet.ToString("0", culture)}' {remainder.ToString("0.#", culture)}\"";
    }
}
