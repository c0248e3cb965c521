using System.Globalization;
using System.Text.Json;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// The names of built-in reference entries as the interface shows them. The references store
/// Russian names; for any other interface language the English names of a <c>*-names-en.json</c>
/// resource (one JSON object, key to name) are shown instead, and mapped back to the stored ones on
/// write. A name the person changed is neither shown translated nor mapped back.
/// </summary>
internal sealed class ReferenceNames
{
    private readonly IReadOnlyDictionary<string, string> stored;
    private readonly IReadOnlyDictionary<string, string> shown;

    private ReferenceNames(IReadOnlyDictionary<string, string> stored, IReadOnlyDictionary<string, string> shown)
    {
        this.stored = stored;
        this.shown = shown;
    }

    /// <param name="resource">The embedded translation resource.</param>
    /// <param name="storedNames">The stored built-in name under each key.</param>
    public static ReferenceNames ForInterface(string resource, IReadOnlyDictionary<string, string> storedNames)
    {
        if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru")
            return new(storedNames, new Dictionary<string, string>());
        using var stream = typeof(ReferenceNames).Assembly.GetManifestResourceStream(resource)
            ?? throw new InvalidOperationException($"Resource {resource} is missing.");
        var names = JsonSerializer.Deserialize<Dictionary<string, string>>(stream)
            ?? throw new InvalidDataException($"Resource {resource} is empty.");
        return new(storedNames, names);
    }

    /// <summary>The name to show for a stored name: its translation while it is still the built-in one.</summary>
    public string Shown(string key, string name) =>
        shown.TryGetValue(key, out var translated) && stored.TryGetValue(key, out var original) && original == name
            ? translated
            : name;

    /// <summary>The name to store for a shown name: the built-in one while it is still the translation.</summary>
    public string Stored(string key, string name) =>
        shown.TryGetValue(key, out var translated) && translated == name && stored.TryGetValue(key, out var original)
            ? original
            : name;
}
