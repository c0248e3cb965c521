/*
 * Splits a floor plan into a grid of A4 sheets with overlapping edges, and adds two other album
 * pages: a Gantt chart of renovation tasks and one journal photo per sheet. Pages builds the plan
 * scene once, picks the sheet orientation that needs fewer sheets, and creates one TilePage per
 * grid cell in row-major order. Every TilePage shares that builder's scene and draws only its own
 * slice. Each tile also draws a small grid map that highlights the tile's position in the whole
 * plan.
 */
using System.Globalization;
using Avalonia.Platform.Storage;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Export;
using SkiaSharp;

namespace ZenriZo.App.Printing;

/// <summary>
/// Rozloží stavební výkres na více papírů, když se nevejde na jeden.
/// Každý papír nese malou mapu svého místa v celém výkresu.
/// </summary>
public static class PlanTilePages
{
    /// <summary>Překryv sousedních papírů na ploše papíru.</summary>
    public const float Overlap = 10;
    /// <summary>Šířka pásu pro mapu místa na okraji papíru.</summary>
    private const float MapSize = 24;

    public static IReadOnlyList<IAlbumPage> Pages(Project project, Floor floor,
        SheetKind sheet, string title, int scale) => Pages(project, floor,
        SheetPresentation.For(sheet, false), title, scale);

    public static IReadOnlyList<IAlbumPage> Pages(Project project, Floor floor,
        SheetPresentation presentation, string title, int scale)
    {
        var builder = new PlanSceneBuilder();
        // The settings are copied with DrawingScale set to the requested scale, so the scene is
        // built for the printed scale and not the on-screen one.
        builder.Show(floor.Active, presentation, floor.CeilingHeight,
            project.Settings with { DrawingScale = scale }, CatalogFile.Of(project),
            FixtureCatalog.Of(project));
        // Only journal entries for this floor and its active variant are drawn on the plan.
        builder.ShowJournal(project.Control.Journal.Where(entry => entry.Floor
            == floor.Id && entry.Variant == floor.ActiveVariant), scale);
        builder.CadReference.Show(floor.CadReference);
        var plan = builder.Scene.Bounds;
        // Dividing the scene bounds by the scale gives the plan size on paper. For example, 20000
        // plan units at 1:100 give 200 paper units.
        var width = (float)(plan.Width / scale);
        var height = (float)(plan.Height / scale);
        var planOrientation = width >= height ? PaperOrientation.Landscape : PaperOrientation.Portrait;
        // Both A4 orientations are tried. The one with fewer sheets wins. On a tie, false sorts
        // before true, so the orientation matching the plan's own aspect comes first.
        var layout = new[] { PaperOrientation.Portrait, PaperOrientation.Landscape }
            .Select(orientation => Layout(new PaperFormat(PaperSize.A4, orientation), width, height))
            .OrderBy(candidate => candidate.Columns * candidate.Rows)
            // Při stejném počtu papírů má přednost orientace výkresu.
            .ThenBy(candidate => candidate.Format.Orientation != planOrientation)
            .First();
        var pieceCount = layout.Columns * layout.Rows;
        var result = new List<IAlbumPage>();
        for (var row = 0; row < layout.Rows; row++)
            for (var column = 0; column < layout.Columns; column++)
            {
                // Numbering runs row by row from 1. Every sheet after the first is marked as a
                // continuation.
                var sheetIndex = result.Count + 1;
                var subject = string.Format(CultureInfo.CurrentCulture, Strings.AlbumTile,
                    title, sheetIndex, pieceCount);
                result.Add(new TilePage(builder, plan, scale, layout, column, row,
                    subject, sheetIndex > 1));
            }
        return result;
    }

    /// <summary>
    /// Spočítá počet sloupců a řádků papírů pro daný formát podle využitelné
    /// plochy papíru bez pásu mapy.
    /// </summary>
    private static TileLayout Layout(PaperFormat format, float planWidth, float planHeight)
    {
        // Only the content width loses the map strip. The map sits to the right of the tile, so
        // the full content height stays available.
        var area = Album.ContentArea(format);
        var pieceWidth = area.Width - MapSize;
        var pieceHeight = area.Height;
        // Each extra sheet adds pieceWidth minus Overlap of new coverage. For example, a plan 400
        // wide with pieceWidth 170 gives ceil(390 / 160) = 3 columns. Those columns cover 0–170,
        // 160–330 and 320–490. Math.Max keeps at least one sheet when the plan is no larger than
        // the overlap.
        var columns = Math.Max(1, (int)Math.Ceiling(
            (planWidth - Overlap) / (pieceWidth - Overlap)));
        var rows = Math.Max(1, (int)Math.Ceiling(
            (planHeight - Overlap) / (pieceHeight - Overlap)));
        return new(format, pieceWidth, pieceHeight, columns, rows);
    }

    /// <summary>Popis rozdělení celého výkresu na papíry.</summary>
    private sealed record TileLayout(PaperFormat Format, float PieceWidth, float PieceHeight,
        int Columns, int Rows);

