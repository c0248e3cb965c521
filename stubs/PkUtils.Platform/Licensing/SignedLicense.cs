// A stand-in for the PkUtils library, written for ZenriZo: a licence file — a token and the
// licence service's ECDSA signature over it, checked against the service's public key.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PkUtils.Platform.Licensing;

public sealed class SignedLicense
{
    private static readonly TimeSpan LapsingWithin = TimeSpan.FromDays(30);

    /// <summary>The token, Base64 of its UTF-8 JSON.</summary>
    [JsonInclude, JsonPropertyName("token"), JsonRequired] internal string Token { get; init; } = "";
    /// <summary>The ECDSA (SHA-256, IEEE P1363) signature over the token's bytes, Base64.</summary>
    [JsonInclude, JsonPropertyName("signature"), JsonRequired] internal string Signature { get; init; } = "";

    /// <summary>Reads a licence file; malformed text throws <see cref="JsonException"/>.</summary>
    public static SignedLicense Read(string text) =>
        JsonSerializer.Deserialize<SignedLicense>(text) ?? throw new JsonException("The licence file is empty.");

    public string Write() => JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });

    /// <summary>The token, when the signature is the licence service's; otherwise null.</summary>
    public LicenseToken? TrustedToken(string publicKeyPem)
    {
        try
        {
            var token = Convert.FromBase64String(Token);
            using var key = ECDsa.Create();
            key.ImportFromPem(publicKeyPem);
            return key.VerifyData(token, Convert.FromBase64String(Signature), HashAlgorithmName.SHA256)
                ? JsonSerializer.Deserialize<LicenseToken>(token)
                : null;
        }
        catch (Exception error) when (error is FormatException or JsonException or CryptographicException)
        {
            return null;
        }
    }

    public LicenseStatus StatusFor(string product, MachineFingerprint machine, string publicKeyPem,
        DateTimeOffset now, DateTimeOffset releasedAt)
    {
        if (TrustedToken(publicKeyPem) is not { } token || token.Product != product) return LicenseStatus.Invalid;
        if (!machine.CanTellApart || token.Machine != machine.Value) return LicenseStatus.OtherComputer;
        if (!token.CoversRelease(releasedAt)) return LicenseStatus.NotCovered;
        if (now > token.ValidUntil) return LicenseStatus.Expired;
        return now > token.ValidUntil - LapsingWithin ? LicenseStatus.Lapsing : LicenseStatus.Licensed;
    }
}
