/*
 * Serializes a Report to CSV as a quoted header line, then one line per row with exactly one field
 * per column. Numbers are written unquoted in invariant culture, and everything else is written as
 * quoted text.
 */
using System.Globalization;
using System.Text;

namespace ZenriZo.Export;

public static class CsvReport {
    public static void Write(Stream output, Report report) {
        // No byte order mark is written, and leaveOpen keeps the caller's stream open after the
        // writer is flushed and disposed.
        using var writer = new StreamWriter(output, new UTF8Encoding(false), leaveOpen: true);
        writer.WriteLine(string.Join(',', report.Columns.Select(column => Quote(column.Header))));
        foreach (var row in report.Rows) {
            // Short rows are padded and long rows truncated, so with three columns the cells [5]
            // give 5,"","".
            writer.WriteLine(string.Join(',', Enumerable.Range(0, report.Columns.Count).Select(index => index < row.Cells.Count ? Cell(row.Cells[index]) : "\"\"")));
        }
    }

    private static string Cell(object? value) => value switch {
        decimal amount => amount.ToString(CultureInfo.InvariantCulture),
        double number when double.IsFinite(number) => number.ToString("R", CultureInfo.InvariantCulture),
        int whole => whole.ToString(CultureInfo.InvariantCulture),
        _ => Quote(value?.ToString() ?? "")
    };

    private static string Quote(string value) {
        // Text whose trimmed start is =, +, - or @, or that starts with tab or CR, gets a leading
        // apostrophe, so a spreadsheet reads it as text.
        if (value.TrimStart().StartsWith('=') || value.TrimStart().StartsWith('+')
            || value.TrimStart().StartsWith('-') || value.TrimStart().StartsWith('@')
            || value.StartsWith('\t') || value.StartsWith('\r')) value = "'" + value;
        // Embedded quotes are doubled: a"b becomes "a""b".
        return "\"" + value.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
    }
}
