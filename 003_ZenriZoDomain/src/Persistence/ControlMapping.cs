/*
 * Validates renovation control data and project revisions as they are loaded. Read and Revisions
 * replace null with an empty default and throw a corrupted-file error when the data fails its
 * checks. Validate reruns both on a whole project, then requires every attachment name used by the
 * control data or a revision to be well formed and present in the project's attachments.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Geometry;

internal static class ControlMapping
{
    public static RenovationControl Read(RenovationControl? control)
    {
        control ??= new();
        if (!control.IsValid) throw new ProjectFileException(
            ProjectFileError.Corrupted, "Renovation control data or dependencies are invalid.");
        return control;
    }

    public static ImmutableArray<ProjectRevision> Revisions(IEnumerable<ProjectRevision>? revisions)
    {
        var items = revisions is null ? [] : revisions.ToImmutableArray();
        // Besides ControlValidation.Items, each revision must name a different attachment: two
        // revisions sharing one name make the distinct count smaller than the length.
        if (!ControlValidation.Items(items, item => item.Id, item => item.IsValid, 50)
            || items.Select(item => item.Attachment).Distinct().Count() != items.Length)
        {
            throw new ProjectFileException(ProjectFileError.Corrupted, "Project revisions are invalid.");
        }
        return items;
    }

    public static void Validate(Project project)
    {
        Read(project.Control);
        Revisions(project.Revisions);
        foreach (string name in project.Control.Attachments
            .Concat(project.Revisions.Select(item => item.Attachment)))
        {
            ProjectFile.ValidAttachmentName(name);
            if (!project.Attachments.ContainsKey(name))
                throw new ProjectFileException(ProjectFileError.Corrupted, "Renovation control attachment is missing.");
        }
    }
}
