using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.App.Interop;

/// <summary>
/// Project revisions kept inside the project: each is the project as it was, written as a project
/// file into an attachment, and can be restored by its id.
/// </summary>
public static class ProjectVersions
{
    /// <summary>The project with a new revision of its present state appended.</summary>
    public static Project Capture(Project project, string name, DateTimeOffset createdAt)
    {
        var id = Guid.NewGuid();
        var attachment = $"revision-{id:N}{ProjectFile.Extension}";
        using var snapshot = new MemoryStream();
        // Revisions are not part of a revision, so the snapshots do not nest.
        ProjectFile.Write(WithoutRevisions(project), snapshot);
        return project with
        {
            Revisions = project.Revisions.Add(new ProjectRevision(id, name, createdAt, attachment)),
            Attachments = project.Attachments.Add(attachment, [.. snapshot.ToArray()]),
        };
    }

    /// <summary>The project as revision <paramref name="id"/> holds it, keeping the list of revisions.</summary>
    public static Project Restore(Project project, Guid id)
    {
        var revision = project.Revisions.FirstOrDefault(item => item.Id == id)
            ?? throw new ArgumentException("The project has no such revision.", nameof(id));
        var path = Path.Combine(Path.GetTempPath(), $"zenrizo-revision-{Guid.NewGuid():N}{ProjectFile.Extension}");
        try
        {
            File.WriteAllBytes(path, project.Attachments[revision.Attachment].ToArray());
            var restored = ProjectFile.Load(path);
            return restored with
            {
                Revisions = project.Revisions,
                Attachments = restored.Attachments.SetItems(project.Revisions.Select(item =>
                    KeyValuePair.Create(item.Attachment, project.Attachments[item.Attachment]))),
            };
        }
        finally { File.Delete(path); }
    }

    private static Project WithoutRevisions(Project project) => project with
    {
        Revisions = [],
        Attachments = project.Attachments.RemoveRange(project.Revisions.Select(item => item.Attachment)),
    };
}
