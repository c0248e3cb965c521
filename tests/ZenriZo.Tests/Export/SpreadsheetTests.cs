/*
 * Writes a one-sheet workbook from a report and reopens it with the Open XML SDK. It checks the
 * sheet name and each row's cell text. Number cells are read from their cell value and all other
 * cells from their inline string.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;
using ZenriZo.Export;

namespace ZenriZo.Tests.Export;

public sealed class SpreadsheetTests
{
    [Fact]
    public void WorkbookReadsBackWithTheSameCells()
    {
        var report = new Report("Estimate: floor/1", [new ReportColumn("Work", 3), new ReportColumn("Cost", 1, CellKind.Money)],
            [ReportRow.Heading("Kitchen"), new ReportRow(["Tiling", 1234.5m]), new ReportRow(["Total", 1234.5m], ReportRowKind.Total)]);

        using var output = new MemoryStream();
        Spreadsheet.Write(output, [report]);
        // The stream has to be rewound before the SDK can open what was just written.
        output.Position = 0;
        using var document = SpreadsheetDocument.Open(output, false);
        var workbook = document.WorkbookPart!;
        var sheet = workbook.Workbook.Descendants<Sheet>().Single();
        var cells = ((WorksheetPart)workbook.GetPartById(sheet.Id!)).Worksheet.Descendants<Row>()
            .Select(row => row.Elements<Cell>().Select(cell => cell.DataType?.Value == CellValues.Number ? cell.CellValue!.Text : cell.InlineString?.InnerText ?? "").ToArray())
            .ToArray();

        // The colon and the slash are dropped from the sheet name, since spreadsheet sheet names
        // may not contain them.
        Assert.Equal("Estimate floor1", sheet.Name!.Value);
        // The heading row has a single cell, and money is written as a plain number in invariant
        // form, 1234.5.
        Assert.Equal([["Work", "Cost"], ["Kitchen"], ["Tiling", "1234.5"], ["Total", "1234.5"]], cells);
    }
}
