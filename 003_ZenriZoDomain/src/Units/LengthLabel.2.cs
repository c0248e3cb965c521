/*
 * Builds a display label for a length, with a fixed precision for each unit; feet and any other
 * unit fall through to a feet-and-inches label.
 */
namespace ZenriZo.Domain.Units;

using System;
using System.Globalization;

public static class LengthLabel
{
	public static string Of(Length length, LengthUnit unit, IFormatProvider? culture = null)
	{
		culture ??= CultureInfo.CurrentCulture;
		var value = length.In(unit);
		return unit switch
		{
			LengthUnit.Millimetre => value.ToString("0", culture),
			LengthUnit.Centimetre => value.ToString("0.#", culture),
			LengthUnit.Metre => value.ToString("0.00", culture),
			LengthUnit.Inch => value.ToString("0.#", culture) + "\"",
			_ => FeetAndInches(length, culture),
		};
	}

	private static string FeetAndInches(Length length, IFormatProvider culture)
	{
		// Inches are rounded before the split, so 47.96 in becomes 48.0 and gives 4' 0" rather
		// than 3' 12"; the sign is added separately because the split works on the absolute value.
		var inches = Math.Round(Math.Abs(length.In(LengthUnit.Inch)), 1);
		var feet = Math.Floor(inches / 12m);
		var remainder = inches - feet * 12m;
		var sign = length.Millimetres < 0m ? "-" : "";
		return string.Create(culture, $"{sign}{feet:0}' {remainder:0.#}\"");
	}
}
