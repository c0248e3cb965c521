/*
 * Loads four PT Sans faces from TrueType files embedded as manifest resources in this assembly.
 * Each face is read on its first use and then reused. The faces are exposed singly and as a
 * sequence pairing each with its family name and a bold flag.
 */
using SkiaSharp;

namespace ZenriZo.Export;

/// <summary>
/// Písmo PT Sans a PT Sans Narrow dodané s aplikací jako vložené prostředky.
/// Řezy se načítají až při prvním použití.
/// </summary>
public static class AlbumFonts {

  public const string Family = "PT Sans";
  public const string NarrowFamily = "PT Sans Narrow";

  public static SKTypeface Regular => RegularFace.Value;
  public static SKTypeface Bold => BoldFace.Value;
  public static SKTypeface Narrow => NarrowFace.Value;
  public static SKTypeface NarrowBold => NarrowBoldFace.Value;

  /// <summary>Všechny dodané řezy s názvem rodiny a příznakem tučnosti.</summary>
  public static IEnumerable<(string Family, SKTypeface Typeface, bool Bold)> All() {
    yield return (Family, Regular, false);
    yield return (Family, Bold, true);
    yield return (NarrowFamily, Narrow, false);
    yield return (NarrowFamily, NarrowBold, true);
  }

  /// <summary>
  /// Lazy in its default thread-safe mode runs each loader once. If the loader throws, the
  /// exception is cached and rethrown on every later access.
  /// </summary>
  private static readonly Lazy<SKTypeface> RegularFace = new(() => Load("PT_Sans-Web-Regular.ttf"));
  private static readonly Lazy<SKTypeface> BoldFace = new(() => Load("PT_Sans-Web-Bold.ttf"));
  private static readonly Lazy<SKTypeface> NarrowFace = new(() => Load("PT_Sans-Narrow-Web-Regular.ttf"));
  private static readonly Lazy<SKTypeface> NarrowBoldFace = new(() => Load("PT_Sans-Narrow-Web-Bold.ttf"));

  private static SKTypeface Load(string file) {
    // Resource names are the namespace prefix, then Fonts, then the file name.
    var resource = "ZenriZo.Export.Fonts." + file;
    // A missing resource or unreadable data fails with InvalidOperationException instead of
    // returning a null typeface.
    using var stream = typeof(AlbumFonts).Assembly.GetManifestResourceStream(resource)
      ?? throw new InvalidOperationException($"Font {resource} is missing.");
    var data = SKData.Create(stream);
    return SKTypeface.FromData(data)
      ?? throw new InvalidOperationException($"Font {resource} cannot be read.");
  }
}
