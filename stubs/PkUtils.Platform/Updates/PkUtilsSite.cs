// A stand-in for the PkUtils library, written for ZenriZo: the web client for the vendor's site.
using System.Net.Http.Headers;

namespace PkUtils.Platform.Updates;

public static class PkUtilsSite
{
    /// <summary>A client that names the program and its version to the site.</summary>
    public static HttpClient CreateClient(string product, string version)
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.UserAgent.TryParseAdd($"{product}/{version}");
        return client;
    }
}
