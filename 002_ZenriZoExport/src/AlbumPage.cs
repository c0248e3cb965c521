using SkiaSharp;

namespace ZenriZo.Export;

/// <summary>One page of an album, drawn in millimetres into the content area of its sheet.</summary>
public interface IAlbumPage
{
    string Title { get; }
    PaperFormat Format { get; }

    /// <summary>The scale printed in the title block, or null for a page without one.</summary>
    string? Scale { get; }

    /// <summary>A page carrying on the one before it; the contents list leaves it out.</summary>
    bool IsContinuation => false;

    void Draw(SKCanvas canvas, SKRect area);
}

/// <summary>What the title page and every title block say about the album.</summary>
public sealed record AlbumInfo(string Title, string? Subtitle, string? Author, DateOnly Date, byte[]? Logo);

/// <summary>The captions of the title page and title blocks, in the interface language.</summary>
public sealed record AlbumTexts(string Project, string Sheet, string Scale, string Date, string SheetOf, string Contents, string Author);
