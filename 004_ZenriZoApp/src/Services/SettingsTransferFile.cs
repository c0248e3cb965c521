/*
 * Saves and loads a settings bundle: a planning file holding only a project's settings, plus one
 * ZIP entry of UI preferences. Save builds the whole archive in memory, checks its size, then
 * writes it through a temporary file. Read checks the size, loads the project through ProjectFile,
 * then reopens the file as a ZIP to read the preferences entry under a small cap.
 */
using System.IO.Compression;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.App.Services;

/// <summary>Transfers a construction model without changing an ordinary planning file.</summary>
public static class SettingsTransferFile
{
    private const string PreferencesEntry = "ui-preferences.json";

    /// <summary>Saves settings, never rooms, in an ordinary planning-file entry; an optional
    /// ZIP entry carries UI view preferences.</summary>
    public static void Save(Project project, UiPreferences preferences, string path)
    {
        using var memory = new MemoryStream();
        ProjectFile.Write(ProjectTemplates.SettingsOf(project), memory);
        // Reopens what ProjectFile wrote as a ZIP to add the entry; leaveOpen keeps memory usable,
        // and disposing the archive before the size check writes its directory.
        using (var archive = new ZipArchive(memory, ZipArchiveMode.Update, true))
        {
            using var stream = archive.CreateEntry(PreferencesEntry).Open();
            UiPreferenceFile.Write(stream, preferences);
        }
        if (memory.Length > 8 * 1024 * 1024)
            throw new InvalidDataException("Settings bundle exceeds 8 MiB.");
        var bytes = memory.ToArray();
        // Writing beside the target and moving over it leaves the previous file intact if the
        // write fails.
        var temporary = path + ".partial-" + Guid.NewGuid().ToString("N");
        try
        {
            File.WriteAllBytes(temporary, bytes);
            File.Move(temporary, path, true);
        }
        finally
        {
            if (File.Exists(temporary)) AppLog.Run("Remove incomplete settings bundle", () => File.Delete(temporary));
        }
    }

    /// <summary>Loads only a settings transfer; never imports spaces or trace.</summary>
    public static (Project Project, UiPreferences? Preferences) Read(string path)
    {
        if (new FileInfo(path).Length > 8 * 1024 * 1024)
            throw new InvalidDataException("Settings bundle exceeds 8 MiB.");
        var project = ProjectFile.Load(path);
        using var file = File.OpenRead(path);
        using var archive = new ZipArchive(file, ZipArchiveMode.Read);
        // No such entry means a bundle without preferences, returned as null.
        var preferences = archive.Entries.Where(entry => entry.FullName == PreferencesEntry).ToArray();
        if (preferences.Length == 0) return (project, null);
        if (preferences.Length != 1 || preferences[0].Length > 8 * 1024)
            throw new InvalidDataException("Preferences entry is duplicated or exceeds its limit.");
        using var memory = new MemoryStream();
        using (var stream = preferences[0].Open())
        {
            var buffer = new byte[1024];
            int read;
            while ((read = stream.Read(buffer)) != 0)
            {
                // The declared Length comes from the archive header, so bytes actually read are
                // counted too: after eight full 1024-byte reads, any further byte throws.
                if (memory.Length + read > 8 * 1024)
                    throw new InvalidDataException("Preferences entry exceeds its limit.");
                memory.Write(buffer, 0, read);
            }
        }
        memory.Position = 0;
        return (project, UiPreferenceFile.Read(memory));
    }
}
