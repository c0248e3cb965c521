/*
 * Builds the text of a quantities panel for walls of one status on the current floor. Refresh
 * calls the document delegate each time, so it always works on whichever document is current,
 * passes the walls, the status and the floor's ceiling height to WallQuantities.Of and formats one
 * line per result. Until Refresh runs, the title, lines and total are empty.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Quantities of what the plan demolishes or builds, counted off its walls.
/// </summary>
public sealed class WallQuantitiesViewModel : ObservableObject
{
    /// <summary>
    /// Called on each Refresh rather than stored once.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    private readonly IReadOnlyList<MaterialOption> materials;

    public WallQuantitiesViewModel(Func<ProjectDocument> document,
        IReadOnlyList<MaterialOption> materials)
    {
        this.document = document;
        this.materials = materials;
        Title = "";
        Lines = [];
        Total = "";
    }

    public string Title { get; private set; }

    public IReadOnlyList<string> Lines { get; private set; }

    public string Total { get; private set; }

    public void Refresh(ElementStatus status)
    {
        var current = document();
        var quantities = WallQuantities.Of(current.Walls, status,
            current.Project.Floor(current.Floor).CeilingHeight);
        var culture = CultureInfo.CurrentCulture;

        // Demolished selects the demolition strings; any other status selects the partition
        // strings.
        Title = status == ElementStatus.Demolished
            ? Strings.QuantitiesDemolition : Strings.QuantitiesPartitions;
        Lines = quantities.Count == 0
            ? [status == ElementStatus.Demolished
                ? Strings.QuantitiesNoDemolition : Strings.QuantitiesNoPartitions]
            : [.. quantities.Select(quantity => string.Format(culture,
                Strings.QuantityLine,
                materials.First(option => option.Material == quantity.Material).Label,
                quantity.Area.SquareMetres.ToString("0.00", culture),
                quantity.CubicMetres.ToString("0.00", culture),
                (quantity.Kilograms / 1000).ToString("0.00", culture)))];
        // The total appears only with two or more lines, since a single line already is the total.
        Total = quantities.Count < 2 ? ""
            : string.Format(culture, Strings.QuantityTotal,
                quantities.Sum(quantity => quantity.CubicMetres).ToString("0.00", culture),
                (quantities.Sum(quantity => quantity.Kilograms) / 1000).ToString("0.00", culture));

        // The setters raise no notifications, so all three properties are announced after every
        // value is set.
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(Lines));
        OnPropertyChanged(nameof(Total));
    }
}
