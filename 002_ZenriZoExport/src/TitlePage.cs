/*
 * Draws the album's opening A4 portrait page: an optional logo, the wrapped title, an optional
 * subtitle and author, then a contents list of the other pages. A running y cursor moves down the
 * area as each block is drawn. The contents list stops once it nears the bottom, so a long list is
 * cut short rather than overflowing.
 */
using SkiaSharp;

namespace ZenriZo.Export;

/// <summary>The album's opening page: logo, title and a contents list.</summary>
internal sealed class TitlePage : IAlbumPage
{
    private readonly AlbumInfo info;
    private readonly AlbumTexts texts;
    /// <summary>
    /// The pages listed in the contents, in an order that sets the page numbers printed beside
    /// them.
    /// </summary>
    private readonly IReadOnlyList<IAlbumPage> pages;

    public TitlePage(AlbumInfo info, AlbumTexts texts, IReadOnlyList<IAlbumPage> pages)
    { this.info = info; this.texts = texts; this.pages = pages; }

    public string Title => this.texts.Contents;
    public PaperFormat Format => PaperFormat.A4Portrait;
    public string? Scale => null;

    public void Draw(SKCanvas canvas, SKRect area)
    {
        var y = area.Top + 30f;
        var logo = this.info.Logo;
        if (logo is { Length: > 0 })
        { Album.DrawLogo(canvas, logo, new SKRect(area.MidX - 30f, area.Top + 10f, area.MidX + 30f, area.Top + 40f)); y = area.Top + 60f; }

        foreach (var line in AlbumText.Wrap(this.info.Title, area.Width - 20f, 9f, true, false))
        { AlbumText.Draw(canvas, line, area.MidX, y, 9f, true, SKTextAlign.Center); y += 13f; }
        var subtitle = this.info.Subtitle;
        if (subtitle is { Length: > 0 })
            foreach (var line in AlbumText.Wrap(subtitle, area.Width - 20f, 4.5f, false, false))
            { AlbumText.Draw(canvas, line, area.MidX, y, 4.5f, false, SKTextAlign.Center, Album.Grey); y += 7f; }
        var author = this.info.Author;
        if (author is { Length: > 0 })
        { y += 4f; AlbumText.Draw(canvas, $"{this.texts.Author}: {author}", area.MidX, y, 3.5f, false, SKTextAlign.Center, Album.Grey); }
        // The contents start no higher than 120 below the top, however short the heading block is.
        y = Math.Max(y + 25f, area.Top + 120f);

        AlbumText.Draw(canvas, this.texts.Contents, area.Left + 10f, y, 4.5f, true, SKTextAlign.Left);
        y += 9f;
        using var rule = new SKPaint { Color = SKColors.Gray, StrokeWidth = 0.15f, PathEffect = SKPathEffect.CreateDash(new[] { 0.6f, 1.2f }, 0), IsAntialias = true };
        for (var i = 0; i < this.pages.Count && y < area.Bottom - 5f; i++)
        {
            // Continuation pages are skipped but still counted by i, so later entries keep their
            // true page numbers.
            if (this.pages[i].IsContinuation)
            {
                continue;
            }

            // Numbering starts at 2 for pages[0], leaving 1 for this page; for example, i = 3
            // prints 5.
            var number = (i + 2).ToString(System.Globalization.CultureInfo.CurrentCulture);
            AlbumText.Fit(canvas, this.pages[i].Title, area.Left + 10f, y, area.Width - 40f, 3.5f);
            // A dotted leader runs from just after the title to just short of the right-aligned
            // number.
            canvas.DrawLine(area.Left + 10f + AlbumText.Measure(this.pages[i].Title, 3.5f) + 2f, y, area.Right - 14f, y, rule);
            AlbumText.Draw(canvas, number, area.Right - 10f, y, 3.5f, false, SKTextAlign.Right);
            y += 7f;
        }
    }
}
