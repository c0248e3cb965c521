/*
 * Builds the wallpaper strip plan for one room: each wall elevation from WallFinishLayout is
 * sliced into vertical bands one roll-width wide, and the wallpapered finish regions inside each
 * band become strips. Each strip's cut length adds trim and, when a pattern repeat is set, is
 * rounded up to whole repeats after an offset for the pattern shift. All cut lengths are then
 * packed into rolls of the set roll length by LinearCutting.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Estimating;

public sealed record WallpaperStrip(
    RoomId Room, WallId Wall, WallSide Side, int WallNumber, int Column,
    Decimal Bottom, Decimal Top, Decimal CutLength);

public sealed record WallpaperLayout(ImmutableArray<WallpaperStrip> Strips, LinearCut Cut)
{
    /// <summary>
    /// True when at least one strip is longer than the stock length held by the cut, so that strip
    /// cannot come from a single piece.
    /// </summary>
    public bool NeedsVerticalJoins => Strips.Any(strip => strip.CutLength > Cut.BarMillimetres);

    public static WallpaperLayout Of(PlanVariant plan, Room room, DetectedRoom outline,
        Length ceilingHeight, Catalog catalog)
    {
        var settings = room.Finish.Wallpaper;
        if (!settings.IsValid)
            throw new ArgumentException("Wallpaper dimensions or pattern parameters are invalid.");
        List<WallpaperStrip> strips = [];
        var elevations = WallFinishLayout.OfRoom(plan, room, outline, ceilingHeight, catalog);
        for (var n = 0; n < elevations.Count; n++)
        {
            var elevation = elevations[n];
            var regions = elevation.Finishes.Where(region =>
                    catalog.Finish(region.Finish) is { } finish && finish.Works.Contains("wall-wallpaper"))
                .ToArray();
            var width = settings.Width.ToDouble();
            // Bands start at the face's start, so a 3500 mm face with 530 mm paper needs ceil(6.6)
            // = 7 bands, and the last one runs past the face's end.
            var count = (int)Math.Ceiling(elevation.Face.Length.ToDouble() / width);
            if (count > 10000)
                throw new ArgumentException("Wallpaper width makes the layout too large.");
            for (var i = 0; i < count; i++)
            {
                var band = WallFinishLayout.Rectangle(i * width, 0, (i + 1) * width,
                    Math.Max(elevation.Face.Height.ToDouble(), elevation.Face.EndHeight.ToDouble()));
                // Merge needs its input sorted by bottom. Spans in one band that overlap or touch
                // are joined into a single strip.
                foreach (var (bottom, top) in Merge(regions.SelectMany(region =>
                             Intervals(region.Shape.Intersection(band))).OrderBy(interval => interval.Bottom).ToArray()))
                {
                    var length = top - bottom + settings.Trim.Millimetres;
                    // This is the offset into the repeat where the strip must start, and the
                    // double modulo keeps it non-negative. For example, column 2 with a 260 mm
                    // shift, a bottom of 100 and a repeat of 640 gives (520 - 100) % 640 = 420.
                    var shift = settings.Repeat.IsPositive
                        ? (((decimal)i * settings.PatternShift.Millimetres - bottom) % settings.Repeat.Millimetres + settings.Repeat.Millimetres) % settings.Repeat.Millimetres
                        : 0m;
                    if (settings.Repeat.IsPositive)
                        length = Math.Ceiling((length + shift) / settings.Repeat.Millimetres) * settings.Repeat.Millimetres;
                    strips.Add(new WallpaperStrip(room.Id, elevation.Wall.Id, elevation.Face.Side, n + 1, i, bottom, top, length));
                }
            }
        }
        return new WallpaperLayout(strips.ToArray().ToImmutableArray(),
            LinearCutting.Cut(strips.Select(strip => new LinearPiece(room.Id, strip.CutLength)),
                settings.RollLength.Millimetres));
    }

    private static IEnumerable<(decimal Bottom, decimal Top)> Intervals(NetTopologySuite.Geometries.Geometry shape)
    {
        // Polygons of 0.01 or less in area are dropped. Geometry collections are searched
        // recursively.
        if (shape is NetTopologySuite.Geometries.Polygon polygon && polygon.Area > 0.01)
            yield return ((decimal)polygon.EnvelopeInternal.MinY, (decimal)polygon.EnvelopeInternal.MaxY);
        else if (shape is NetTopologySuite.Geometries.GeometryCollection collection)
            foreach (var interval in collection.Geometries.SelectMany(Intervals)) yield return interval;
    }

    private static IEnumerable<(decimal Bottom, decimal Top)> Merge(
        IReadOnlyList<(decimal Bottom, decimal Top)> intervals)
    {
        if (intervals.Count == 0) yield break;
        var current = intervals[0];
        foreach (var next in intervals.Skip(1))
        {
            if (next.Bottom <= current.Top) current = (current.Bottom, Math.Max(current.Top, next.Top));
            else { yield return current; current = next; }
        }
        yield return current;
    }
}
