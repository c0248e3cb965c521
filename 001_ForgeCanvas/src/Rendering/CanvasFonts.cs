using System.Collections.Concurrent;
using SkiaSharp;

namespace ForgeCanvas.Rendering;

/// <summary>
/// Resolves a text style's font: a registered typeface if there is one, otherwise whatever the operating system has
/// under that name.
/// </summary>
public static class CanvasFonts
{
    /// <summary>
    /// Registered typefaces take priority over system ones and are never disposed here, since the
    /// caller supplied them.
    /// </summary>
    private static readonly ConcurrentDictionary<(string Family, bool Bold), SKTypeface> Registered = new();
    private static readonly ConcurrentDictionary<(string Family, bool Bold), SKTypeface> SystemCache = new();

    /// <summary>
    /// The family text falls back to when its own is <see langword="null"/>.
    /// </summary>
    public static string? DefaultFamily { get; set; }

    public static void Register(string family, SKTypeface typeface, bool bold = false)
        => Registered[(family, bold)] = typeface;

    public static SKTypeface Resolve(string? family, bool bold = false)
    {
        family ??= DefaultFamily;
        if (family is null)
            return SKTypeface.Default;
        // A bold request with no registered bold face uses the registered regular face, ahead of
        // any system font of that name.
        if (Registered.TryGetValue((family, bold), out var typeface) || bold && Registered.TryGetValue((family, false), out typeface))
            return typeface;

        // The system lookup is cached per family and weight; a family the system lacks is cached
        // as the default typeface, so it isn't looked up again.
        return SystemCache.GetOrAdd((family, bold), static key
            => SKTypeface.FromFamilyName(key.Family, key.Bold ? SKFontStyle.Bold : SKFontStyle.Normal) ?? SKTypeface.Default);
    }
}
