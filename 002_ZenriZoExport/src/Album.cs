/*
 * Lays out album sheets in millimetres on a SkiaSharp canvas, either writing them all as a PDF or
 * rendering one sheet to a bitmap. Both paths scale the canvas so one drawing unit is one
 * millimetre, then hand off to DrawSheet. DrawSheet draws the frame, lets the page draw inside
 * ContentArea, and then draws the title block over the frame's bottom-right corner. WritePdf puts
 * a generated title page first, so sheet numbers and the total count include it. The margin and
 * title-block constants fix the geometry that pages see through ContentArea.
 */
using SkiaSharp;

namespace ZenriZo.Export;

/// <summary>
/// Skládá několik stran do jednoho alba, každou na její papírový formát,
/// s titulní stranou s obsahem na začátku. Které strany album obsahuje
/// a v jakém pořadí, rozhoduje volající.
/// </summary>
public static class Album {

  /// <summary>Okraj u vazby — v mm.</summary>
  public const float FilingMargin = 20;

  /// <summary>Kreslicí rámeček strany &amp; popiskový blok — v mm.</summary>
  public const float Margin = 5;
  /// <summary>
  /// Title block size in millimetres. It is anchored to the frame's bottom-right corner, and
  /// ContentArea keeps its full height clear across the whole width.
  /// </summary>
  public const float TitleBlockWidth = 185;
  public const float TitleBlockHeight = 25;

  /// <summary>
  /// PDF points per millimetre: 72 points per inch divided by 25.4 mm per inch. For example, a 210
  /// mm wide sheet becomes about 595.3 points.
  /// </summary>
  private const float PointsPerMillimetre = 2.8346457f;

  public static void WritePdf(Stream output, AlbumInfo info, AlbumTexts texts, IReadOnlyList<IAlbumPage> pages) {
    using var document = SKDocument.CreatePdf(output, new SKDocumentPdfMetadata {
      Title = info.Title,
      Author = info.Author ?? "",
      Creator = "ZenriZo"
    });
    // The title page becomes sheet 1 and the caller's pages shift by one. For example, three pages
    // give count 4 and numbers 2 to 4. The title page itself is built from the caller's list only.
    var contents = new[] { TitlePageFor(info, texts, pages) }.Concat(pages).ToArray();
    for (var i = 0; i < contents.Length; i++) {
      var format = contents[i].Format;
      // Each page supplies its own paper size, so different formats can share one PDF. The scale
      // on the next line then lets DrawSheet work in millimetres.
      using var canvas = document.BeginPage(format.Width * PointsPerMillimetre, format.Height * PointsPerMillimetre);
      canvas.Scale(PointsPerMillimetre);
      DrawSheet(canvas, contents[i], i + 1, contents.Length, info, texts);
      document.EndPage();
    }
    // Close finishes the PDF in the output stream before the document is disposed.
    document.Close();
  }

  /// <summary>Titulní strana alba s obsahem stran.</summary>
  public static IAlbumPage TitlePageFor(AlbumInfo info, AlbumTexts texts, IReadOnlyList<IAlbumPage> pages)
    => new TitlePage(info, texts, pages);

  /// <summary>Rastr jedné strany; rozlišení v obrazových pixelech na jeden milimetr strany.</summary>
  public static SKBitmap RenderPage(IAlbumPage page, int number, int count, AlbumInfo info, AlbumTexts texts, float pixelsPerMillimetre) {
    // Pixel sizes are rounded up so a fractional edge still gets a pixel. For example, 297 mm at
    // 3.3 px/mm is 980.1, giving 981 px.
    var bitmap = new SKBitmap((int)Math.Ceiling(page.Format.Width * pixelsPerMillimetre), (int)Math.Ceiling(page.Format.Height * pixelsPerMillimetre), false);
    using var canvas = new SKCanvas(bitmap);
    // Cleared to white so the raster has a paper background under the drawing.
    canvas.Clear(SKColors.White);
    canvas.Scale(pixelsPerMillimetre);
    DrawSheet(canvas, page, number, count, info, texts);
    return bitmap;
  }

  /// <summary>Plocha pro obsah uvnitř rámečku (mimo popiskový blok).</summary>
  public static SKRect ContentArea(PaperFormat format)
    => new(FilingMargin + 2, Margin + 2, format.Width - Margin - 2, format.Height - Margin - TitleBlockHeight - 2);

  private static void DrawSheet(SKCanvas canvas, IAlbumPage page, int number, int count, AlbumInfo info, AlbumTexts texts) {
    var format = page.Format;
    // Frame with a 20 mm filing margin on the left and 5 mm on the other sides. On 210×297 mm it
    // runs from (20,5) to (205,292). ContentArea then spans (22,7) to (203,265).
    var frame = new SKRect(FilingMargin, Margin, format.Width - Margin, format.Height - Margin);
    using var pen = Pen(0.5f);
    canvas.DrawRect(frame, pen);
    // The page draws before the title block, so the block's lines and text end up on top.
    page.Draw(canvas, ContentArea(format));
    DrawTitleBlock(canvas, frame, page, number, count, info, texts);
  }

