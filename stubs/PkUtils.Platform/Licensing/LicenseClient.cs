// A stand-in for the PkUtils library, written for ZenriZo: the licence service's client.
// The vendor's licence service cannot be had, so this stand-in never goes online: activation
// and renewal are always refused, as the service does when it will not issue a licence.
// Offline licence files are checked for real, against the service's public key.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PkUtils.Platform.Licensing;

/// <summary>What activation asks for: a key, for one product on one computer.</summary>
public sealed class LicenseRequest
{
    internal LicenseRequest(string product, string key, string machine) => (Product, Key, Machine) = (product, key, machine);

    internal string Product { get; }
    internal string Key { get; }
    internal string Machine { get; }
}

public sealed class LicenseClient
{
    private readonly Uri service;
    private readonly string publicKeyPem;

    /// <summary>The stand-in sends nothing, so the web client is not kept.</summary>
    public LicenseClient(HttpClient web, Uri service, string publicKeyPem)
    {
        this.service = service;
        this.publicKeyPem = publicKeyPem;
    }

    public static LicenseRequest RequestFor(string product, string key, MachineFingerprint machine) =>
        new(product, key.Trim(), machine.Value);

    /// <summary>The request as a file, to be sent to the vendor from another computer.</summary>
    public static string RequestFile(LicenseRequest request) => new JsonObject
    {
        ["product"] = request.Product,
        ["key"] = request.Key,
        ["machine"] = request.Machine,
    }.ToJsonString(new JsonSerializerOptions { WriteIndented = true });

    public Task<SignedLicense> Activate(LicenseRequest request) => Refused();

    public Task<SignedLicense> Renew(SignedLicense license, CancellationToken cancellation) =>
        cancellation.IsCancellationRequested ? Task.FromCanceled<SignedLicense>(cancellation) : Refused();

    /// <summary>Reads a licence file the vendor sent; only one the service signed is taken.</summary>
    public SignedLicense Import(string text)
    {
        SignedLicense license;
        try
        {
            license = SignedLicense.Read(text);
        }
        catch (JsonException error)
        {
            throw new ActivationException(ActivationError.InvalidResponse, "The licence file cannot be read: " + error.Message);
        }
        return license.TrustedToken(publicKeyPem) is null
            ? throw new ActivationException(ActivationError.InvalidResponse, "The licence file is not signed by the licence service.")
            : license;
    }

    private Task<SignedLicense> Refused() => Task.FromException<SignedLicense>(
        new ActivationException(ActivationError.Server, $"The licence service at {service} refused the request."));
}
