/*
 * Shares the shell, current project document and selection among editor view models; Document and
 * Selection start null until assigned.
 */
using System.Collections.Generic;
using System.Linq;
using ForgeCanvas.Editing;
using ForgeCanvas.Scene;
using ZenriZo.App.Documents;
using ZenriZo.App.Services;

namespace ZenriZo.App.ViewModels;

public sealed class EditorContext
{
    public EditorContext(IShell shell) => Shell = shell;

    public IShell Shell { get; }
    public ProjectDocument Document { get; set; } = null!;
    public SelectionSet Selection { get; set; } = null!;

    /// <summary>
    /// Returns an empty sequence when Selection is null; items whose Tag is not a T are skipped.
    /// </summary>
    public IEnumerable<T> SelectedTags<T>() =>
        Selection?.Items.Select(item => item.Tag).OfType<T>() ?? [];
}
