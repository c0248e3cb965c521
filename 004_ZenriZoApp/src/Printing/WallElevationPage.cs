/*
 * Prints one wall face as an A3 landscape elevation. The constructor gathers everything Draw
 * needs: finish tile layouts, rough work zones on the same wall and side, fixtures near the face
 * and the room's ceiling finish layout. It also picks the print scale. Draw maps face coordinates,
 * with distance along the wall as X and height as Y, onto the page. It paints fills and outlines,
 * marks fixtures, then writes a legend column of ceiling heights, finish areas and zone areas.
 */
using System.Collections.Immutable;
using System.Globalization;
using NetTopologySuite.Geometries;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;
using SkiaSharp;

namespace ZenriZo.App.Printing;

/// <summary>
/// Развёртка ОДНОЙ стены. Показывает её фактическую ВЫСОТУ (а не
/// проекцию плана), проёмы, отделку с геометрией плитки и резки,
/// черновые зоны на этой стороне и приборы рядом со стеной. Разворот
/// идёт по сквозной длине <see cref="WallPath"/>.
/// </summary>
public sealed class WallElevationPage : IAlbumPage
{
    private readonly WallElevation elevation;
    private readonly Catalog catalog;
    private readonly FixtureCatalog fixtures;
    private readonly Fixture[] nearWall;
    private readonly double height;
    private readonly double width;
    private readonly WallPath path;
    private readonly SurfaceLayout[] coverings;
    private readonly ResolvedWorkZone[] roughZones;
    private readonly CeilingFinishLayout ceiling;

    public WallElevationPage(Project project, Floor floor, Room room, DetectedRoom outline,
                             WallElevation elevation, int number)
    {
        this.elevation = elevation;
        catalog = CatalogFile.Of(project);
        ceiling = CeilingFinishLayout.OfRoom(floor.Active, room, outline, floor.CeilingHeight, catalog);
        fixtures = FixtureCatalog.Of(project);
        Title = $"{Strings.AlbumWallElevations} · {floor.Name} · "
              + $"{RoomPropertiesViewModel.DisplayName(room)} · {number}";
        width = elevation.Face.Length.ToDouble();
        path = floor.Active.Walls.PathOf(elevation.Wall.Id);
        // One SurfaceLayout per tile region of this face; Draw only outlines their pieces.
        coverings = [.. WallFinishLayout.TileRegions(elevation, catalog).Select(region =>
            SurfaceLayout.Of(region.Surface, region.Settings, room.Id))];
        // Черновые зоны на этой стороне стены.
        roughZones = [.. RoughLayout.Of(floor.Active, room, outline, floor.CeilingHeight, catalog).Zones
            .Where(zone => zone.Zone.Surface == FinishSurface.Walls
                && zone.Wall?.Wall.Id == elevation.Wall.Id
                && zone.Wall.Face.Side == elevation.Face.Side)];
        // A sloped face differs at each end, and the taller end sets the page height: 2700 at the
        // start and 3000 at the end gives 3000.
        height = Math.Max(elevation.Face.Height.ToDouble(), elevation.Face.EndHeight.ToDouble());
        Vec2 direction = (elevation.Face.End - elevation.Face.Start).Normalized();
        // A fixture counts if it lies inside the room outline and is close enough to the wall. For
        // a straight wall the distance is perpendicular to the face line; for an arc it is the
        // distance to the path. The limit is half the fixture's larger plan size plus 600, so an
        // 800 by 400 fixture counts up to 1000 away.
        nearWall = [.. floor.Active.Fixtures.Values.Where(fixture =>
            outline.Contains(fixture.Position.ToVec2())
            && ((path.IsArc
                ? path.DistanceTo(fixture.Position.ToVec2())
                : Math.Abs(Vec2.Cross(fixture.Position.ToVec2() - elevation.Face.Start, direction)))
                <= Math.Max(fixture.Width.ToDouble(), fixture.Depth.ToDouble()) / 2 + 600))];

        // Takes the first standard denominator whose scaled size leaves 70 spare across and 28
        // down; a 5000-wide face in a 400-wide area needs 5000/d ≤ 330. If none fits, the last
        // scale is used.
        var area = Album.ContentArea(Format);
        ScaleDenominator = PlanAlbumPage.StandardScales
            .FirstOrDefault(scale => width / scale <= area.Width - 70
                && height / scale <= area.Height - 28, PlanAlbumPage.StandardScales[^1]);
    }

