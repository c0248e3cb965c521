/*
 * Paginates a 51-row report into album pages and writes them to PDF. It then checks the raw PDF
 * text for the page count and for an embedded font, without parsing the file.
 */
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using ZenriZo.Export;

namespace ZenriZo.Tests.Export;

public sealed class AlbumTests
{
    [Fact]
    public void PdfHoldsTitlePageAndTablePagesInEmbeddedPtSans()
    {
        var rows = Enumerable.Range(1, 50).Select(i => new ReportRow([$"Room {i}", 12.5m + i])).Prepend(ReportRow.Heading("Floor 1")).ToArray();
        var report = new Report("Rooms", [new ReportColumn("Room", 3), new ReportColumn("Area", 1, CellKind.Number)], rows);
        // Fifty rooms and one heading do not fit on one A4 page, so a continuation page titled
        // "Rooms (continued)" follows.
        var pages = AlbumTable.Pages(report, "Rooms (continued)", PaperFormat.A4Portrait);
        var info = new AlbumInfo("Flat 12", "Renovation", "Author", new DateOnly(2025, 3, 1), null);
        var texts = new AlbumTexts("Project", "Sheet", "Scale", "Date", "{0} of {1}", "Contents", "Author");

        using var output = new MemoryStream();
        Album.WritePdf(output, info, texts, pages);
        // Latin1 maps every byte to one character, so the binary PDF can be searched with regular
        // expressions.
        var pdf = Encoding.Latin1.GetString(output.ToArray());

        Assert.Equal(2, pages.Count);
        Assert.True(pages[1].IsContinuation);
        // A title page plus two table pages makes three pages. The \b keeps /Type /Pages nodes
        // from being counted.
        Assert.Equal(3, Regex.Count(pdf, @"/Type\s*/Page\b"));
        var fonts = Regex.Matches(pdf, @"/BaseFont\s*/([^\s/>]+)").Select(match => match.Groups[1].Value).Distinct().ToArray();
        Assert.NotEmpty(fonts);
        Assert.All(fonts, font => Assert.Contains("PTSans", font));
        // In PDF, /FontFile2 marks an embedded TrueType font program.
        Assert.Contains("/FontFile2", pdf);
    }
}
