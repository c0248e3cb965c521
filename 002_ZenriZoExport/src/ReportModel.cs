/*
 * Describes a report as weighted, typed columns and rows of untyped cells, where a heading row
 * holds one text cell. Format turns a cell into display text using the current culture.
 */
using System.Globalization;

namespace ZenriZo.Export;

public sealed record ReportColumn(string Header, float Weight, CellKind Kind = CellKind.Text);

public sealed record ReportRow(IReadOnlyList<object?> Cells, ReportRowKind Kind = ReportRowKind.Normal) {
    public static ReportRow Heading(string text) => new(new[] { text }, ReportRowKind.Heading);
}

public sealed record Report(
    string Title,
    IReadOnlyList<ReportColumn> Columns,
    IReadOnlyList<ReportRow> Rows) {

    /// <summary>
    /// Only decimals use the column kind. Under en-US, 1234.5 gives 1,234.50 for Money, 1,234.500
    /// for Volume and 1,234.5 otherwise, and null gives an empty string.
    /// </summary>
    public static string Format(object? value, CellKind kind) => value switch {
        null => "",
        decimal amount when kind == CellKind.Money => amount.ToString("#,0.00", CultureInfo.CurrentCulture),
        decimal amount when kind == CellKind.Volume => amount.ToString("#,0.000", CultureInfo.CurrentCulture),
        decimal amount => amount.ToString("#,0.##", CultureInfo.CurrentCulture),
        _ => value.ToString() ?? ""
    };
}
