/*
 * Holds license metadata for runtime dependencies: a list of components, a map from package IDs to
 * those components, a set of development-only package IDs, and the path of a bundled font license
 * file. All of it is static and fixed when the type initializes, and nothing here reads that file
 * or checks that it exists.
 */
using System.IO;

namespace ZenriZo.App.Services;

/// <summary>A runtime dependency and its license metadata.</summary>
public sealed record ThirdPartyComponent(string Name, string Author, string License, string Url);

/// <summary>Runtime dependencies, package mapping and license-file location.</summary>
public static class ThirdPartyNotices
{
    /// <summary>
    /// Resolved against AppContext.BaseDirectory on every access, so it points into the
    /// application's own Licenses folder whatever the current working directory is.
    /// </summary>
    public static string FontLicenceFile => Path.Combine(AppContext.BaseDirectory, "Licenses", "PT-Sans-OFL.txt");

    public static readonly IReadOnlyList<ThirdPartyComponent> Components =
    [
        new("Avalonia", "AvaloniaUI OÜ", "MIT", "https://github.com/AvaloniaUI/Avalonia"),
        new("SkiaSharp", ".NET Foundation", "MIT", "https://github.com/mono/SkiaSharp"),
        new("CommunityToolkit.Mvvm", ".NET Foundation", "MIT", "https://github.com/CommunityToolkit/dotnet"),
        new("Serilog", "Serilog Contributors", "Apache-2.0", "https://github.com/serilog/serilog"),
        new("NetTopologySuite", "NetTopologySuite", "BSD-3-Clause", "https://github.com/NetTopologySuite/NetTopologySuite"),
        new("Open XML SDK (DocumentFormat.OpenXml)", ".NET Foundation", "MIT", "https://github.com/dotnet/Open-XML-SDK"),
        new("ACadSharp", "Albert Domenech", "MIT", "https://github.com/DomCR/ACadSharp"),
        new("PT Sans, PT Sans Narrow", "ParaType Ltd.", "ParaType Free Font License", "https://www.paratype.com/public"),
        new("Inter", "The Inter Project Authors", "SIL Open Font License 1.1", "https://github.com/rsms/inter"),
    ];

    /// <summary>
    /// Each value equals the Name of one entry in Components, and several package IDs can share a
    /// value; for example, four Avalonia packages map to "Avalonia". Renaming a component therefore
    /// means updating these values too. Keys use the default case-sensitive ordinal comparison.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> Packages =
        new Dictionary<string, string>
        {
            ["Avalonia"] = "Avalonia",
            ["Avalonia.Desktop"] = "Avalonia",
            ["Avalonia.Skia"] = "Avalonia",
            ["Avalonia.Themes.Fluent"] = "Avalonia",
            ["Avalonia.Fonts.Inter"] = "Inter",
            ["SkiaSharp"] = "SkiaSharp",
            ["CommunityToolkit.Mvvm"] = "CommunityToolkit.Mvvm",
            ["Serilog"] = "Serilog",
            ["Serilog.Sinks.File"] = "Serilog",
            ["NetTopologySuite"] = "NetTopologySuite",
            ["DocumentFormat.OpenXml"] = "Open XML SDK (DocumentFormat.OpenXml)",
            ["ACadSharp"] = "ACadSharp",
        };

    public static readonly IReadOnlySet<string> DevelopmentOnly =
        new HashSet<string>(["AvaloniaUI.DiagnosticsSupport"]);
}
