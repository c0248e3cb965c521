using SkiaSharp;

namespace ForgeCanvas.Rendering;

/// <summary>Whether <see cref="LineWeight.Value"/> is pixels on the editor's own canvas or paper millimetres on the output it's printed to.</summary>
public enum LineWeightUnit
{
    /// <summary>A fixed width in screen pixels.</summary>
    Pixels,

    /// <summary>A width in paper millimetres.</summary>
    PaperMillimetres,
}

/// <summary>A line width in <see cref="Unit"/>, converted to world units by <see cref="RenderContext.ToWorld"/> once per render.</summary>
public readonly record struct LineWeight(double Value, LineWeightUnit Unit)
{
    /// <summary>A fixed width in screen pixels.</summary>
    public static LineWeight Pixels(double value) => new(value, LineWeightUnit.Pixels);

    /// <summary>A width in paper millimetres.</summary>
    public static LineWeight PaperMillimetres(double value) => new(value, LineWeightUnit.PaperMillimetres);
}

/// <param name="Dashes">Dash and gap lengths in the same unit as <paramref name="Weight"/>, or <see langword="null"/> for a solid line.</param>
public sealed record StrokeStyle(SKColor Color, LineWeight Weight, IReadOnlyList<double>? Dashes = null)
{
    /// <summary>A solid <paramref name="color"/> line one pixel wide.</summary>
    public static StrokeStyle Hairline(SKColor color) => new(color, LineWeight.Pixels(1));
}

/// <summary>
/// As a record it compares by colour, so equal styles share one cached fill paint.
/// </summary>
public sealed record FillStyle(SKColor Color);

/// <param name="Height">World units, drawn one-to-one rather than through <see cref="RenderContext.ToWorld"/>.</param>
/// <param name="FontFamily"><see langword="null"/> uses <see cref="CanvasFonts.DefaultFamily"/>.</param>
public sealed record TextStyle(SKColor Color, double Height, string? FontFamily = null, bool Bold = false);
