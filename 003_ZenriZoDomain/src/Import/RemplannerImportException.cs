using System;

namespace ZenriZo.Domain.Import;

/// <summary>
/// Thrown when an accepted .rplan file is unreadable or violates the assumed schema.
/// The type is the dispatch signal, the message carries the detail.
/// </summary>
public sealed class RemplannerImportException : Exception
{
    /// <summary>
    /// The inner exception is optional; pass the underlying read or parse failure when there is one
    /// so the cause survives, since callers dispatch on this type alone and read the message for
    /// detail.
    /// </summary>
    public RemplannerImportException(string message, Exception? inner = null)
        : base(message, inner)
    {
    }
}
