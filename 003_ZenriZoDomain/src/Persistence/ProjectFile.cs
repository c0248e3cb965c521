using System.Collections.Immutable;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Reads and writes a project file: a ZIP archive holding <c>manifest.json</c>,
/// <c>project.json</c> and one <c>attachments/&lt;name&gt;</c> entry per attachment. Entries it
/// does not know are ignored on load, so other parts may add their own.
/// </summary>
public static class ProjectFile
{
    /// <summary>File name extension of a project file.</summary>
    public const string Extension = ".zenrizo";

    /// <summary>Writer stamp used when no other is given.</summary>
    public const string DefaultWriter = "ZenriZo";

    private const string Format = "zenrizo-project";
    private const string ManifestEntry = "manifest.json";
    private const string ProjectEntry = "project.json";
    private const string AttachmentFolder = "attachments/";
    private const string DefaultBackupDirectory = "ZenriZoBackups";
    private const long MaxManifestBytes = 64 * 1024;
    private const long MaxProjectBytes = 64L * 1024 * 1024;
    private const long MaxAttachmentBytes = 32L * 1024 * 1024;
    private const long MaxTotalAttachmentBytes = 256L * 1024 * 1024;

    /// <summary>
    /// Migrations[i] turns the project JSON of schema version i + 1 into version i + 2, so the
    /// schema this build writes is one past the last migration.
    /// </summary>
    private static readonly SchemaMigration[] Migrations = [];

    private static int SchemaVersion => Migrations.Length + 1;

    /// <summary>Opens a project file.</summary>
    public static Project Load(string path)
    {
        using var file = File.OpenRead(path);
        return Read(file);
    }

    /// <summary>
    /// Saves through a temporary file beside the target and a move, so a failed save never leaves
    /// a half-written file; the file it replaces is first copied into the backup folder, which
    /// keeps <see cref="ProjectFileOptions.BackupCount"/> copies. Without options no backups are
    /// kept.
    /// </summary>
    public static void Save(Project project, string path, ProjectFileOptions? options = null)
    {
        var full = Path.GetFullPath(path);
        var temporary = full + ".partial-" + Guid.NewGuid().ToString("N");
        try
        {
            using (var file = File.Create(temporary))
            {
                Write(project, file, options?.WrittenBy ?? DefaultWriter);
            }

            if (options is { BackupCount: > 0 } && File.Exists(full))
            {
                Backup(full, options);
            }

            File.Move(temporary, full, true);
        }
        finally
        {
            // The temporary file is left only when the write or the move failed.
            if (File.Exists(temporary))
            {
                File.Delete(temporary);
            }
        }
    }

    /// <summary>Writes a whole project file into a stream, which stays open.</summary>
    public static void Write(Project project, Stream stream) => Write(project, stream, DefaultWriter);

    /// <summary>
    /// An attachment name is one plain path segment (the rule the control data uses); anything else
    /// is refused as corrupted.
    /// </summary>
    public static void ValidAttachmentName(string name)
    {
        if (name is null || !ControlValidation.Attachment(name))
        {
            throw new ProjectFileException(ProjectFileError.Corrupted, $"'{name}' is not a valid attachment name.");
        }
    }

    /// <summary>
    /// Checks the attachments a save would write: valid names, each within 32 MiB and all together
    /// within 256 MiB; a bigger one is refused as TooLarge.
    /// </summary>
    public static void ValidateAttachments(Project project)
    {
        long total = 0;
        foreach (var (name, content) in Saved(project))
        {
            ValidAttachmentName(name);
            total += content.Length;
            if (content.Length > MaxAttachmentBytes || total > MaxTotalAttachmentBytes)
            {
                throw new ProjectFileException(ProjectFileError.TooLarge, $"Attachment '{name}' makes the project too large.");
            }
        }
    }

    /// <summary>Only attachments something in the project still refers to are written.</summary>
    private static IEnumerable<KeyValuePair<string, ImmutableArray<byte>>> Saved(Project project) =>
        project.ReferencedAttachments()
            .Where(project.Attachments.ContainsKey)
            .Order(StringComparer.Ordinal)
            .Select(name => KeyValuePair.Create(name, project.Attachments[name]));

