// A stand-in for the PkUtils library, written for ZenriZo: the interface language the user chose,
// kept in a file under the program's data folder and applied at start.
using System.Globalization;

namespace PkUtils.Platform.Localization;

public static class LanguagePreference
{
    private const string FileName = "language.txt";

    /// <summary>The language chosen (a culture name such as "ru"), or null when none was.</summary>
    public static string? Read(string root)
    {
        try
        {
            var path = Path.Combine(root, FileName);
            if (!File.Exists(path)) return null;
            var language = File.ReadAllText(path).Trim();
            return language.Length > 0 ? CultureInfo.GetCultureInfo(language).Name : null;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or CultureNotFoundException)
        {
            return null;
        }
    }

    public static void Write(string root, string language)
    {
        Directory.CreateDirectory(root);
        File.WriteAllText(Path.Combine(root, FileName), language);
    }

    /// <summary>Makes <paramref name="language"/> the interface language; null keeps the system's.</summary>
    public static void Apply(string? language)
    {
        if (language is null) return;
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(language);
    }
}
