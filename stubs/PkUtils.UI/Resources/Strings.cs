// A stand-in for the PkUtils library, written for ZenriZo: its texts, from Strings.resx and its translations.
using System.Resources;

namespace PkUtils.UI.Resources;

public static class Strings
{
    private static readonly ResourceManager Texts = new("PkUtils.UI.Resources.Strings", typeof(Strings).Assembly);

    public static string LanguageRestartTitle => Texts.GetString(nameof(LanguageRestartTitle))!;

    public static string LanguageRestartQuestion => Texts.GetString(nameof(LanguageRestartQuestion))!;

    internal static string Language => Texts.GetString(nameof(Language))!;
}
