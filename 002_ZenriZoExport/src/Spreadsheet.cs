/*
 * Turns a list of reports into an Excel workbook with one worksheet per report, using the Open XML
 * SDK. Write creates the package, installs the shared stylesheet, then builds each worksheet and
 * registers it under a cleaned-up name. Each worksheet has a frozen header row followed by one row
 * per report row. Every cell refers to its look by a style index, which is a position in the
 * CellFormats list built by Styles, so the constants and that list must stay in the same order.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Globalization;

namespace ZenriZo.Export;

public static class Spreadsheet
{
    /// <summary>
    /// Column width in characters is the column's weight times this factor, so a weight of 2.5
    /// gives a width of 20.
    /// </summary>
    private const double CharactersPerWeight = 8;
    /// <summary>
    /// Each value is a zero-based position in the CellFormats list in Styles, so 0 is the default
    /// format and 1 is the header format; adding or reordering a format there means renumbering
    /// these.
    /// </summary>
    private const uint Header = 1, TextCell = 2, NumberCell = 3, MoneyCell = 4, HeadingCell = 5,
        TotalText = 6, TotalNumber = 7, TotalMoney = 8, VolumeCell = 9, TotalVolume = 10;
    /// <summary>
    /// Custom number format ids start at 164 because lower ids are reserved for the built-in
    /// formats.
    /// </summary>
    private const uint NumberFormat = 164, MoneyFormat = 165, VolumeFormat = 166;

    public static void Write(Stream output, IReadOnlyList<Report> sheets)
    {
        using var document = SpreadsheetDocument.Create(output, SpreadsheetDocumentType.Workbook);
        var workbookPart = document.AddWorkbookPart();
        workbookPart.Workbook = new Workbook();
        workbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = Styles();
        var container = workbookPart.Workbook.AppendChild(new Sheets());
        // Sheet ids start at 1 and go up by one per report, so each sheet gets a unique id.
        uint sheetId = 1;
        foreach (var sheet in sheets)
        {
            var part = workbookPart.AddNewPart<WorksheetPart>();
            part.Worksheet = Worksheet(sheet);
            // The relationship id ties this workbook entry to the worksheet part created just
            // above.
            container.Append(new Sheet { Id = workbookPart.GetIdOfPart(part), SheetId = (UInt32Value)sheetId++, Name = SafeName(sheet.Title) });
        }
        workbookPart.Workbook.Save();
    }
    public static string SafeName(string name)
    {
        // Strips the characters Excel forbids in sheet names, then trims; "Q1/Q2: Sales" becomes
        // "Q1Q2 Sales".
        var value = new string(name.Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray()).Trim();
        // An empty result falls back to "Sheet", and anything longer than Excel's 31-character
        // limit keeps only its first 31 characters.
        return (value.Length == 0 ? "Sheet" : value[..Math.Min(31, value.Length)]);
    }

    private static Worksheet Worksheet(Report sheet)
    {
        var columns = new Columns(sheet.Columns.Select((column, i) => new Column { Min = (UInt32Value)(uint)(i + 1), Max = (UInt32Value)(uint)(i + 1), Width = column.Weight * CharactersPerWeight, CustomWidth = true }));
        // Row 1 always holds the column headers, so report rows are numbered from 2.
        var data = new SheetData(new Row(sheet.Columns.Select(column => TextOf(column.Header, Header))) { RowIndex = 1 });
        uint row = 2;
        foreach (var item in sheet.Rows)
            data.Append(new Row(Cells(sheet.Columns, item)) { RowIndex = row++ });
        // Freezes the header row so it stays in view while scrolling, with the scrollable pane
        // starting at A2.
        var views = new SheetViews(new SheetView(new Pane { VerticalSplit = 1, TopLeftCell = "A2", ActivePane = PaneValues.BottomLeft, State = PaneStateValues.Frozen }) { WorkbookViewId = 0 });
        // The children go in the order the worksheet schema requires: views, then columns, then
        // sheet data.
        return new Worksheet(views, columns, data);
    }
    private static IEnumerable<Cell> Cells(IReadOnlyList<ReportColumn> columns, ReportRow row)
    {
        // A heading row becomes a single bold cell without borders, holding its first value or
        // empty text.
        if (row.Kind == ReportRowKind.Heading) { yield return TextOf(row.Cells.FirstOrDefault()?.ToString() ?? "", HeadingCell); yield break; }
        bool total = row.Kind == ReportRowKind.Total;
        for (int i = 0; i < columns.Count; i++)
        {
            // If a row has fewer values than there are columns, the missing ones become empty
            // bordered cells so the grid stays whole.
            var value = i < row.Cells.Count ? row.Cells[i] : null;
            // Only decimal values are written as numbers; the style depends on the column kind and
            // whether the row is a total. Any other value is written as text.
            if (value is decimal number)
                yield return NumberOf(number, columns[i].Kind == CellKind.Money ? (total ? TotalMoney : MoneyCell) : columns[i].Kind == CellKind.Volume ? (total ? TotalVolume : VolumeCell) : (total ? TotalNumber : NumberCell));
            else if (value is null) yield return new Cell { StyleIndex = total ? TotalText : TextCell };
            else yield return TextOf(value.ToString() ?? "", total ? TotalText : TextCell);
        }
    }
    /// <summary>
    /// Inline strings avoid a shared string table, and Preserve keeps leading and trailing spaces.
    /// </summary>
    private static Cell TextOf(string text, uint style) => new(new InlineString(new Text(text) { Space = SpaceProcessingModeValues.Preserve })) { DataType = CellValues.InlineString, StyleIndex = style };
    /// <summary>
    /// The invariant culture always writes a dot as the decimal separator, so 1234.5 is stored as
    /// "1234.5".
    /// </summary>
    private static Cell NumberOf(decimal value, uint style) => new(new CellValue(value.ToString(CultureInfo.InvariantCulture))) { DataType = CellValues.Number, StyleIndex = style };
    /// <summary>
    /// Fills 0 and 1 are the two reserved fills, fill 2 is the light gray used for headers, and
    /// font 1 is bold.
    /// </summary>
    private static Stylesheet Styles() => new(
        new NumberingFormats(new NumberingFormat { NumberFormatId = NumberFormat, FormatCode = "#,##0.##" }, new NumberingFormat { NumberFormatId = MoneyFormat, FormatCode = "#,##0.00" }, new NumberingFormat { NumberFormatId = VolumeFormat, FormatCode = "#,##0.000" }),
        new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" }), new Font(new Bold(), new FontSize { Val = 11 }, new FontName { Val = "Calibri" })),
        new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 }), new Fill(new PatternFill(new ForegroundColor { Rgb = "FFE8E8E8" }) { PatternType = PatternValues.Solid })),
        new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()), new Border(new LeftBorder { Style = BorderStyleValues.Thin }, new RightBorder { Style = BorderStyleValues.Thin }, new TopBorder { Style = BorderStyleValues.Thin }, new BottomBorder { Style = BorderStyleValues.Thin }, new DiagonalBorder())),
        new CellFormats(new CellFormat(), new CellFormat(new Alignment { WrapText = true, Vertical = VerticalAlignmentValues.Center }) { FontId = 1, FillId = 2, BorderId = 1, ApplyFont = true, ApplyFill = true, ApplyBorder = true, ApplyAlignment = true }, new CellFormat(new Alignment { WrapText = true, Vertical = VerticalAlignmentValues.Top }) { BorderId = 1, ApplyBorder = true, ApplyAlignment = true }, new CellFormat { BorderId = 1, NumberFormatId = NumberFormat, ApplyBorder = true, ApplyNumberFormat = true }, new CellFormat { BorderId = 1, NumberFormatId = MoneyFormat, ApplyBorder = true, ApplyNumberFormat = true }, new CellFormat { FontId = 1, ApplyFont = true }, new CellFormat { FontId = 1, BorderId = 1, ApplyFont = true, ApplyBorder = true }, new CellFormat { FontId = 1, BorderId = 1, NumberFormatId = NumberFormat, ApplyFont = true, ApplyBorder = true, ApplyNumberFormat = true }, new CellFormat { FontId = 1, BorderId = 1, NumberFormatId = MoneyFormat, ApplyFont = true, ApplyBorder = true, ApplyNumberFormat = true }, new CellFormat { BorderId = 1, NumberFormatId = VolumeFormat, ApplyBorder = true, ApplyNumberFormat = true }, new CellFormat { FontId = 1, BorderId = 1, NumberFormatId = VolumeFormat, ApplyFont = true, ApplyBorder = true, ApplyNumberFormat = true }));
}
