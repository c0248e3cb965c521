using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Editing of the selected plan notes. Multi-selections show the shared
/// text, and one edit updates every selected note as a single undo step.
/// </summary>
public sealed partial class NotePropertiesViewModel : ObservableObject
{
    private readonly Func<ProjectDocument> document;

    /// <summary>
    /// Ids that were in the plan at the last Show; an edit may still find some of them removed, so
    /// edits filter again against the current plan.
    /// </summary>
    private PlanNoteId[] notes = [];
    private bool refreshing;

    [ObservableProperty] private string noteText = "";

    public NotePropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
    }

    public bool HasSelection => notes.Length > 0;

    public string Heading =>
        string.Format(CultureInfo.CurrentCulture, Strings.SelectedNotes, notes.Length);

    /// <summary>Shows the editors for the selected rows (ids may be stale or unknown).</summary>
    public void Show(IEnumerable<PlanNoteId> selected)
    {
        var all = document().Plan.Notes;
        // Stale or unknown ids are dropped here so the text lookup below cannot miss, and an empty
        // result hides the editors.
        notes = [.. selected.Where(all.ContainsKey)];
        var texts = notes.Select(id => all[id].Text).Distinct().ToArray();
        // Setting NoteText raises OnNoteTextChanged; the flag keeps this display refresh from
        // being written back as an edit.
        refreshing = true;
        // Differing texts show as empty, and an empty text is never applied, so a mixed selection
        // stays unchanged until the user types.
        NoteText = texts.Length == 1 ? texts[0] : "";
        refreshing = false;

        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(Heading));
    }

    partial void OnNoteTextChanged(string value)
    {
        // An empty text is invalid: keep the previous value rather than
        // storing a blank note.
        if (refreshing || string.IsNullOrWhiteSpace(value))
            return;

        // Captured now so the edit works on the selection shown when the text changed, even if
        // Show runs again before the edit is applied.
        var selected = notes;
        var text = value.Trim();
        // The text is trimmed only when stored, so the box keeps what the user typed.
        document().EditPlan(
            plan => plan with
            {
                Notes = selected
                    .Where(plan.Notes.ContainsKey)
                    .Aggregate(plan.Notes, (current, id) => current.SetItem(
                        id, current[id] with { Text = text })),
            },
            Strings.UndoNote);
    }
}
