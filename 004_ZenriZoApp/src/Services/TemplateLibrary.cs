/*
 * Lists project templates, three built-in entries followed by user templates found in one
 * directory, and saves projects there as new templates. Both directions go through ProjectFile and
 * cap a template at 8 MiB (8,388,608 bytes).
 */
using System.IO;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.App.Services;

/// <summary>Built-in and user-created templates with size-bounded template parsing.</summary>
public sealed class TemplateLibrary
{
    private string directory;
    public TemplateLibrary(string directory) => this.directory = directory;

    public IReadOnlyList<ProjectTemplateEntry> List()
    {
        var entries = new List<ProjectTemplateEntry>
        {
            new(Resources.Strings.TemplateStudio, 0), new(Resources.Strings.TemplateOneBedroom, 1), new(Resources.Strings.TemplateTwoBedrooms, 2),
        };
        if (!Directory.Exists(this.directory)) return entries;

        // Take(100) counts files as they are enumerated, so oversized or unreadable files still
        // use up the 100 slots even though they are skipped.
        foreach (string file in Directory.EnumerateFiles(this.directory, "*.rftemplate").Take(100))
        {
            try
            {
                // The size check runs before loading, so an oversized file is never parsed; the
                // throw lands in the catch below and skips only this file.
                if (new FileInfo(file).Length > 8 * 1024 * 1024)
                    throw new InvalidDataException("Template file exceeds 8 MiB.");
                string name = ProjectFile.Load(file).Name;
                entries.Add(new(name, null, file));
            }
            catch (Exception failure)
            {
                AppLog.Warning(failure, "Skipped invalid project template {Path}", file);
            }
        }
        return entries;
    }

    public void Keep(Project project, string name)
    {
        int nameLength = name.Trim().Length;
        if (nameLength is < 1 or > 100)
            throw new InvalidDataException("Template name must contain 1 to 100 characters.");
        Directory.CreateDirectory(this.directory);
        using var output = new MemoryStream();
        ProjectFile.Write(ProjectTemplates.FromProject(project, name.Trim()), output);
        if (output.Length > 8 * 1024 * 1024) throw new InvalidDataException("Template file exceeds 8 MiB.");
        string destination = Path.Combine(this.directory, Guid.NewGuid().ToString("N") + ".rftemplate");
        // Bytes go to a .partial file first, so the .rftemplate name appears only once the write
        // is complete; if writing or moving throws, the finally deletes the leftover file.
        string partial = destination + ".partial";
        try
        {
            File.WriteAllBytes(partial, output.ToArray());
            File.Move(partial, destination);
        }
        finally
        {
            if (File.Exists(partial)) AppLog.Run("Remove incomplete template", () => File.Delete(partial));
        }
    }
}
