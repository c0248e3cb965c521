/*
 * Holds an area as a decimal count of square millimetres, built from two lengths or from a double
 * result rounded to two decimals, with arithmetic, ordering and text in square metres.
 */
namespace ZenriZo.Domain.Units;

using System;
using System.Globalization;

public readonly record struct Area(decimal SquareMillimetres) : IComparable<Area>
{
	public static readonly Area Zero = new(0m);

	public decimal SquareMillimetres { get; init; } = SquareMillimetres;

	public decimal SquareMetres => SquareMillimetres / 1_000_000m;

	public static Area Of(Length width, Length height) => new(width.Millimetres * height.Millimetres);

	/// <summary>
	/// For example, 12.345 rounds away from zero to 12.35; a NaN or a double outside decimal's
	/// range makes the cast throw OverflowException.
	/// </summary>
	public static Area FromComputed(double squareMillimetres)
		=> new(decimal.Round((decimal)squareMillimetres, 2, MidpointRounding.AwayFromZero));

	public static Area operator +(Area left, Area right) => new(left.SquareMillimetres + right.SquareMillimetres);
	public static Area operator -(Area left, Area right) => new(left.SquareMillimetres - right.SquareMillimetres);
	public static Area operator *(Area value, decimal factor) => new(value.SquareMillimetres * factor);

	public int CompareTo(Area other) => SquareMillimetres.CompareTo(other.SquareMillimetres);
	/// <summary>
	/// Format shows at most two decimals in the caller's culture or the current culture, while
	/// ToString shows up to three in the invariant culture and appends m².
	/// </summary>
	public string Format(IFormatProvider? culture = null) => SquareMetres.ToString("0.##", culture ?? CultureInfo.CurrentCulture);
	public override string ToString() => SquareMetres.ToString("0.###", CultureInfo.InvariantCulture) + " m²";
}
