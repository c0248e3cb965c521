using System.Globalization;
using System.Net.Http;
using System.Reflection;
using PkUtils.Platform.Updates;

namespace ZenriZo.App.Services;

/// <summary>The product's own facts for online services — those names and
/// addresses were once repeated wherever the product asked them.</summary>
public static class ProductIdentity
{
    /// <summary>The product's name for online services.</summary>
    public const string Product = "zenrizo";
    /// <summary>The licence service's public key.</summary>
    public const string LicenseKey =
        /*lang=text*/ "-----BEGIN PUBLIC KEY-----\nMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEj3L0z+ZjSDf+iSJ8FBdjvA7CWWh9\nqiWm/DqG2LcLhH71vO8CTyurBOObUe2N9AyU9W9abFce5MsJr+Bcuw/C/A==\n-----END PUBLIC KEY-----";
    /// <summary>When this release was made — the reference every balance is aged from.</summary>
    public static readonly DateTimeOffset ReleasedAt = DateTimeOffset.Parse(
        typeof(ProductIdentity).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(attribute => attribute.Key == "ProductReleasedAt").Value!,
        CultureInfo.InvariantCulture,
        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    /// <summary>The licence service's public address.</summary>
    public static readonly Uri LicenseService = new("https://vendor.example/api/licenses/");
    /// <summary>Where to buy a licence.</summary>
    public static readonly Uri BuyPage = new("https://vendor.example/zenrizo");
    /// <summary>Official support route — a chat link.</summary>
    public static readonly Uri Support = new("https://chat.example/join/support");
    /// <summary>The one web client both halves use to reach the vendor's site.</summary>
    public static readonly HttpClient Web = PkUtilsSite.CreateClient("ZenriZo", AppLog.Version);
}
