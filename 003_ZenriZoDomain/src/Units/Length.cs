/*
 * Holds a length as a decimal count of millimetres. Values computed in double are snapped to a
 * 0.01 mm grid, while decimal inputs keep their exact value. Parsing accepts an optional unit
 * suffix and converts with fixed millimetre factors.
 */
namespace ZenriZo.Domain.Units;

using System;
using System.Globalization;

public readonly record struct Length : IComparable<Length>
{
	public const decimal Resolution = 0.01m;
	public static readonly Length Zero = new(0m);

	/// <summary>
	/// The constructor is private, so values come only from Mm, From, FromComputed and the
	/// operators, and only FromComputed rounds.
	/// </summary>
	private Length(decimal millimetres) { Millimetres = millimetres; }

	public decimal Millimetres { get; }
	public bool IsPositive => Millimetres > 0m;

	public static Length Mm(decimal millimetres) => new(millimetres);
	public static Length From(decimal value, LengthUnit unit) => new(value * MillimetresPer(unit));
	public static Length FromComputed(double millimetres) => new(Round(millimetres));

	/// <summary>
	/// Divides by the resolution, rounds to a whole step and scales back: 12.345 gives 1234.5
	/// steps, which rounds away from zero to 1235, so 12.35, and -12.345 gives -12.35.
	/// </summary>
	public static decimal Round(double millimetres)
		=> Math.Round((decimal)millimetres / Resolution, MidpointRounding.AwayFromZero) * Resolution;

	public double ToDouble() => (double)Millimetres;
	public decimal In(LengthUnit unit) => Millimetres / MillimetresPer(unit);

	public static Length operator +(Length left, Length right) => new(left.Millimetres + right.Millimetres);
	public static Length operator -(Length left, Length right) => new(left.Millimetres - right.Millimetres);
	public static Length operator -(Length value) => new(-value.Millimetres);
	public static Length operator *(Length value, decimal factor) => new(value.Millimetres * factor);
	public static Length operator /(Length value, decimal divisor) => new(value.Millimetres / divisor);
	public static bool operator <(Length left, Length right) => left.Millimetres < right.Millimetres;
	public static bool operator >(Length left, Length right) => left.Millimetres > right.Millimetres;
	public static bool operator <=(Length left, Length right) => left.Millimetres <= right.Millimetres;
	public static bool operator >=(Length left, Length right) => left.Millimetres >= right.Millimetres;
	/// <summary>
	/// When the two values are equal, Max and Min return the left operand.
	/// </summary>
	public static Length Max(Length left, Length right) => left >= right ? left : right;
	public static Length Min(Length left, Length right) => left <= right ? left : right;

	public int CompareTo(Length other) => Millimetres.CompareTo(other.Millimetres);
	public string Format(LengthUnit unit, IFormatProvider? culture = null) => In(unit).ToString("0.##", culture ?? CultureInfo.CurrentCulture);
	public override string ToString() => Millimetres.ToString("0.##", CultureInfo.InvariantCulture) + " mm";

	public static bool TryParse(string? text, LengthUnit defaultUnit, out Length length)
	{
		length = Zero;
		if (string.IsNullOrWhiteSpace(text))
			return false;
		// Only ASCII spaces are removed and a comma becomes the decimal point, so "1,5 см" becomes
		// "1.5см"; a thousands separator leaves two points, and the number then fails to parse.
		var normalized = text.Trim().Replace(" ", "", StringComparison.Ordinal).Replace(',', '.').ToLowerInvariant();
		var split = normalized.Length;
		// The run of trailing letters is the unit suffix, so "1.5см" splits into "1.5" and "см"
		// and gives 15 mm.
		while (split > 0 && char.IsLetter(normalized[split - 1]))
			split--;
		if (!TryUnit(normalized[split..], defaultUnit, out var unit) ||
			!decimal.TryParse(normalized[..split], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var number))
			return false;
		// From can overflow for a very large number in a larger unit, and that overflow is
		// reported as a failed parse.
		try { length = From(number, unit); }
		catch (OverflowException) { return false; }
		return true;
	}

	private static bool TryUnit(string suffix, LengthUnit defaultUnit, out LengthUnit unit)
	{
		// (LengthUnit)(-1) marks an unknown suffix, and Enum.IsDefined also rejects an undefined
		// defaultUnit.
		unit = suffix switch
		{
			"" => defaultUnit,
			"мм" or "mm" => LengthUnit.Millimetre,
			"см" or "cm" => LengthUnit.Centimetre,
			"m" or "м" => LengthUnit.Metre,
			"in" or "дюйм" => LengthUnit.Inch,
			"ft" or "фут" => LengthUnit.Foot,
			_ => (LengthUnit)(-1),
		};
		return Enum.IsDefined(unit);
	}

	/// <summary>
	/// From and In both depend on these factors, so an undefined unit throws in either of them
	/// instead of producing a value.
	/// </summary>
	private static decimal MillimetresPer(LengthUnit unit) => unit switch
	{
		LengthUnit.Millimetre => 1m,
		LengthUnit.Centimetre => 10m,
		LengthUnit.Metre => 1000m,
		LengthUnit.Inch => 25.4m,
		LengthUnit.Foot => 304.8m,
		_ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null),
	};
}
