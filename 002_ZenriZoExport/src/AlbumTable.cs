/*
 * Turns a Report into album pages holding a table. Pages formats cells by column kind, then
 * measures each row by wrapping its text to the column widths. Rows taller than a page are cut
 * into line slices, and pages are filled greedily below a repeated header. TablePage redraws those
 * rows using the same Widths and HeightOf. This only matches because Album passes ContentArea of
 * the same format, which Pages measured against. The first page carries the report title; later
 * pages carry continuedTitle and are marked as continuations.
 */
using SkiaSharp;

namespace ZenriZo.Export;

/// <summary>
/// Výstup hlášení do alba jako tabulka se záhlavím sloupců, zalamováním
/// textu v buňkách a stránkováním.
/// </summary>
public static class AlbumTable {

  /// <summary>Stránky sestavy; první nese název hlášení, další název
  /// pro pokračování. Řádek vyšší než stránka se rozdělí přes více stránek.</summary>
  public static IReadOnlyList<IAlbumPage> Pages(Report report, string continuedTitle, PaperFormat format) {
    var first = report.Title;
    var columns = report.Columns;
    var area = Album.ContentArea(format);
    var widths = Widths(columns, area.Width);
    // Rows are split against the height left under the header, so each piece can fit on an
    // otherwise empty page.
    var rows = report.Rows.Select(row => Printed(row, columns)).SelectMany(row => SplitRow(row, widths, area.Height - HeightOf(columns.Select(column => column.Header).ToArray(), widths, true))).ToArray();
    var pages = new List<IAlbumPage>();
    var chunk = new List<ReportRow>();
    var used = HeightOf(columns.Select(column => column.Header).ToArray(), widths, true);
    foreach (var row in rows) {
      var height = HeightOf(row, widths);
      // A break happens only when the page already holds rows, so an oversized row still lands on
      // a page instead of being dropped. For example, with 258 mm available, 250 used and a 10 mm
      // row, 260 > 258 forces a new page.
      if (chunk.Count > 0 && used + height > area.Height) {
        pages.Add(new TablePage(pages.Count == 0 ? first : continuedTitle, pages.Count > 0, format, columns, chunk.ToArray()));
        chunk.Clear();
        used = HeightOf(columns.Select(column => column.Header).ToArray(), widths, true);
      }
      chunk.Add(row);
      used += height;
    }
    // The last chunk is always added, so an empty report still yields one page with just the
    // header.
    pages.Add(new TablePage(pages.Count == 0 ? first : continuedTitle, pages.Count > 0, format, columns, chunk.ToArray()));
    return pages;
  }

  /// <summary>Buňky řádku naformátované podle druhu svého sloupce.</summary>
  private static ReportRow Printed(ReportRow row, IReadOnlyList<ReportColumn> columns)
    => row with { Cells = row.Cells.Select((cell, i) => Report.Format(cell, i < columns.Count ? columns[i].Kind : CellKind.Text)).ToArray() };

  /// <summary>Řádek, co se do celé stránky nevejde, se rozdělí
  /// po řádcích textu na více částí.</summary>
  private static IEnumerable<ReportRow> SplitRow(ReportRow row, float[] widths, float available) {
    if (HeightOf(row, widths) <= available) {
      yield return row;
      yield break;
    }
    var heading = row.Kind == ReportRowKind.Heading;
    var inset = heading ? 1.5f : 0;
    // Lines per piece, at least one. For a normal row with 240 mm available, (240 − 2.4) / 4.2 =
    // 56.6 gives 56 lines.
    var limit = Math.Max(1, (int)Math.Floor((available - 2 * Padding - inset) / LineStep));
    // Heading rows wrap every cell across the full table width at 2.6 mm. Other rows wrap only one
    // cell per column, at their own width. Headings and totals are measured bold.
    var lines = (heading ? row.Cells : row.Cells.Take(widths.Length)).Select((cell, index) => AlbumText.Wrap((string)cell, (heading ? widths.Sum() : widths[index]) - 2 * Padding, heading ? 2.6f : TextHeight, heading || row.Kind == ReportRowKind.Total, false)).ToArray();
    // The cell with the most lines sets how many pieces there are. Every piece takes the same line
    // range from each cell. For example, 120 lines at limit 56 give pieces of 56, 56 and 8 lines,
    // and shorter cells become empty in later pieces.
    var longest = lines.DefaultIfEmpty(Array.Empty<string>()).Max(cell => cell.Count);
    for (var start = 0; start < longest; start += limit)
      yield return row with { Cells = lines.Select(cell => (object)string.Join(Environment.NewLine, cell.Skip(start).Take(limit))).ToArray() };
  }

  private static SKTextAlign AlignOf(CellKind kind) => kind switch {
    CellKind.Centred => SKTextAlign.Center,
    CellKind.Right or CellKind.Quantity or CellKind.Number => SKTextAlign.Right,
    _ => SKTextAlign.Left
  };

  /// <summary>
  /// Sizes in millimetres: glyph height, baseline-to-baseline distance, and cell padding on each
  /// side.
  /// </summary>
  private const float TextHeight = 2.2f;
  private const float LineStep = 4.2f;
  private const float Padding = 1.2f;

  private static float[] Widths(IReadOnlyList<ReportColumn> columns, float total) {
    var sum = columns.Sum(column => column.Weight);
    // Widths are proportional to weight. For example, weights 1, 2, 1 over 181 mm give 45.25, 90.5
    // and 45.25.
    return columns.Select(column => total * column.Weight / sum).ToArray();
  }