    /// <summary>
    /// Jediný papír. Výkres se postaví jednou a každý papír z něj
    /// vykreslí jen svůj výřez, ne celý znovu.
    /// </summary>
    private sealed class TilePage(PlanSceneBuilder builder, Aabb plan, int scale,
        TileLayout layout, int column, int row, string title, bool isContinuation) : IAlbumPage
    {
        /// <summary>
        /// Sheets of one plan share the builder, plan bounds and layout, and differ only in column,
        /// row, title and continuation flag.
        /// </summary>
        public string Title { get; } = title;
        public PaperFormat Format => layout.Format;
        public string Scale => string.Create(CultureInfo.InvariantCulture, $"1:{scale}");
        public bool IsContinuation { get; } = isContinuation;

        public void Draw(SKCanvas canvas, SKRect area)
        {
            // Z plochy papíru se vynechá pás mapy místa vpravo nahoře.
            var piece = SKRect.Create(area.Left, area.Top, layout.PieceWidth, layout.PieceHeight);
            // The steps are in plan units. Each slice is PieceWidth × scale wide but starts only
            // (PieceWidth − Overlap) × scale after its neighbour, so adjacent slices share Overlap
            // × scale of the plan. The last row or column may extend past the plan bounds.
            var stepX = (layout.PieceWidth - Overlap) * scale;
            var stepY = (layout.PieceHeight - Overlap) * scale;
            // The slice's origin is the plan's minimum corner moved by this tile's column and row
            // steps.
            var slice = new Aabb(plan.MinX + column * stepX, plan.MinY + row * stepY,
                plan.MinX + column * stepX + layout.PieceWidth * scale,
                plan.MinY + row * stepY + layout.PieceHeight * scale);
            // Výřez výkresu se vykreslí v měřítku na plochu papíru.
            CanvasExport.RenderToPaper(canvas, builder.Scene, slice, piece, scale);
            // The dashed line marks where the neighbouring sheet's content begins.
            using var overlap = new SKPaint
            {
                Color = new(31, 95, 180), StrokeWidth = 0.2f, Style = SKPaintStyle.Stroke,
                PathEffect = SKPathEffect.CreateDash([2f, 1.5f], 0), IsAntialias = true
            };
            // Čárkovaně se vyznačí pás překryvu se sousedním papírem.
            if (column < layout.Columns - 1)
                canvas.DrawLine(piece.Right - Overlap,
                    piece.Top, piece.Right - Overlap, piece.Bottom, overlap);
            // The right and bottom overlap lines are drawn only when a neighbouring tile exists.
            // Tiles in the last column or row get none.
            if (row < layout.Rows - 1)
                canvas.DrawLine(piece.Left, piece.Bottom - Overlap,
                    piece.Right, piece.Bottom - Overlap, overlap);
            using var frame = Pen(0.2f);
            canvas.DrawRect(piece, frame);
            // The map box starts 3 units right of the tile and is MapSize − 3 tall. Its width is
            // what remains of the content area after PieceWidth and the 3-unit gap.
            DrawMap(canvas, new(piece.Right + 3, area.Top, area.Right,
                area.Top + MapSize - 3));
        }

        /// <summary>Mapa s vyznačenou polohou tohoto papíru v celém výkresu.</summary>
        private void DrawMap(SKCanvas canvas, SKRect box)
        {
            // Taking the smaller cell dimension keeps the cells square and the whole grid inside
            // the box. For example, 3 columns and 2 rows in a 21 × 21 box give cells of 7.
            var cell = Math.Min(box.Width / layout.Columns, box.Height / layout.Rows);
            using var rule = Pen(0.15f);
            using var mark = new SKPaint { Color = new(31, 95, 180) };
            for (var mapRow = 0; mapRow < layout.Rows; mapRow++)
                for (var mapColumn = 0; mapColumn < layout.Columns; mapColumn++)
                {
                    var cellBox = SKRect.Create(box.Left + mapColumn * cell,
                        box.Top + mapRow * cell, cell, cell);
                    // The current cell is filled before its outline is drawn, so the outline stays
                    // visible on top of the fill.
                    if (mapRow == row && mapColumn == column)
                        canvas.DrawRect(cellBox, mark);
                    canvas.DrawRect(cellBox, rule);
                }
            // The row and column in the caption are 1-based. The caption sits 4 units below the
            // last grid row.
            var text = string.Format(CultureInfo.CurrentCulture, Strings.AlbumTilePlace,
                row + 1, column + 1);
            AlbumText.Draw(canvas, text, box.Left, box.Top + layout.Rows * cell + 4,
                2, false);
        }

        private static SKPaint Pen(float width) => new()
        { Color = SKColors.Black, StrokeWidth = width, Style = SKPaintStyle.Stroke,
            IsAntialias = true };
    }
}

