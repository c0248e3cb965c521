/*
 * Picks the smallest step of 1, 2 or 5 times a power of ten whose on-screen gap meets the pixel
 * minimum, plus a matching major step.
 */
namespace ForgeCanvas.Viewing;

/// <summary>Selects a stable 1-2-5 minor and major grid for one viewport scale.</summary>
public readonly record struct GridSpacing(double Minor, double Major)
{
    public static GridSpacing For(double pixelsPerWorld, double minimumMinorPixels)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(pixelsPerWorld);

        var targetWorld = minimumMinorPixels / pixelsPerWorld;
        var decade = Math.Pow(10d, Math.Floor(Math.Log10(targetWorld)));
        ReadOnlySpan<double> multipliers = [1, 2, 5, 10];
        foreach (var multiplier in multipliers)
        {
            var minor = multiplier * decade;
            if (minor >= targetWorld * (1d - 1e-12))
            {
                // Example: 2 pixels per unit with a 12-pixel minimum gives a target of 6 and a
                // decade of 1, so only 10 qualifies, giving minor 10 and major 100.
                var major = multiplier == 10 ? minor * 10d : decade * 10d;
                return new GridSpacing(minor, major);
            }
        }

        throw new InvalidOperationException("Unreachable: the 1-2-5 series always covers a decade.");
    }
}
