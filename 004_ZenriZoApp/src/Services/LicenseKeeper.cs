using PkUtils.Platform.Licensing;

namespace ZenriZo.App.Services;

/// <summary>Keeps licence in a platform-provided application data location and renews
/// it when the server allows, so the user finds activation only on first start.</summary>
public sealed class LicenseKeeper(string file, LicenseClient client,
    MachineFingerprint machine, Func<DateTimeOffset> now)
{
    /// <summary>The fingerprint of this computer.</summary>
    public MachineFingerprint Machine { get; } = machine;

    /// <summary>The public face of the licence service — sending the request.</summary>
    public LicenseClient Client { get; } = client;

    /// <summary>Keeps the licence on the Platform application-data path.</summary>
    public static LicenseKeeper ForThisComputer(AppPaths paths) =>
        new(paths.License, new LicenseClient(ProductIdentity.Web, ProductIdentity.LicenseService, ProductIdentity.LicenseKey),
            MachineFingerprint.Current(ProductIdentity.Product), () => DateTimeOffset.UtcNow);

    /// <summary>Keeps the licence, writing it to disk.</summary>
    public void Keep(SignedLicense license)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, license.Write());
    }

    /// <summary>The licence on disk — the user's only proof, and an expired one
    /// is renewed rather than discarded (point 13.10).</summary>
    public SignedLicense? Stored
    {
        get
        {
            try
            {
                // Every access reads the file anew. A missing file means no licence, not an error.
                return File.Exists(file) ? SignedLicense.Read(File.ReadAllText(file)) : null;
            }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException
                or System.Text.Json.JsonException)
            {
                // An unreadable or malformed file counts as absent, so the user is sent to
                // activation rather than seeing a crash.
                AppLog.Warning(error, "Cannot read the licence");
                return null;
            }
        }
    }

    /// <summary>Whether the user may be using the programme just now — and, when
    /// not, why, so the message can say so.</summary>
    public LicenseStatus Status => Stored?.StatusFor(
        ProductIdentity.Product, Machine, ProductIdentity.LicenseKey, now(), ProductIdentity.ReleasedAt) ?? LicenseStatus.Absent;

    /// <summary>The stored licence's token, when its signature is trusted.</summary>
    public LicenseToken? Token => Stored?.TrustedToken(ProductIdentity.LicenseKey);

    /// <summary>Renews a stored licence when it has expired or is close to expiring,
    /// or when the caller asks for a fresh copy — and, if the server refuses it,
    /// the licence is taken away: a user is not to go on using the programme on a
    /// copy the server has turned down.</summary>
    public async Task<LicenseStatus> RenewIfDue(CancellationToken cancellation = default, bool force = false)
    {
        // With force set, renewal runs whatever the status. Otherwise only an expired or lapsing
        // licence goes to the server. With no licence stored there is nothing to send, so the
        // current status comes back unchanged.
        if ((!force && Status is not (LicenseStatus.Expired or LicenseStatus.Lapsing))
            || Stored is not { } stored) return Status;
        try
        {
            // Only a licence the server returned replaces the stored file. A failed call leaves
            // the file as it was, apart from the case below.
            Keep(await client.Renew(stored, cancellation));
        }
        catch (ActivationException error)
        {
            AppLog.Warning(error, "Licence renewal failed: {Error}", error.Error);
            // Only the server's refusal removes the licence. Other activation errors, such as a
            // lost connection, keep the stored copy so the user can go on working.
            if (error.Error == ActivationError.Server) File.Delete(file);
        }
        // Status reads the file again, so it reflects the renewed, kept or deleted licence.
        return Status;
    }
}
