namespace ZenriZo.Domain.Persistence;

/// <summary>Points to an autosave taken after the last explicit save.</summary>
public sealed record RecoverableProject(string Key, string SnapshotPath, DateTime SavedAt);
