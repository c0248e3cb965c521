using SkiaSharp;

namespace ForgeCanvas.Viewing;

/// <summary>Colors and sizes for rulers and grid lines.</summary>
public sealed record GuideStyle
{
    public SKColor Background { get; init; } = SKColors.White;
    /// <summary>
    /// Each grid position is stroked once, with either the minor or the major paint, so these two
    /// never overlap.
    /// </summary>
    public SKColor MinorLine { get; init; } = new(238, 238, 238);
    public SKColor MajorLine { get; init; } = new(214, 214, 214);
    public SKColor RulerBackground { get; init; } = new(245, 245, 245);
    public SKColor RulerText { get; init; } = new(80, 80, 80);

    /// <summary>Smallest on-screen gap between adjacent minor grid lines.</summary>
    public double MinimumMinorPixels { get; init; } = 12d;

    /// <summary>Ruler width and height in screen pixels.</summary>
    public double RulerThickness { get; init; } = 20d;

    /// <summary>
    /// Labels major ruler ticks with at most three decimals, using the current culture's decimal
    /// separator.
    /// </summary>
    public Func<double, string> FormatRulerValue { get; init; } =
        static value => value.ToString("0.###", System.Globalization.CultureInfo.CurrentCulture);
}
