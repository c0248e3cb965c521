using System.Collections.Immutable;
using System.Text.Json;

namespace ZenriZo.App.Services;

/// <summary>The recently opened planning files.</summary>
public sealed record RecentProject(string Path, DateTime OpenedAt);

/// <summary>A bounded file-based recent history; JSON failure cannot stop opening a plan.</summary>
public sealed class RecentProjects(string file)
{
    /// <summary>The list keeps ten entries, so the menu never grows.</summary>
    public const int Limit = 10;

    /// <summary>The history — oldest dropped, newest first.</summary>
    public IReadOnlyList<RecentProject> Load()
    {
        try
        {
            return File.Exists(file)
                ? JsonSerializer.Deserialize<List<RecentProject>>(File.ReadAllText(file)) ?? []
                : [];
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException
            or JsonException)
        {
            AppLog.Warning(error, "Cannot read the recent projects list");
            return [];
        }
    }

    /// <summary>Moves a project to the top. A missing history never prevents opening.</summary>
    public void Add(string path, DateTime openedAt)
    {
        // The full path is stored so later comparisons and the menu do not depend on the current
        // directory.
        var entries = new List<RecentProject> { new(System.IO.Path.GetFullPath(path), openedAt) };
        // Any earlier entry for the same file is dropped, so a project appears once, at the top.
        entries.AddRange(Load().Where(entry => !SamePath(entry.Path, path)));
        Store(entries.ToImmutableList());
    }

    /// <summary>Forget a project the user removed from their disk.</summary>
    public void Remove(string path)
    {
        var entries = new List<RecentProject>();
        entries.AddRange(Load().Where(entry => !SamePath(entry.Path, path)));
        Store(entries.ToImmutableList());
    }

    /// <summary>Two paths name one file when both resolve to it;
    /// the comparison ignores case, as Windows paths do.</summary>
    private static bool SamePath(string left, string right) =>
        string.Equals(System.IO.Path.GetFullPath(left), System.IO.Path.GetFullPath(right),
            StringComparison.OrdinalIgnoreCase);

    private void Store(IEnumerable<RecentProject> entries)
    {
        // A failed write loses only the convenience of the list, never the work.
        try
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file)!);
            // Only the first ten entries are written. Because the newest comes first, an eleventh
            // project pushes out the oldest.
            File.WriteAllText(file, JsonSerializer.Serialize(entries.Take(Limit).ToList()));
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(error, "Cannot write the recent projects list");
        }
    }
}
