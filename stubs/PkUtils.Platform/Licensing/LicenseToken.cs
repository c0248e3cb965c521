// A stand-in for the PkUtils library, written for ZenriZo: what a signed licence grants.
using System.Text.Json.Serialization;

namespace PkUtils.Platform.Licensing;

public sealed class LicenseToken
{
    [JsonInclude, JsonPropertyName("product")] internal string Product { get; init; } = "";
    [JsonInclude, JsonPropertyName("machine")] internal string Machine { get; init; } = "";
    /// <summary>The date by which the licence must be renewed.</summary>
    [JsonInclude, JsonPropertyName("validUntil")] internal DateTimeOffset ValidUntil { get; init; }

    /// <summary>The licence key the token was issued for.</summary>
    [JsonInclude, JsonPropertyName("key")] public string Key { get; private init; } = "";

    /// <summary>The last day of the updates the licence pays for.</summary>
    [JsonInclude, JsonPropertyName("updatesUntil")] public DateTimeOffset UpdatesUntil { get; private init; }

    /// <summary>Whether a release made at <paramref name="releasedAt"/> falls within the updates.</summary>
    public bool CoversRelease(DateTimeOffset releasedAt) => releasedAt <= UpdatesUntil;
}
