/*
 * Draws two A3 landscape album pages for an electrical panel assembly onto a Skia canvas. The
 * layout page walks a band of DIN rows and numbers each cell. It finds the cell's owner by first
 * subtracting the incoming modules and then each circuit's module count in turn; any cell left
 * over is spare. The single-line page draws a horizontal incoming bus and splits the width evenly
 * among the given circuits. Under each circuit it draws a drop, a breaker box and a stack of text.
 * Both pages cut text one character at a time until it fits.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Media;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Geometry;
using ZenriZo.Export;
using SkiaSharp;
using ZenriZo.App.Resources;

namespace ZenriZo.App.Printing;

/// <summary>Схема размещения DIN-модулей на монтажной панели, по рядам.</summary>
public sealed class ElectricalPanelLayoutPage(PanelAssembly assembly, int firstRow, int rowCount, string title) : IAlbumPage
{
    /// <summary>
    /// Rows one layout page is meant to hold; Draw itself uses only firstRow and rowCount.
    /// </summary>
    public const int RowsPerPage = 8;

    public string Title { get; } = title;
    public PaperFormat Format => PaperFormat.A3Landscape;
    public string? Scale => null;
    /// <summary>
    /// Any band that starts after the first row counts as a continuation page.
    /// </summary>
    public bool IsContinuation => firstRow > 0;

    public void Draw(SKCanvas canvas, SKRect area)
    {
        using var stroke = new SKPaint { Color = SKColors.Black, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 0.3f };
        using var fill = new SKPaint { Color = SKColors.Black, IsAntialias = true };
        using var font = new SKFont(AlbumFonts.Narrow, 3f, 1f, 0f);
        // The left 24 units hold the row captions, and the rest is shared equally among modules.
        // For example, a width of 400 with 16 modules per row gives (400 - 24) / 16 = 23.5 per
        // cell.
        var cellWidth = (area.Width - 24f) / assembly.Settings.ModulesPerRow;
        // Row height is capped at 20 and shrinks so rowCount rows fit below the top margin. For
        // example, a height of 100 with 8 rows gives 88 / 8 = 11. Max keeps a zero rowCount from
        // dividing by zero.
        var rowHeight = Math.Min(20f, (area.Height - 12f) / Math.Max(1, rowCount));
        for (var row = firstRow; row < firstRow + rowCount; row++)
        {
            var top = area.Top + 10f + (row - firstRow) * rowHeight;
            canvas.DrawText($"{Strings.ElectricalDinRow} {row + 1}", area.Left, top + 6f, SKTextAlign.Left, font, fill);
            for (var column = 0; column < assembly.Settings.ModulesPerRow; column++)
            {
                var left = area.Left + 24f + column * cellWidth;
                // Module numbers run across all pages, not per page. With 12 modules per row, row
                // 2 column 3 is module 27, printed as 28.
                var module = row * assembly.Settings.ModulesPerRow + column;
                canvas.DrawRect(SKRect.Create(left, top, cellWidth, rowHeight - 2f), stroke);
                var name = NameOf(module);
                // Trailing characters are dropped until the name fits the cell less a 1-unit
                // margin each side; an emptied string ends the loop.
                while (name.Length > 0 && font.MeasureText(name) > cellWidth - 2f)
                    name = name[..^1];
                canvas.DrawText(name, left + 1f, top + 6f, SKTextAlign.Left, font, fill);
                canvas.DrawText((module + 1).ToString(CultureInfo.CurrentCulture), left + 1f, top + 11f, SKTextAlign.Left, font, fill);
            }
        }

        // With 2 incoming modules and circuits of 1 and 3 modules, index 0–1 is incoming, 2 is the
        // first circuit, 3–5 is the second, and 6 on is spare.
        string NameOf(int index)
        {
            if (index < assembly.Settings.IncomingModules)
                return Strings.ElectricalIncoming;
            index -= assembly.Settings.IncomingModules;
            foreach (var line in assembly.Circuits)
            {
                if (index < line.Modules)
                    return line.Circuit.Name;
                index -= line.Modules;
            }
            return Strings.ElectricalSpare;
        }
    }
}

/// <summary>Однолинейная схема щитка: ввод сверху, под ним группы с автоматами.</summary>
public sealed class ElectricalPanelPage(PanelAssembly assembly, IReadOnlyList<CircuitLine> circuits,
    string title, bool isContinuation = false) : IAlbumPage
{

    public string Title { get; } = title;
    public PaperFormat Format => PaperFormat.A3Landscape;
    public string? Scale => null;
    public bool IsContinuation { get; } = isContinuation;

    public void Draw(SKCanvas canvas, SKRect area)
    {
        using var stroke = new SKPaint { Color = SKColors.Black, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 0.3f };
        using var text = new SKPaint { Color = SKColors.Black, IsAntialias = true };
        using var font = new SKFont(AlbumFonts.Regular, 3.2f, 1f, 0f);
        // Each circuit gets an equal column, and Max avoids division by zero when the list is
        // empty.
        var width = area.Width / Math.Max(1, circuits.Count);
        var bus = area.Top + 22f;
        canvas.DrawLine(area.Left + 4f, bus, area.Right - 4f, bus, stroke);
        Label(Strings.ElectricalIncoming, area.Left + 4f, bus - 5f, area.Width);
        for (var index = 0; index < circuits.Count; index++)
        {
            var line = circuits[index];
            // x is the centre of this circuit's column.
            var x = area.Left + width * (index + 0.5f);
            canvas.DrawLine(x, bus, x, bus + 10f, stroke);
            canvas.DrawRect(SKRect.Create(x - 5f, bus + 10f, 10f, 14f), stroke);
            // Diagonal stroke inside the breaker box that marks it as a switch.
            canvas.DrawLine(x - 3f, bus + 19f, x + 3f, bus + 15f, stroke);
            canvas.DrawLine(x, bus + 24f, x, bus + 38f, stroke);
            Label(line.Circuit.Name, x - width / 2f + 2f, bus + 45f, width - 4f);
            Label($"{line.Circuit.BreakerAmps:0.##} A · {line.Circuit.Phases} ф.", x - width / 2f + 2f, bus + 51f, width - 4f);
            // Only a positive RCD rating gets a line; the other labels keep fixed baselines, so a
            // gap stays in its place.
            if (line.Circuit.RcdMilliamps > 0m)
                Label($"{Strings.AlbumRcdMilliamps}: {line.Circuit.RcdMilliamps:0.##}", x - width / 2f + 2f, bus + 57f, width - 4f);
            Label(line.Circuit.Cable, x - width / 2f + 2f, bus + 63f, width - 4f);
            Label(string.Create(CultureInfo.CurrentCulture, $"{line.PowerWatts:0.##} Вт · {line.CurrentAmps:0.##} А"), x - width / 2f + 2f, bus + 69f, width - 4f);
        }
        Label(string.Format(CultureInfo.CurrentCulture, Strings.ElectricalPanelAssembly,
            assembly.OccupiedModules, assembly.RequiredModules, assembly.Rows, assembly.Capacity), area.Left, area.Top + 118f, area.Width);

        // Cuts the text from the end until it fits maxWidth, then draws it left-aligned at the
        // given baseline.
        void Label(string value, float left, float baseline, float maxWidth)
        {
            var shown = value;
            while (shown.Length > 0 && font.MeasureText(shown) > maxWidth)
                shown = shown[..^1];
            canvas.DrawText(shown, left, baseline, SKTextAlign.Left, font, text);
        }
    }
}
