namespace ZenriZo.Domain.Persistence;

using ZenriZo.Domain.Model;

/// <summary>A per project autosave that survives a crash or a power loss.</summary>
public sealed class RecoveryStore
{
    /// <summary>Creates a store rooted in one directory.</summary>
    public RecoveryStore(string directory)
    {
        Directory = directory;
    }

    /// <summary>Snapshot directory.</summary>
    public string Directory { get; }

    /// <summary>Saves a snapshot under a stable key, replacing any earlier one.</summary>
    public void Save(string key, Project project)
    {
        // Creating the directory on every save lets the store start empty and recover if the
        // folder was deleted between saves.
        System.IO.Directory.CreateDirectory(Directory);
        ProjectFile.Save(project, PathFor(key));
    }

    /// <summary>Every snapshot, most recent first.</summary>
    public IReadOnlyList<RecoverableProject> FindRecoverable()
    {
        // A directory that was never created yet means there are no snapshots, not an error.
        if (!System.IO.Directory.Exists(Directory))
        {
            return Array.Empty<RecoverableProject>();
        }

        // Only files with the project extension count, and the key is the file name without it;
        // order is by last write time, so newest first.
        return System.IO.Directory.GetFiles(Directory, "*" + ProjectFile.Extension)
            .Select(path => new RecoverableProject(
                Path.GetFileNameWithoutExtension(path), path, File.GetLastWriteTime(path)))
            .OrderByDescending(entry => entry.SavedAt)
            .ToArray();
    }

    /// <summary>Loads the project held by one snapshot.</summary>
    public Project Load(RecoverableProject entry) => ProjectFile.Load(entry.SnapshotPath);

    /// <summary>Removes one snapshot once its project has been saved or discarded.</summary>
    public void Discard(string key)
    {
        var path = PathFor(key);
        // Discarding a key with no snapshot does nothing.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    private string PathFor(string key)
    {
        // Rejecting dots and invalid file-name characters keeps every key to a single file
        // directly inside the directory, so a key cannot reach a parent folder or change the
        // extension.
        if (key.Length == 0
            || key.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '.' }).ToArray()) >= 0)
        {
            throw new ArgumentException("The key must be a plain file name without dots.", nameof(key));
        }

        return Path.Combine(Directory, key + ProjectFile.Extension);
    }
}
