using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>One row of the explication list.</summary>
public sealed record ExplicationLine(string Number, string Name, string Area);

/// <summary>
/// The explication, computed fresh from the plan's rooms:
/// numbered rows with areas and a totals line.
/// </summary>
public sealed class ExplicationViewModel(Func<ProjectDocument> document) : ObservableObject
{
    /// <summary>The numbered rows.</summary>
    public IReadOnlyList<ExplicationLine> Lines { get; private set; } = [];

    /// <summary>The totals line; re-raised on every refresh.</summary>
    public string Totals { get; private set; } = "";

    /// <summary>Recomputes the explication from the current plan.</summary>
    public void Refresh()
    {
        // The document is fetched through the delegate on each refresh, so a replaced or reloaded
        // document is picked up without rebuilding this view model.
        var explication = Explication.Of(document().Plan);
        var lines = new List<ExplicationLine>();
        // A row whose factor is below one gets the factor appended to its name, for example
        // "Balcony" with 0.3; rows at full factor show the name alone.
        lines.AddRange(explication.Rows.Select(row => new ExplicationLine(
            Number: row.Number.ToString(System.Globalization.CultureInfo.CurrentCulture),
            Name: RoomPropertiesViewModel.DisplayName(row.Room)
                + (row.Factor < decimal.One
                    ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ExplicationFactor, row.Factor)
                    : ""),
            Area: SquareMetres(row.Area))));
        // Lines is replaced with a new list rather than changed in place, so a bound view sees the
        // new rows only when the change is raised below.
        Lines = lines.AsReadOnly();

        // Living space is shown as unknown while untyped rooms leave it at zero.
        var living = explication.RoomsWithoutType > 0 && explication.Living == Area.Zero
            ? Strings.ExplicationLivingUnknown
            : SquareMetres(explication.Living);
        Totals = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ExplicationTotals,
            living,
            SquareMetres(explication.Total),
            SquareMetres(explication.TotalWithOutdoor));
        // The untyped-room note is appended even when living area is shown as a number, because
        // some rooms may still be missing from that figure.
        if (explication.RoomsWithoutType > 0)
        {
            Totals += System.Environment.NewLine
                + string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ExplicationUntypedRooms,
                    explication.RoomsWithoutType);
        }
        // The properties have private setters with no notification, so both changes are raised
        // here after both values are set.
        OnPropertyChanged(nameof(Lines));
        OnPropertyChanged(nameof(Totals));
    }

    /// <summary>
    /// Areas always show two decimals in the user's culture, for example 12.5 m² as "12.50" or
    /// "12,50".
    /// </summary>
    private static string SquareMetres(Area area) => area.SquareMetres.ToString("0.00", System.Globalization.CultureInfo.CurrentCulture);
}