    public string Title { get; }

    public PaperFormat Format => PaperFormat.A3Landscape;

    public int ScaleDenominator { get; }

    public string Scale => string.Create(CultureInfo.InvariantCulture, $"1:{ScaleDenominator}");

    public void Draw(SKCanvas canvas, SKRect area)
    {
        // The white paint is recoloured for each fill below.
        using var line = new SKPaint { Color = SKColors.Black, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 0.25f };
        using var white = new SKPaint { Color = SKColors.White, IsAntialias = true };
        using var text = new SKPaint { Color = SKColors.Black, IsAntialias = true };
        using var font = new SKFont(AlbumFonts.Regular, 3.2f);
        // The page baseline for height zero sits 8 below the area top plus the scaled height, so
        // the tallest end lands 8 below the top.
        float left = area.Left + 8, bottom = area.Top + 8 + (float)(height / ScaleDenominator);
        // A Left side face is mirrored horizontally: with width 4000, X of 1000 is drawn 3000 in
        // from the left. Y is flipped because page Y grows downward.
        SKPoint Screen(Coordinate coordinate) => new(
            left + (float)((elevation.Face.Side == WallSide.Left ? width - coordinate.X : coordinate.X)
                / ScaleDenominator),
            bottom - (float)(coordinate.Y / ScaleDenominator));

        // Fills go first so tile pieces, zones, the wall outline and openings drawn later stay
        // visible on top.
        foreach (var region in elevation.Finishes)
        {
            // If the finish or its colour is missing, or the colour will not parse, the fill falls
            // back to white.
            white.Color = SKColor.TryParse(catalog.Finish(region.Finish)?.Color, out var color) ? color : SKColors.White;
            using var shape = region.Shape.PathOf(Screen);
            canvas.DrawPath(shape, white);
            canvas.DrawPath(shape, line);
        }

        foreach (var surface in coverings)
            foreach (var piece in surface.Pieces)
            {
                using var shape = piece.Shape.PathOf(Screen);
                canvas.DrawPath(shape, line);
            }

        // Черновые зоны этой стороны стены, слегка затенённые цветом вида
        // зоны и обведённые тем же цветом.
        foreach (var resolved in roughZones)
        {
            using var shape = resolved.Shape.PathOf(Screen);
            var color = WorkZoneItem.ColorOf(resolved.Zone.Kind);
            white.Color = color.WithAlpha(45);
            canvas.DrawPath(shape, white);
            using var outline = new SKPaint { Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = 0.3f, IsAntialias = true };
            canvas.DrawPath(shape, outline);
        }

        using (var shape = elevation.Surface.PathOf(Screen))
            canvas.DrawPath(shape, line);

        foreach (var opening in elevation.Openings)
        {
            using var shape = opening.PathOf(Screen);
            // This reset is needed because the zone loop left the shared paint at a translucent
            // zone colour.
            white.Color = SKColors.White;
            canvas.DrawPath(shape, white);
            canvas.DrawPath(shape, line);
            var envelope = opening.EnvelopeInternal;
            // Two diagonals across the opening's bounding box mark it as a hole in the wall.
            canvas.DrawLine(Screen(new(envelope.MinX, envelope.MinY)), Screen(new(envelope.MaxX, envelope.MaxY)), line);
            canvas.DrawLine(Screen(new(envelope.MinX, envelope.MaxY)), Screen(new(envelope.MaxX, envelope.MinY)), line);
        }

        // Приборы у этой стены в той же развёртке, что проёмы и отделка,
        // тёмно-серым контуром.
        var along = (elevation.Face.End - elevation.Face.Start).Normalized();
        // On an arc, the projected path distance is rescaled from path length to face width; on a
        // straight wall it is the dot product along the face direction.
        double Across(Vec2 point) => path.IsArc
            ? path.Project(point) * width / path.Length
            : Vec2.Dot(point - elevation.Face.Start, along);
        using var dashed = new SKPaint { Color = SKColors.DimGray, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 0.2f };
        foreach (var fixture in nearWall)
        {
            var type = fixtures.Type(fixture.Type);
            double across = Across(fixture.Position.ToVec2());
            double[] onWall = [.. fixture.Corners(type).Select(Across)];

            double lift = fixture.Elevation.ToDouble();
            // Only lighting with elevation exactly zero is lifted. It takes the height of the
            // first ceiling region covering its point, or the page height if no region covers it.
            if (type is { Discipline: FixtureDiscipline.Lighting } && lift == 0)
            {
                // Без заданной отметки прибор поднимается к потолку
                // помещения в своей точке.
                var position = fixture.Position.ToVec2();
                var ceilingRegion = ceiling.Regions.FirstOrDefault(region
                    => region.Shape.Covers(new GeometryFactory().CreatePoint(new Coordinate(position.X, position.Y))));
                lift = ceilingRegion is null ? height : ceilingRegion.Height.ToDouble();
            }

            // Electrical and lighting fixtures are drawn as a small labelled circle at their
            // centre. They are skipped if the centre falls outside 0 to width or sits above the
            // page height.
            if (type?.Discipline is FixtureDiscipline.Electrics or FixtureDiscipline.Lighting)
            {
                if (across >= 0 && across <= width && lift <= height)
                {
                    var anchor = Screen(new(across, lift));
                    canvas.DrawCircle(anchor, 1.4f, dashed);
                    canvas.DrawText(fixture.Label ?? type.Name, anchor.X + 2, anchor.Y - 1, SKTextAlign.Left, font, text);
                }
            }
            else if (fixture.Height.IsPositive && onWall.Max() > 0 && onWall.Min() < width && lift < height)
            {
                // Other fixtures become a box over the span of their corner projections, clipped
                // to 0 to width. It runs from lift to lift plus fixture height, capped at the page
                // height.
                var lowerLeft = Screen(new(Math.Max(0, onWall.Min()), Math.Min(height, lift + fixture.Height.ToDouble())));
                var upperRight = Screen(new(Math.Min(width, onWall.Max()), lift));
                // Min and max on X keep the rectangle valid when mirroring swaps the two corners.
                canvas.DrawRect(new SKRect(Math.Min(lowerLeft.X, upperRight.X), lowerLeft.Y,
                    Math.Max(lowerLeft.X, upperRight.X), upperRight.Y), dashed);
            }
        }

        // The face width is centred under the drawing, 7 below the baseline.
        canvas.DrawText($"{width:0.##} мм",
            left + (float)(width / ScaleDenominator / 2), bottom + 7, SKTextAlign.Center, font, text);

        canvas.DrawText(
            string.Format(CultureInfo.CurrentCulture, Strings.CeilingSurveyHeight, height),
            left, area.Top + 4, SKTextAlign.Left, font, text);
        // The legend column starts 62 from the right edge and grows downward: 8 per ceiling height
        // line, 13 per finish or zone entry.
        var column = area.Right - 62;
        var line2 = area.Top + 10;
        // Only spans that have a ceiling zone are listed, and repeated heights appear once.
        foreach (var span in ceiling.WallSpans(elevation.Face)
            .Where(span => span.Item1.Zone is not null)
            .Select(span => span.Item1.Height).Distinct())
        {
            canvas.DrawText(string.Format(CultureInfo.CurrentCulture, Strings.FinishCeilingHeight,
                span.In(ZenriZo.Domain.Units.LengthUnit.Centimetre)), column, line2, SKTextAlign.Left, font, text);
            line2 += 8;
        }

        // Regions sharing a finish are summed, so two 1.5 m² patches of one tile show as 3.00 m².
        foreach (var group in elevation.Finishes.GroupBy(region => region.Finish))
        {
            var finish = catalog.Finish(group.Key);
            string label = finish?.Name ?? Strings.FinishNotChosen;
            canvas.DrawText(label, column, line2, SKTextAlign.Left, font, text);
            canvas.DrawText(
                $"{group.Sum(region => region.SquareMetres):0.00} м²",
                column, line2 + 5, SKTextAlign.Left, font, text);
            line2 += 13;
        }

        foreach (var resolved in roughZones)
        {
            // The text paint keeps the last zone colour afterwards, which is harmless because
            // nothing else is drawn after this loop.
            text.Color = WorkZoneItem.ColorOf(resolved.Zone.Kind);
            canvas.DrawText(resolved.Zone.Name, column, line2, SKTextAlign.Left, font, text);
            canvas.DrawText(
                $"{resolved.SquareMetres:0.00} м²",
                column, line2 + 5, SKTextAlign.Left, font, text);
            line2 += 13;
        }
    }
}
