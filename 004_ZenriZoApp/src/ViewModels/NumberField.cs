using System.Globalization;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// A number in a text field: shown in the current culture without trailing zeros, read back with
/// either a comma or a point as the decimal separator.
/// </summary>
public static class NumberField
{
    public static string Format(decimal value) => value.ToString("0.####", CultureInfo.CurrentCulture);

    public static string Format(double value) => value.ToString("0.####", CultureInfo.CurrentCulture);

    /// <summary>The number, or <see langword="null"/> while the text is empty or not one.</summary>
    public static decimal? ParseDecimal(string? text, NumberStyles styles) =>
        decimal.TryParse(text?.Trim().Replace(',', '.'), styles, CultureInfo.InvariantCulture, out var value)
            ? value
            : null;

    /// <summary>The number, or <see langword="null"/> while the text is empty or not one.</summary>
    public static double? ParseDouble(string? text, NumberStyles styles) =>
        double.TryParse(text?.Trim().Replace(',', '.'), styles, CultureInfo.InvariantCulture, out var value)
            ? value
            : null;
}
