namespace ZenriZo.Domain.Persistence;

/// <summary>Tuning knobs for <see cref="ProjectFileService"/>.</summary>
public sealed record ProjectFileOptions
{
    /// <summary>
    /// Relative folder (next to the .rfproj) for versioned backups.
    /// Null = "ZenriZoBackups". Must not be an absolute path.
    /// </summary>
    public string? BackupDirectory { get; init; }

    /// <summary>Versioned backups to retain (oldest pruned).</summary>
    public int BackupCount { get; init; } = 5;

    /// <summary>Stamp in the project <c>modified</c> field (empty → omitted).</summary>
    public string WrittenBy { get; init; } = ProjectFileService.DefaultWriter;
}
