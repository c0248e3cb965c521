/*
 * Declares a positional record grouping a path, name, folder, opened-at text and an existence
 * flag.
 */
namespace ZenriZo.App.ViewModels;

/// <summary>
/// OpenedAt is a string rather than a date type.
/// </summary>
public sealed record RecentProjectRow(
    string Path,
    string Name,
    string Folder,
    string OpenedAt,
    bool Exists);