  private static void DrawTitleBlock(SKCanvas canvas, SKRect frame, IAlbumPage page, int number, int count, AlbumInfo info, AlbumTexts texts) {
    // Measured back from the frame's bottom-right corner. On a 210 mm wide sheet the block's left
    // edge is 205−185 = 20, exactly the frame's left edge.
    var block = new SKRect(frame.Right - TitleBlockWidth, frame.Bottom - TitleBlockHeight, frame.Right, frame.Bottom);
    using var pen = Pen(0.5f);
    using var thin = Pen(0.25f);
    canvas.DrawRect(block, pen);
    // A 30 mm logo column exists only when logo bytes are present. Null or empty data gives width
    // 0, no divider and no image.
    var logoWidth = info.Logo is { Length: > 0 } ? 30f : 0;
    // The rightmost 70 mm holds the scale, date and sheet rows. The rest is split horizontally
    // into a project half and a sheet half.
    var boxLeft = block.Right - 70;
    canvas.DrawLine(boxLeft, block.Top, boxLeft, block.Bottom, pen);
    canvas.DrawLine(block.Left + logoWidth, block.MidY, boxLeft, block.MidY, thin);
    if (logoWidth > 0) {
      canvas.DrawLine(block.Left + logoWidth, block.Top, block.Left + logoWidth, block.Bottom, pen);
      // The logo is fitted into its column inset by 1.5 mm on every side.
      DrawLogo(canvas, info.Logo!, SKRect.Inflate(new SKRect(block.Left, block.Top, block.Left + logoWidth, block.Bottom), -1.5f, -1.5f));
    }
    var textLeft = block.Left + logoWidth + 2;
    AlbumText.Draw(canvas, texts.Project, textLeft, block.Top + 2.8f, 1.8f, false, SKTextAlign.Left, Grey);
    // Fit is given the space from the text start to 2 mm short of the row box divider.
    AlbumText.Fit(canvas, info.Title, textLeft, block.Top + 10, boxLeft - textLeft - 2, 4.5f, true, SKTextAlign.Left);
    AlbumText.Draw(canvas, texts.Sheet, textLeft, block.MidY + 2.8f, 1.8f, false, SKTextAlign.Left, Grey);
    AlbumText.Fit(canvas, page.Title, textLeft, block.MidY + 10, boxLeft - textLeft - 2, 4.5f, true, SKTextAlign.Left);
    // A missing scale is shown as an em dash. The date always uses day.month.year. SheetOf is
    // formatted with the sheet number as {0} and the count as {1}.
    var rows = new[] {
      (texts.Scale, page.Scale ?? "—"),
      (texts.Date, info.Date.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture)),
      (texts.Sheet, string.Format(System.Globalization.CultureInfo.CurrentCulture, texts.SheetOf, number, count))
    };
    // 25 mm split over three rows gives about 8.33 mm each.
    var rowHeight = TitleBlockHeight / rows.Length;
    for (var i = 0; i < rows.Length; i++) {
      var top = block.Top + i * rowHeight;
      // The first row needs no separator because the block outline already forms its top edge.
      if (i > 0) canvas.DrawLine(boxLeft, top, block.Right, top, thin);
      AlbumText.Draw(canvas, rows[i].Item1, boxLeft + 2, top + rowHeight / 2 + 1.1f, 2.6f, false, SKTextAlign.Left, Grey);
      AlbumText.Draw(canvas, rows[i].Item2, block.Right - 2, top + rowHeight / 2 + 1.3f, 3.2f, true, SKTextAlign.Right);
    }
  }

  /// <summary>Do prostoru se vejde vždy celé, zůstává v poměru stran.</summary>
  internal static void DrawLogo(SKCanvas canvas, byte[] encoded, SKRect box) {
    using var image = SKImage.FromEncodedData(encoded);
    if (image is null) return;
    // The smaller ratio keeps the whole image inside the box. For example, a 100×50 image in a
    // 27×22 box scales by min(0.27, 0.44) = 0.27, giving 27×13.5 centred vertically.
    var scale = Math.Min(box.Width / image.Width, box.Height / image.Height);
    var size = new SKSize(image.Width * scale, image.Height * scale);
    var area = SKRect.Create(box.MidX - size.Width / 2, box.MidY - size.Height / 2, size.Width, size.Height);
    canvas.DrawImage(image, area, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
  }

  /// <summary>
  /// Each call returns a new paint that the caller must dispose, hence the using declarations at
  /// call sites.
  /// </summary>
  internal static SKPaint Pen(float width) => new() {
    Color = SKColors.Black, StrokeWidth = width, Style = SKPaintStyle.Stroke, IsAntialias = true
  };

  internal static readonly SKColor Grey = new(0x55, 0x55, 0x55);
}
