/*
 * Checks control data and revisions loaded from a project file, throwing a Corrupted
 * ProjectFileException on failure. Validate runs both checks, then requires each attachment named
 * by the control or a revision to pass ProjectFile.ValidAttachmentName and exist in
 * project.Attachments.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

internal static class ControlMapping
{
    public static RenovationControl Read(RenovationControl? control)
    {
        // A null control is replaced by a default one, which must itself pass IsValid.
        control ??= new RenovationControl();
        if (!control.IsValid) throw new ProjectFileException(ProjectFileError.Corrupted, "Renovation control data or dependencies are invalid.");
        return control;
    }

    public static ImmutableArray<ProjectRevision> Revisions(IEnumerable<ProjectRevision>? revisions)
    {
        var read = revisions is null ? ImmutableArray<ProjectRevision>.Empty : revisions.ToImmutableArray();
        // Revisions must also name distinct attachments: three revisions over two attachment names
        // fail.
        if (!ControlValidation.Items(read, x => x.Id, x => x.IsValid, 50) ||
            read.Select(x => x.Attachment).Distinct().Count() != read.Length)
            throw new ProjectFileException(ProjectFileError.Corrupted, "Project revisions are invalid.");
        return read;
    }

    public static void Validate(Project project)
    {
        Read(project.Control);
        Revisions(project.Revisions);
        foreach (var attachment in project.Control.Attachments.Concat(project.Revisions.Select(x => x.Attachment)))
        {
            ProjectFile.ValidAttachmentName(attachment);
            if (!project.Attachments.ContainsKey(attachment))
                throw new ProjectFileException(ProjectFileError.Corrupted, "Renovation control attachment is missing.");
        }
    }
}