/// <summary>List s Ganttovým diagramem úkolů rekonstrukce.</summary>
public sealed class RenovationGanttPage(
    IReadOnlyList<RenovationTask> tasks, string title) : IAlbumPage
{
    public string Title { get; } = title;
    public PaperFormat Format => PaperFormat.A3Landscape;
    public string? Scale => null;

    /// <summary>
    /// Draws a task-name column on the left and a shared time axis on the right, from the earliest
    /// task start to the latest ready date.
    /// </summary>
    public void Draw(SKCanvas canvas, SKRect area)
    {
        // With no tasks, the page is left blank and Min and Max are never called on an empty list.
        if (tasks.Count == 0) return;
        var from = tasks.Min(task => task.Start);
        var to = tasks.Max(task => task.Ready);
        var left = area.Left + 78;
        var width = area.Right - left;
        // At least one day is used so that tasks all on the same day do not divide by zero.
        var days = Math.Max(1, to.DayNumber - from.DayNumber);
        AlbumText.Fit(canvas, Strings.ControlGantt, area.Left, area.Top + 4,
            area.Width, 2.5f, false, SKTextAlign.Left);
        AlbumText.Draw(canvas, RenovationControlViewModel.FormatDate(from), left,
            area.Top + 10, 2.5f, false, SKTextAlign.Left);
        AlbumText.Draw(canvas, RenovationControlViewModel.FormatDate(to), area.Right,
            area.Top + 10, 2.5f, false, SKTextAlign.Right);
        using var effective = new SKPaint { Color = SKColors.SteelBlue, IsAntialias = true };
        using var pause = new SKPaint { Color = SKColors.LightGray, IsAntialias = true };
        for (var index = 0; index < tasks.Count; index++)
        {
            var task = tasks[index];
            // Rows are 8 units apart, starting 17 units below the top, under the title and the
            // date labels.
            var y = area.Top + 17 + index * 8;
            AlbumText.Fit(canvas, task.Name, area.Left, y + 3, 73, 2.5f, false,
                SKTextAlign.Left);
            // Position is proportional to days since the start. For example, with 10 days over a
            // width of 300, a task starting on day 2 begins 60 units right of the name column.
            var start = left + width * (task.Start.DayNumber - from.DayNumber) / days;
            var effectiveWidth = width * task.Days / days;
            var pauseWidth = width * task.PauseDays / days;
            // Working days are drawn as a blue bar at least 0.2 wide, so zero-length tasks still
            // show. Pause days follow it as a grey bar.
            canvas.DrawRect(start, y, Math.Max(0.2f, effectiveWidth), 4, effective);
            if (task.PauseDays > 0) canvas.DrawRect(start + effectiveWidth,
                y, pauseWidth, 4, pause);
        }
    }
}

/// <summary>Jeden záznam deníku s jeho fotografií na vlastním papíře.</summary>
public sealed class RenovationPhotoPage(Project project,
    RenovationJournal entry, System.Collections.Immutable.ImmutableArray<byte> encoded,
    int index) : IAlbumPage
{
    public string Title => $"{Strings.ControlJournal} · {entry.Name} · {index}";
    public PaperFormat Format => PaperFormat.A4Portrait;
    public string? Scale => null;

    public void Draw(SKCanvas canvas, SKRect area)
    {
        // Date, worker and location are wrapped to the page width and capped at 8 lines. The photo
        // fills the space below them.
        var lines = AlbumText.Wrap($"{entry.Date:yyyy-MM-dd} · {entry.Worker} · "
            + RenovationReports.Location(project, entry),
            area.Width, 2.5f, false).Take(8).ToArray();
        for (var index = 0; index < lines.Length; index++)
            AlbumText.Draw(canvas, lines[index], area.Left, area.Top + (index + 1) * 4.5f,
                2.5f, false);
        var photo = new SKRect(area.Left, area.Top + (lines.Length + 1) * 4.5f,
            area.Right, area.Bottom);
        try
        {
            // Oversized data is rejected before it is copied into Skia.
            if (encoded.Length > 8 * 1024 * 1024)
                throw new InvalidDataException("Journal photo exceeds the printing limit.");
            using var data = SKData.CreateCopy(encoded.AsSpan());
            // The codec reads only the image header, so dimensions above 16 million pixels are
            // rejected before the full image is decoded.
            using var codec = SKCodec.Create(data);
            if (codec == null || codec.Info.Width <= 0 || codec.Info.Height <= 0
                || (long)codec.Info.Width * codec.Info.Height
                    > 16_000_000L)
                throw new InvalidDataException("Journal photo dimensions are invalid.");
            using var image = SKImage.FromEncodedData(data)
                ?? throw new InvalidDataException("Journal photo cannot be decoded.");
            // Using the smaller ratio fits the whole photo inside the box while keeping its aspect
            // ratio, and the image is then centred.
            var scale = Math.Min(photo.Width / image.Width,
                photo.Height / image.Height);
            var width = image.Width * scale;
            var height = image.Height * scale;
            canvas.DrawImage(image,
                SKRect.Create(photo.MidX - width / 2, photo.MidY - height / 2, width, height));
        }
        catch (Exception exception)
        {
            // Porucha jedné fotky nesmí zahodit celý sešit do PDF.
            AppLog.Error(exception, "Cannot print journal photo");
            // A failed photo is logged and replaced by a message in the photo area, so the rest of
            // the page still prints.
            AlbumText.Fit(canvas, Strings.ControlImageFailed, photo.Left, photo.Top + 5,
                photo.Width, 2.5f, false, SKTextAlign.Left);
        }
    }
}