    private static void Write(Project project, Stream stream, string writtenBy)
    {
        ValidateAttachments(project);
        using var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true);
        WriteEntry(archive, ManifestEntry, JsonSerializer.SerializeToUtf8Bytes(
            new ManifestDto(Format, SchemaVersion, writtenBy), CatalogFile.Options));
        WriteEntry(archive, ProjectEntry, JsonSerializer.SerializeToUtf8Bytes(
            ProjectMapping.ToDto(project), CatalogFile.Options));
        foreach (var (name, content) in Saved(project))
        {
            WriteEntry(archive, AttachmentFolder + name, content.AsSpan());
        }
    }

    private static void WriteEntry(ZipArchive archive, string name, ReadOnlySpan<byte> content)
    {
        using var entry = archive.CreateEntry(name, CompressionLevel.Optimal).Open();
        entry.Write(content);
    }

    private static Project Read(Stream stream)
    {
        ZipArchive archive;
        try
        {
            archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true);
        }
        catch (InvalidDataException exception)
        {
            throw new ProjectFileException(ProjectFileError.NotAFile, "The file is not a project archive.", exception);
        }

        using (archive)
        {
            ManifestDto? manifest = null;
            try
            {
                if (archive.GetEntry(ManifestEntry) is { } entry)
                {
                    manifest = JsonSerializer.Deserialize<ManifestDto>(ReadEntry(entry, MaxManifestBytes), CatalogFile.Options);
                }
            }
            catch (Exception exception) when (exception is JsonException or InvalidDataException)
            {
                throw new ProjectFileException(ProjectFileError.NotAFile, "The project manifest is unreadable.", exception);
            }

            if (manifest?.Format != Format)
            {
                throw new ProjectFileException(ProjectFileError.NotAFile, "The archive holds no project manifest.");
            }

            if (manifest.SchemaVersion > SchemaVersion)
            {
                throw new ProjectFileException(ProjectFileError.NewerVersion,
                    $"The file has schema version {manifest.SchemaVersion}; this build reads up to {SchemaVersion}.");
            }

            try
            {
                var json = manifest.SchemaVersion >= 1 && archive.GetEntry(ProjectEntry) is { } entry
                    ? JsonNode.Parse(ReadEntry(entry, MaxProjectBytes)) as JsonObject
                    : null;
                if (json is null)
                {
                    throw new ProjectFileException(ProjectFileError.Corrupted, "The project data is missing.");
                }

                for (int version = manifest.SchemaVersion; version < SchemaVersion; version++)
                {
                    json = Migrations[version - 1](json);
                }

                var dto = json.Deserialize<ProjectDto>(CatalogFile.Options)!;
                var project = ProjectMapping.FromDto(dto) with { Attachments = ReadAttachments(archive) };
                // Checks that need the whole project, or more than one section of it, run once
                // everything is read; the per-section checks ran while mapping.
                ControlMapping.Validate(project);
                ProfileCutting.Validate(project);
                foreach (var variant in project.Floors.SelectMany(floor => floor.Variants))
                {
                    ServiceMapping.Validate(variant);
                    FurnitureAccessMapping.Validate(variant);
                }

                return project;
            }
            // The mappers read required sections without null checks, so a file missing one fails
            // with NullReferenceException; like the other failures of a bad file, it is corrupted.
            catch (Exception exception) when (exception is JsonException or InvalidDataException
                or ArgumentException or InvalidOperationException or FormatException or OverflowException
                or NullReferenceException)
            {
                throw new ProjectFileException(ProjectFileError.Corrupted, "The project data is corrupted.", exception);
            }
        }
    }

    private static ImmutableDictionary<string, ImmutableArray<byte>> ReadAttachments(ZipArchive archive)
    {
        var attachments = ImmutableDictionary.CreateBuilder<string, ImmutableArray<byte>>();
        long total = 0;
        foreach (var entry in archive.Entries.Where(entry =>
            entry.FullName.StartsWith(AttachmentFolder, StringComparison.Ordinal) && entry.FullName.Length > AttachmentFolder.Length))
        {
            var name = entry.FullName[AttachmentFolder.Length..];
            ValidAttachmentName(name);
            var content = ReadEntry(entry, MaxAttachmentBytes);
            total += content.Length;
            if (total > MaxTotalAttachmentBytes)
            {
                throw new ProjectFileException(ProjectFileError.TooLarge, "The attachments exceed their limit.");
            }

            // A repeated name throws ArgumentException, which the caller reports as corrupted.
            attachments.Add(name, ImmutableArray.Create(content));
        }

        return attachments.ToImmutable();
    }

    /// <summary>
    /// Reads one entry, counting the bytes as they come, since the declared length may lie.
    /// </summary>
    private static byte[] ReadEntry(ZipArchiveEntry entry, long limit)
    {
        if (entry.Length > limit)
        {
            throw new ProjectFileException(ProjectFileError.TooLarge, $"Entry '{entry.FullName}' exceeds its limit.");
        }

        using var source = entry.Open();
        using var memory = new MemoryStream();
        var buffer = new byte[81920];
        int read;
        while ((read = source.Read(buffer)) != 0)
        {
            if (memory.Length + read > limit)
            {
                throw new ProjectFileException(ProjectFileError.TooLarge, $"Entry '{entry.FullName}' exceeds its limit.");
            }

            memory.Write(buffer, 0, read);
        }

        return memory.ToArray();
    }

    /// <summary>
    /// Copies the file about to be replaced into the backup folder under a time-stamped name and
    /// removes the oldest copies beyond the count to keep.
    /// </summary>
    private static void Backup(string path, ProjectFileOptions options)
    {
        var folder = Path.Combine(Path.GetDirectoryName(path)!, options.BackupDirectory ?? DefaultBackupDirectory);
        Directory.CreateDirectory(folder);
        var name = Path.GetFileNameWithoutExtension(path) + "~";
        var extension = Path.GetExtension(path);
        File.Copy(path, Path.Combine(folder, name + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmssfffffff") + extension), true);
        // The time stamps sort as text, so the newest copies come first in descending name order.
        foreach (var old in Directory.GetFiles(folder, name + "*" + extension)
            .OrderDescending(StringComparer.Ordinal).Skip(options.BackupCount))
        {
            File.Delete(old);
        }
    }
}
