using SkiaSharp;
using System;
using System.Collections.Generic;

namespace ZenriZo.Export;

// Drawing and measuring text for the rasterised pages.
//
// Sizes are "cap heights" — the height of an 'H'. A text's width therefore depends on its own
// letters, so anything drawn to fill a space is measured first (Measure / Wrap) and, where room
// is suspect, Fit() rather than laid out to a fixed size.
public static class AlbumText
{
    // A cap height against its point size.
    private const float CapHeight = 0.7f;

    public static void Draw(SKCanvas canvas, string text, float x, float baseline, float height, bool bold,
        SKTextAlign align = SKTextAlign.Left, SKColor? color = null, bool narrow = false)
    {
        using var font = Font(height, bold, narrow);
        using var paint = new SKPaint { Color = color ?? SKColors.Black, IsAntialias = true };
        canvas.DrawText(text, x, baseline, align, font, paint);
    }

    // Shrink towards the width in small steps, down to a floor of CapHeight times the requested
    // height.
    public static void Fit(SKCanvas canvas, string text, float x, float baseline, float width, float height, bool bold = false,
        SKTextAlign align = SKTextAlign.Left)
    {
        // In 0.2 steps the size can end up to 0.2 below the floor.
        var size = height;
        while (size > height * CapHeight && Measure(text, size, bold) > width) size -= 0.2f;

        // A text still too wide at its floor is clipped to a trailing ellipsis.
        var shown = text;
        // This stops at one character even if that character is still too wide.
        while (shown.Length > 1 && Measure(shown, size, bold) > width)
            shown = shown[..^2] + "…";
        Draw(canvas, shown, x, baseline, size, bold, align);
    }

    public static float Measure(string text, float height, bool bold = false, bool narrow = false)
    {
        using var font = Font(height, bold, narrow);
        return font.MeasureText(text);
    }

    // Greedy wrap to a measured width. A single word wider than the space is broken at glyph
    // boundaries rather than let it spill over the next element. Every explicit newline
    // survives, as does a blank one.
    public static IReadOnlyList<string> Wrap(string text, float width, float height, bool bold = false, bool narrow = false)
    {
        var lines = new List<string>();
        // CRLF is replaced first so it counts as one break, not two.
        foreach (var paragraph in text.Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'))
        {
            var line = "";
            foreach (var word in paragraph.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var chunk = word;
                var candidate = line.Length == 0 ? chunk : $"{line} {chunk}";
                // A line is flushed only when it already holds words, so an overlong first word
                // never leaves an empty line behind.
                if (line.Length > 0 && Measure(candidate, height, bold, narrow) > width)
                {
                    lines.Add(line);
                    line = "";
                }
                while (chunk.Length > 1 && Measure(chunk, height, bold, narrow) > width)
                {
                    var fits = 1;
                    for (int hi = chunk.Length; fits < hi;)
                    {
                        // Rounding mid up makes each step shrink the range, and fits never drops
                        // below 1, so every pass removes at least one character.
                        var mid = (fits + hi + 1) / 2;
                        if (Measure(chunk[..mid], height, bold, narrow) <= width) fits = mid; else hi = mid - 1;
                    }
                    // a surrogate pair is never split across a break
                    if (fits < chunk.Length && char.IsHighSurrogate(chunk[fits - 1])) fits = fits == 1 ? 2 : fits - 1;
                    lines.Add(chunk[..fits]);
                    chunk = chunk[fits..];
                }
                // A broken word always starts on an empty line, and its last piece begins the next
                // line.
                line = line.Length == 0 ? chunk : $"{line} {chunk}";
            }
            // An empty paragraph adds an empty string here, which keeps blank lines.
            lines.Add(line);
        }
        return lines;
    }

    private static SKFont Font(float height, bool bold, bool narrow)
    {
        var typeface = narrow ? (bold ? AlbumFonts.NarrowBold : AlbumFonts.Narrow)
            : (bold ? AlbumFonts.Bold : AlbumFonts.Regular);
        // Point size is the cap height divided by 0.7, so a cap height of 7 gives a 10-point font.
        return new SKFont(typeface, height / CapHeight) { Subpixel = true };
    }
}
