// A stand-in for the PkUtils library, written for ZenriZo: why a licence could not be had.
namespace PkUtils.Platform.Licensing;

public enum ActivationError
{
    /// <summary>The licence service refused.</summary>
    Server,
    UnknownKey,
    UsedElsewhere,
    Revoked,
    UnknownComputer,
    /// <summary>The answer or licence file is not a licence the service signed.</summary>
    InvalidResponse,
}

public sealed class ActivationException(ActivationError error, string message) : Exception(message)
{
    public ActivationError Error { get; } = error;
}
