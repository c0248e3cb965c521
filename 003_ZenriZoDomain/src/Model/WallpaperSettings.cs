using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A wallpaper roll and its drop-match rule.
/// </summary>
/// <param name="Width">The nominal roll width; the usable face is this less <see cref="Trim"/>.</param>
/// <param name="RollLength">The length of the roll.</param>
/// <param name="Repeat">The drop-match repeat of the pattern; zero when the pattern does not
/// match between strips.</param>
/// <param name="PatternShift">How far the pattern advances between one strip and the next, against
/// a ceiling that repeats the pattern every time it must be cut.</param>
/// <param name="Trim">The selvedge removed from the width. It receives no coating and is cut away,
/// so the face that measurement sees is the width less the trim.</param>
public sealed record WallpaperSettings(
    Length Width,
    Length RollLength,
    Length Repeat,
    Length PatternShift,
    Length Trim)
{
    /// <summary>
    /// A usable value: a 1060 mm roll, 10.05 m long, with a 100 mm trim and no pattern repeat to
    /// match. A pattern with a real repeat needs a design that states it, and until one is given
    /// the default does not invent it.
    /// </summary>
    public static readonly WallpaperSettings Default = new(
        Length.Mm(1060),
        Length.Mm(10050),
        Length.Zero,
        Length.Zero,
        Length.Mm(100));

    /// <summary>
    /// Whether these describe a roll the surface tool can lay. A pattern advancing further than
    /// the roll is repeats, and a negative trim is nothing.
    /// </summary>
    public bool IsValid =>
        Width.Millimetres >= 100m
        && RollLength.Millimetres >= 1000m
        && Repeat.Millimetres >= 0m
        && PatternShift.Millimetres >= 0m
        && (Repeat.IsPositive ? PatternShift < Repeat : PatternShift == Length.Zero)
        && Trim.Millimetres >= 0m;
}
