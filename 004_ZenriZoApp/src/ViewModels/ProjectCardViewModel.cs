/*
 * Edits a project's name and card through text properties. The constructor copies the current
 * document values into them. Save validates the three numeric fields, builds a new ProjectCard,
 * hands it to the document with the name, and then raises Saved.
 */
using System.Globalization;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;

using HouseKind = ZenriZo.Domain.Model.HouseType;

namespace ZenriZo.App.ViewModels;

public sealed partial class ProjectCardViewModel : ObservableObject
{
    private readonly EditorContext context;

    public ProjectCardViewModel(EditorContext context)
    {
        this.context = context;

        var project = context.Document.Project;
        var card = project.Card;

        NameText = project.Name;
        AddressText = card.Address ?? "";
        // Picks the list entry whose Value matches the stored type, so the selection is an
        // instance from HouseTypes.
        HouseType = HouseTypes.First(c => c.Value == card.HouseType);
        // Null becomes empty text, which TryNumber maps back to null; invariant culture matches
        // its parsing.
        YearText = card.YearBuilt?.ToString(CultureInfo.InvariantCulture) ?? "";
        FloorText = card.Floor?.ToString(CultureInfo.InvariantCulture) ?? "";
        StoreysText = card.Storeys?.ToString(CultureInfo.InvariantCulture) ?? "";
        NotesText = card.Notes ?? "";
    }

    public IReadOnlyList<Choice<HouseType>> HouseTypes { get; } =
    [
        new(HouseKind.Unknown, Strings.HouseUnknown),
        new(HouseKind.Panel, Strings.HousePanel),
        new(HouseKind.Brick, Strings.HouseBrick),
        new(HouseKind.Monolith, Strings.HouseMonolith),
        new(HouseKind.Block, Strings.HouseBlock),
        new(HouseKind.Wood, Strings.HouseWood),
        new(HouseKind.Other, Strings.HouseOther),
    ];

    [ObservableProperty] public partial string NameText { get; set; }

    [ObservableProperty] public partial string AddressText { get; set; }

    [ObservableProperty] public partial Choice<HouseType> HouseType { get; set; }

    [ObservableProperty] public partial string YearText { get; set; }

    [ObservableProperty] public partial string FloorText { get; set; }

    [ObservableProperty] public partial string StoreysText { get; set; }

    [ObservableProperty] public partial string NotesText { get; set; }

    [ObservableProperty] public partial string? Error { get; private set; }

    public event EventHandler? Saved;

    [RelayCommand]
    private void Save()
    {
        // The checks stop at the first failing field, so Error names only that text. For example,
        // year "1650" is outside 1700–2100, so floor and storeys are not checked and nothing is
        // saved.
        if (!TryNumber(YearText, 1700, 2100, out var year) ||
            !TryNumber(FloorText, -5, 200, out var floor) ||
            !TryNumber(StoreysText, 1, 200, out var storeys))
        {
            return;
        }

        var card = new ProjectCard(Trimmed(AddressText), HouseType.Value, year, floor, storeys,
            Trimmed(NotesText));

        var document = context.Document;
        // A blank name keeps the existing name instead of clearing it.
        var name = Trimmed(NameText) ?? document.Project.Name;

        // Apply is called only when the card or the name differs from the document.
        if (card != document.Project.Card || name != document.Project.Name)
        {
            document.Apply(document.Project with { Name = name, Card = card }, Strings.UndoCard);
        }

        // Raised after every save that passes validation, even when nothing changed.
        Saved?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Null or whitespace-only text becomes null, so the card stores absent values rather than
    /// blanks.
    /// </summary>
    private static string? Trimmed(string? text) =>
        string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    /// <summary>
    /// Blank text is valid and yields null. Otherwise the trimmed text must be an integer with an
    /// optional sign, within the inclusive range. For example, " -2 " gives -2 for floor (-5..200),
    /// while "3.5" fails.
    /// </summary>
    private bool TryNumber(string text, int least, int most, out int? value)
    {
        value = null;

        if (text.Trim().Length == 0)
        {
            return true;
        }

        if (int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number) &&
            number >= least && number <= most)
        {
            value = number;
            return true;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
        return false;
    }
}
