using NetTopologySuite.Geometries;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// Rendering-only helpers for packed <see cref="MultiPolygon"/> floor hatches.
/// </summary>
internal static class GeometryDrawing
{
    /// <summary>Yields exterior and interior rings without flattening the hatch into one fake polygon outline.</summary>
    public static IEnumerable<LineString> Rings(Geometry geometry)
    {
        // A polygon is checked before the collection case, so its holes come back as separate
        // rings.
        if (geometry is Polygon polygon)
        {
            yield return polygon.ExteriorRing;
            foreach (var hole in polygon.InteriorRings)
                yield return hole;
            yield break;
        }

        // MultiPolygon and nested collections recurse ring by ring; points, lines and anything
        // else yield nothing.
        if (geometry is GeometryCollection collection)
            foreach (var ring in collection.Geometries.SelectMany(Rings))
                yield return ring;
    }

    /// <summary>Builds an evenodd path from every exterior and interior ring in <paramref name="geometry"/>.</summary>
    public static SKPath PathOf(Geometry geometry, Func<Coordinate, SKPoint> point)
    {
        // EvenOdd makes each interior ring cut a hole, whatever direction the ring winds in.
        var path = new SKPath { FillType = SKPathFillType.EvenOdd };
        Add(geometry);
        return path;

        void Add(Geometry shape)
        {
            if (shape is Polygon polygon)
            {
                Ring(polygon.ExteriorRing);
                foreach (var hole in polygon.InteriorRings)
                    Ring(hole);
                return;
            }

            if (shape is GeometryCollection collection)
                foreach (var nested in collection.Geometries)
                    Add(nested);
        }

        void Ring(LineString ring)
        {
            // An empty ring has no first coordinate to move to, so it is skipped.
            if (ring.IsEmpty)
                return;
            path.MoveTo(point(ring.Coordinates[0]));
            foreach (var coordinate in ring.Coordinates.Skip(1))
                path.LineTo(point(coordinate));
            // Rings are closed, so the last coordinate repeats the first; Close adds no extra
            // edge, it only joins the outline.
            path.Close();
        }
    }
}
