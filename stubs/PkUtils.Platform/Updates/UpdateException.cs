// A stand-in for the PkUtils library, written for ZenriZo: why an update could not be had.
namespace PkUtils.Platform.Updates;

public enum UpdateError
{
    /// <summary>The update server cannot be reached.</summary>
    Offline,
    /// <summary>A download does not carry the vendor's signature.</summary>
    Untrusted,
    /// <summary>The update does not run on this system.</summary>
    Unsupported,
}

public sealed class UpdateException(UpdateError error, string message) : Exception(message)
{
    public UpdateError Error { get; } = error;
}
