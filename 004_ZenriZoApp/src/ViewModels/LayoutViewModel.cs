using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Floors, variants of the floor shown in the current one, and the north line. Where
/// everything else edits the level in front of the user, this is the screen for the level
/// itself: which one is shown (and so what every other screen shows), which alternative
/// of that level, and where the cardinal directions are.
/// </summary>
public sealed partial class LayoutViewModel : ObservableObject
{
    private readonly EditorContext context;

    public LayoutViewModel(EditorContext context) => this.context = context;

    private ProjectDocument Document => context.Document;

    /// <summary>
    /// True while Refresh raises the choices: a list control re-selecting its old item in a new list
    /// must not switch the shown floor or variant back. The shown ones are raised before the lists,
    /// so the control already holds them when its items change, and again after them for one that
    /// is new in its list.
    /// </summary>
    private bool refreshing;

    public IReadOnlyList<Choice<FloorId>> Floors =>
        [.. Document.Project.Floors.Select(floor => new Choice<FloorId>(floor.Id, floor.Name))];

    /// <summary>Only the alternatives of the floor on screen.</summary>
    public IReadOnlyList<Choice<VariantId>> Variants =>
        [.. Document.Project.Floor(Document.Floor).Variants.Select(variant => new Choice<VariantId>(variant.Id, variant.Name))];

    public Choice<FloorId>? SelectedFloor
    {
        // Reads through Floors, so a document floor missing from the project yields null rather
        // than an exception.
        get => Floors.FirstOrDefault(choice => choice.Value == Document.Floor);
        set
        {
            if (value is not null && !refreshing)
                Document.ShowFloor(value.Value);
        }
    }

    public Choice<VariantId>? SelectedVariant
    {
        get => Variants.FirstOrDefault(choice => choice.Value == Document.Variant);
        set
        {
            // Picking the already shown alternative is ignored, so rebinding the list after a
            // refresh never re-applies the same variant.
            if (value is not null && !refreshing && value.Value != Document.Variant)
                Document.ShowVariant(value.Value);
        }
    }

    /// <summary>
    /// A floor always keeps at least one alternative; the remove command checks this again itself.
    /// </summary>
    public bool CanRemoveVariant => Document.Project.Floor(Document.Floor).Variants.Count > 1;

    /// <summary>The shown floor's own north reference, in degrees.</summary>
    public double NorthAngle => Document.Project.Floor(Document.Floor).NorthAngle;

    /// <summary>
    /// Every derived property is raised, because a single document change can alter any of them and
    /// none of them is stored here.
    /// </summary>
    public void Refresh()
    {
        refreshing = true;
        OnPropertyChanged(nameof(SelectedFloor));
        OnPropertyChanged(nameof(SelectedVariant));
        OnPropertyChanged(nameof(Floors));
        OnPropertyChanged(nameof(Variants));
        OnPropertyChanged(nameof(SelectedFloor));
        OnPropertyChanged(nameof(SelectedVariant));
        refreshing = false;
        OnPropertyChanged(nameof(CanRemoveVariant));
        OnPropertyChanged(nameof(NorthAngle));
    }

    [RelayCommand]
    private void AddFloor()
    {
        if (Document.IsReadOnly)
            return;

        // The new floor goes above the one with the highest elevation, not the last in the list,
        // which is never empty in a loaded project. With elevation 2800 mm and ceiling 2600 mm, it
        // starts at 2800 + 2600 + 300 = 5700 mm.
        var highest = Document.Project.Floors.MaxBy(floor => floor.Elevation)!;
        var project = Document.Project.AddFloor(string.Format(CultureInfo.CurrentCulture, Strings.FloorName, Document.Project.Floors.Count + 1),
            highest.Elevation + highest.CeilingHeight + Domain.Units.Length.Mm(300),
            highest.CeilingHeight, string.Format(CultureInfo.CurrentCulture, Strings.VariantName, 1), out var floor);
        Document.Apply(project, Strings.UndoAddFloor);
        // Shown only after Apply, so the floor id exists in the project the document now holds.
        Document.ShowFloor(floor);
    }

    [RelayCommand]
    private void CopyVariant()
    {
        var name = string.Format(CultureInfo.CurrentCulture, Strings.VariantName, Document.Project.Floor(Document.Floor).Variants.Count + 1);
        // The copy becomes the floor's active alternative within the same undo step.
        var project = Document.Project.CopyVariant(Document.Floor, Document.Variant, name, out var variant).SetActiveVariant(Document.Floor, variant);
        Document.Apply(project, Strings.UndoCopyVariant);
    }

    [RelayCommand]
    private void RemoveVariant()
    {
        if (CanRemoveVariant)
        {
            Document.Apply(Document.Project.RemoveVariant(Document.Floor, Document.Variant), Strings.UndoRemoveVariant);
        }
    }

    [RelayCommand]
    private async Task SetNorth()
    {
        var answer = await context.Shell.AskText(Strings.NorthTitle, Strings.NorthQuestion);
        if (answer is null)
            return;

        // Commas become dots before an invariant parse, so "12,5" and "12.5" both give 12.5
        // degrees whatever the culture.
        if (!double.TryParse(answer.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var degrees))
        {
            await context.Shell.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, answer));
            return;
        }

        // Normalised into [0, 360): -90 gives (-90 + 360) % 360 = 270, and 725 gives 5.
        Document.Apply(Document.Project.UpdateFloor(Document.Floor, floor => floor with
        {
            NorthAngle = (degrees % 360 + 360) % 360,
        }), Strings.UndoNorth);
    }

    [RelayCommand]
    private void SetDisplayUnit(Domain.Units.LengthUnit unit) =>
        Document.Apply(Document.Project with { Settings = Document.Project.Settings with { DisplayUnit = unit } }, Strings.UndoUnits);

    [RelayCommand]
    private void SetSecondaryUnit(Domain.Units.LengthUnit? unit) => Document.Apply(Document.Project with { Settings = Document.Project.Settings with { SecondaryUnit = unit } }, Strings.UndoUnits);
}
