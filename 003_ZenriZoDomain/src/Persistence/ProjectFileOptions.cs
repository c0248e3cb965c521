namespace ZenriZo.Domain.Persistence;

/// <summary>Tuning knobs for <see cref="ProjectFile"/>.</summary>
public sealed record ProjectFileOptions
{
    /// <summary>
    /// Folder for versioned backups: absolute, or relative to the project file's folder.
    /// Null = "ZenriZoBackups".
    /// </summary>
    public string? BackupDirectory { get; init; }

    /// <summary>Versioned backups to retain (oldest pruned).</summary>
    public int BackupCount { get; init; } = 5;

    /// <summary>Stamp in the project <c>modified</c> field (empty → omitted).</summary>
    public string WrittenBy { get; init; } = ProjectFile.DefaultWriter;
}
