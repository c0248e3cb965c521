using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;


using Strings = ZenriZo.App.Resources.Strings;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Shows and edits the floor level and ceiling height of every selected height mark;
/// each edit is one undo step.
/// </summary>
public sealed partial class HeightMarkPropertiesViewModel : ObservableObject
{
    private readonly Func<ProjectDocument> document;
    private HeightMarkId[] marks = Array.Empty<HeightMarkId>();
    private bool refreshing;

    public HeightMarkPropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        floorLevelText = "";
        ceilingText = "";
    }

    public bool HasSelection => marks.Length != 0;

    public string Heading => string.Format(
        CultureInfo.CurrentCulture, Strings.SelectedHeightMarks, marks.Length);

    /// <summary>
    /// How far the floor levels of all the plan's height marks spread from lowest to
    /// highest; empty when fewer than two marks carry one.
    /// </summary>
    public string FloorSpread
    {
        get
        {
            var levels = document().Plan.HeightMarks.Values
                .Select(mark => mark.FloorLevel)
                .OfType<Length>()
                .ToArray();
            // With levels of 2400 mm and 2550 mm, the spread shows 150 mm; marks without a floor
            // level are left out of the count.
            return levels.Length < 2 ? ""
                : string.Format(
                    CultureInfo.CurrentCulture, Strings.FloorLevelSpread,
                    (levels.Max() - levels.Min()).Format(LengthUnit.Millimetre));
        }
    }
    /// <summary>
    /// The length every selected mark shares; empty when they differ, none is set
    /// or nothing is selected.
    /// </summary>
    private static string Text(
        IReadOnlyList<HeightMark> chosen, Func<HeightMark, Length?> read)
    {
        if (chosen.Count == 0) return "";
        var first = read(chosen[0]);
        // A mark whose reading is unset reads as null, so a mix of set and unset marks also shows
        // empty.
        return first is { } length && chosen.All(mark => read(mark) == first)
            ? length.Format(LengthUnit.Millimetre)
            : "";
    }

    [ObservableProperty]
    private string floorLevelText;

    [ObservableProperty]
    private string ceilingText;

    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>
    /// Showing a selection never posts its own edit; an empty text clears every mark's reading.
    /// </summary>
    partial void OnFloorLevelTextChanged(string value) =>
        ApplyLength(value, false, (mark, level) => mark with { FloorLevel = level });

    /// <summary>Heights stay positive; an empty text clears every mark's reading.</summary>
    partial void OnCeilingTextChanged(string value) =>
        ApplyLength(value, true, (mark, height) => mark with { CeilingHeight = height });

    /// <summary>
    /// One length applied from its typed text, or shown as invalid until it reads.
    /// </summary>
    private void ApplyLength(string text, bool positiveOnly,
        Func<HeightMark, Length?, HeightMark> change)
    {
        // Setting the texts inside Show raises the change handlers; without this guard, merely
        // displaying a selection would post an edit and an undo step.
        if (refreshing) return;
        if (text.Trim().Length == 0)
        {
            Apply(mark => change(mark, null));
            return;
        }
        if (Length.TryParse(text, LengthUnit.Millimetre, out var length)
            && (!positiveOnly || length.IsPositive))
        {
            Apply(mark => change(mark, length));
            return;
        }
        // Nothing is applied on bad input, so the marks keep their last valid value while the text
        // stays as typed.
        Error = string.Format(
            CultureInfo.CurrentCulture, Strings.InvalidInput, text);
    }

    /// <summary>
    /// Shows the chosen height marks; an id no longer in the plan falls away.
    /// </summary>
    public void Show(IEnumerable<HeightMarkId> selected)
    {
        var all = document().Plan.HeightMarks;
        marks = selected.Where(all.ContainsKey).ToArray();
        var chosen = marks.Select(id => all[id]).ToArray();
        // Error is cleared under the guard too, so a stale parse message from the previous
        // selection does not outlive it.
        refreshing = true;
        FloorLevelText = Text(chosen, mark => mark.FloorLevel);
        CeilingText = Text(chosen, mark => mark.CeilingHeight);
        Error = null;
        refreshing = false;
        // These are computed from marks and the plan, not stored, so they must be raised by hand
        // after every Show.
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(Heading));
        OnPropertyChanged(nameof(FloorSpread));
    }

    /// <summary>
    /// One change applied to every selected mark, named for the edit History shows.
    /// </summary>
    private void Apply(Func<HeightMark, HeightMark> change)
    {
        Error = null;
        // Captured into a local so the edit works on the selection as it stands now, even if Show
        // replaces the field before the plan callback runs.
        var selected = marks;
        document().EditPlan(
            plan => plan with
            {
                HeightMarks = selected.Where(plan.HeightMarks.ContainsKey)
                    .Aggregate(plan.HeightMarks, (current, id) =>
                        current.SetItem(id, change(current[id]))),
            },
            Strings.UndoHeightMark);
    }
}
