// A stand-in for the PkUtils library, written for ZenriZo: this computer's identity for one
// product — a hash of the operating system's machine id, so it names no hardware.
using System.Security.Cryptography;
using System.Text;

namespace PkUtils.Platform.Licensing;

public sealed class MachineFingerprint
{
    private MachineFingerprint(string value) => Value = value;

    /// <summary>The fingerprint a licence is bound to; empty when the machine has no id.</summary>
    internal string Value { get; }

    /// <summary>Whether this computer has an id that tells it from others.</summary>
    public bool CanTellApart => Value.Length > 0;

    public static MachineFingerprint Current(string product) => new(MachineId() is { } id
        ? Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(product + "\n" + id)))
        : "");

    private static string? MachineId()
    {
        if (OperatingSystem.IsWindows())
            return Microsoft.Win32.Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
        foreach (var file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
        {
            try
            {
                if (File.Exists(file) && File.ReadAllText(file).Trim() is { Length: > 0 } id) return id;
            }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException) { }
        }
        return null;
    }
}
