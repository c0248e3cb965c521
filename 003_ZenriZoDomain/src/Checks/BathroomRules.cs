namespace ZenriZo.Domain.Checks;

using System.Text.Json;
using System.Text.RegularExpressions;

public sealed record BathroomRules(
    string Version, string Source, string IpSource,
    int WaterRadius, int ZoneHeight, int NoTrayZeroHeight,
    int ZoneTwoWidth, int ZoneThreeWidth, int UpperLimit,
    decimal MaximumRcd, int ImmersionRating, int SplashRating, int JetRating,
    decimal ZoneZeroAc, decimal ZoneZeroDc, decimal ZoneOneAc, decimal ZoneOneDc,
    decimal SelvAc, decimal SelvDc,
    decimal ZoneSupplyCoverMillimetres, decimal OtherCircuitCoverMillimetres)
{
    /// <summary>
    /// Lazy's default mode is thread-safe, so the embedded resource is read and deserialized once,
    /// on first use of BuiltIn.
    /// </summary>
    private static readonly Lazy<BathroomRules> Reference = new(() =>
    {
        using var stream = typeof(BathroomRules).Assembly.GetManifestResourceStream("ZenriZo.Domain.Checks.bathroom-rules-2024.json");
        // JSON keys are matched to the record's constructor parameters regardless of case.
        return JsonSerializer.Deserialize<BathroomRules>(stream!, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
    });

    /// <summary>
    /// One segment: IP, a solids digit or X, and the captured water digit.
    /// Linear time and bounded input: validation runs on untrusted text.
    /// </summary>
    private static readonly Regex IpPattern = new(@"^IP[0-6X]([0-9])$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.NonBacktracking);

    public static BathroomRules BuiltIn => Reference.Value;

    // Water ratings of a '/'-separated list of IP codes, in the order given;
    // null when the text is empty, too long, or any segment is not an IP code.
    public static int[]? WaterRatings(string value) =>
        value.Length is 0 or > MaxRatingLength
            // Bounded before any work: Match runs once per token.
            ? null
            : ParseRatings(value);

    private const int MaxRatingLength = 100;

    private static int[]? ParseRatings(string value)
    {
        var ratings = new List<int>();
        // A leading, trailing or doubled '/' yields an empty token, which fails the pattern, so
        // the whole list becomes null.
        foreach (var raw in value.Split('/'))
        {
            var token = raw.Trim();
            var match = IpPattern.Match(token);
            if (!match.Success)
            {
                return null;
            }

            // lint-ignore: AvoidMagicNumbers -- the rating is the ASCII code point of its only digit, '0' through '9'
            ratings.Add(match.Groups[1].Value[0] - '0');
        }

        return ratings.ToArray();
    }

    /// <summary>
    /// Dual ratings like IPX4/IPX7 pass if any one segment qualifies. For the immersion grade, only
    /// 7 or 8 counts. For any other grade, a rating from the required value up to 6 counts, so an
    /// immersion-only 7 or 8 does not satisfy a splash or jet requirement.
    /// </summary>
    public bool MeetsWaterRating(int[] ratings, int required) => required == ImmersionRating
        ? ratings.Any(value => value is >= 7 and <= 8)
        : ratings.Any(value => value >= required && value <= 6);
}
