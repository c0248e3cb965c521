namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Raised when a project file cannot be read or written; <see cref="Error"/> says why.
/// </summary>
public sealed class ProjectFileException(ProjectFileError error, string message, Exception? inner = null)
    : Exception(message, inner)
{
    /// <summary>The reason the file was refused.</summary>
    public ProjectFileError Error { get; } = error;
}