  /// <summary>Kolik místa na výšku zabere řádek s daným zalomením &amp; stavem.</summary>
  private static float HeightOf(ReportRow row, float[] widths) {
    if (row.Kind == ReportRowKind.Heading) {
      // Headings are measured from their first cell only, plus 1.5 mm beyond ordinary rows.
      var lines = AlbumText.Wrap((string)row.Cells[0], widths.Sum() - 2 * Padding, 2.6f, true, false).Count;
      return lines * LineStep + 2 * Padding + 1.5f;
    }
    return HeightOf(row.Cells.Select(cell => (string)cell).ToArray(), widths, row.Kind == ReportRowKind.Total);
  }

  private static float HeightOf(IReadOnlyList<string> cells, float[] widths, bool bold) {
    // Cells beyond the column count are ignored, and the most-wrapped cell sets the height. For
    // example, 3 lines give 3 × 4.2 + 2.4 = 15 mm.
    var lines = cells.Take(widths.Length).Select((text, i) => AlbumText.Wrap(text, widths[i] - 2 * Padding, TextHeight, bold, false).Count);
    // With no cells the row still counts as one line, 6.6 mm.
    return lines.DefaultIfEmpty(1).Max() * LineStep + 2 * Padding;
  }

  private sealed class TablePage(string title, bool isContinuation, PaperFormat format, IReadOnlyList<ReportColumn> columns, IReadOnlyList<ReportRow> rows) : IAlbumPage {
    public string Title => title;
    public bool IsContinuation => isContinuation;
    public PaperFormat Format => format;
    public string? Scale => null;

    public void Draw(SKCanvas canvas, SKRect area) {
      // Widths come from the area actually passed in, so they match Pages only while that area
      // equals ContentArea.
      var widths = AlbumTable.Widths(columns, area.Width);
      using var pen = Album.Pen(0.4f);
      using var thin = Album.Pen(0.15f);
      using var fill = new SKPaint { Color = new SKColor(0xee, 0xee, 0xee) };
      var top = area.Top;
      var headerHeight = HeightOf(columns.Select(column => column.Header).ToArray(), widths, true);
      // The grey fill goes down first so the header text and lines stay visible on it.
      canvas.DrawRect(new SKRect(area.Left, top, area.Right, top + headerHeight), fill);
      DrawCells(canvas, columns.Select(column => column.Header).ToArray(), area.Left, top, widths, true, true);
      DrawColumnLines(canvas, area.Left, top, top + headerHeight, widths, thin);
      top += headerHeight;
      canvas.DrawLine(area.Left, top, area.Right, top, pen);
      foreach (var row in rows) {
        var height = HeightOf(row, widths);
        if (row.Kind == ReportRowKind.Heading) {
          // Nadpis skupiny přes celou šířku tabulky, větším tučným písmem.
          var lines = AlbumText.Wrap((string)row.Cells[0], area.Width - 2 * Padding, 2.6f, true, false);
          var baseline = top + Padding + TextHeight + 1.3f;
          foreach (var line in lines) {
            AlbumText.Draw(canvas, line, area.Left + Padding, baseline, 2.6f, true, SKTextAlign.Left);
            baseline += LineStep;
          }
        } else {
          // A total row gets a heavier rule above it in addition to the thin rule ending the
          // previous row.
          if (row.Kind == ReportRowKind.Total) canvas.DrawLine(area.Left, top, area.Right, top, pen);
          DrawCells(canvas, row.Cells.Select(cell => (string)cell).ToArray(), area.Left, top, widths, row.Kind == ReportRowKind.Total, false);
          DrawColumnLines(canvas, area.Left, top, top + height, widths, thin);
        }
        top += height;
        canvas.DrawLine(area.Left, top, area.Right, top, thin);
      }
      // The heavier outer border is drawn last around the header and all rows, covering the thin
      // edges.
      canvas.DrawRect(new SKRect(area.Left, area.Top, area.Right, top), pen);
    }

    private static void DrawColumnLines(SKCanvas canvas, float left, float top, float bottom, float[] widths, SKPaint pen) {
      var x = left;
      // Only the inner dividers are drawn; the outer edges come from the border rectangle.
      foreach (var width in widths[..^1]) {
        x += width;
        canvas.DrawLine(x, top, x, bottom, pen);
      }
    }

    private void DrawCells(SKCanvas canvas, IReadOnlyList<string> cells, float left, float top, float[] widths, bool bold, bool header) {
      var x = left;
      for (var i = 0; i < widths.Length; i++) {
        // A row with fewer cells than columns leaves the remaining cells blank.
        var text = i < cells.Count ? cells[i] : "";
        // Header text is always centred. Body alignment follows the column kind, indexed by the
        // same position as its width.
        var align = header ? SKTextAlign.Center : AlbumTable.AlignOf(columns[i].Kind);
        var anchor = align switch {
          SKTextAlign.Center => x + widths[i] / 2,
          SKTextAlign.Right => x + widths[i] - Padding,
          _ => x + Padding
        };
        var baseline = top + Padding + TextHeight + 0.9f;
        foreach (var line in AlbumText.Wrap(text, widths[i] - 2 * Padding, TextHeight, bold, false)) {
          AlbumText.Draw(canvas, line, anchor, baseline, TextHeight, bold, align);
          baseline += LineStep;
        }
        x += widths[i];
      }
    }
  }
}
