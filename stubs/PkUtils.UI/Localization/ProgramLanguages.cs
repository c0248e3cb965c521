// A stand-in for the PkUtils library, written for ZenriZo: the languages the program has —
// Russian, its own, and English, its neutral resources, then any other translation shipped
// beside it as satellite resources.
using System.Reflection;

namespace PkUtils.UI.Localization;

internal static class ProgramLanguages
{
    private static readonly string[] Own = ["ru", "en"];

    public static IEnumerable<string> All()
    {
        var program = Assembly.GetEntryAssembly()?.GetName().Name;
        var shipped = program is null ? [] : Directory.GetDirectories(AppContext.BaseDirectory)
            .Where(folder => File.Exists(Path.Combine(folder, program + ".resources.dll")))
            .Select(Path.GetFileName).OfType<string>();
        return Own.Concat(shipped).Distinct(StringComparer.OrdinalIgnoreCase);
    }
}
