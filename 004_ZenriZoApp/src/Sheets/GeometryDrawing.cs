using NetTopologySuite.Geometries;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>Turns polygon geometry into SkiaSharp paths under whatever world-to-pixel mapping the
/// caller uses.</summary>
internal static class GeometryDrawing
{
    /// <summary>Every ring of a polygon or a collection of polygons — exterior and interiors alike.</summary>
    public static IEnumerable<LineString> Rings(Geometry geometry)
    {
        // Geometry other than polygons and collections yields no rings.
        if (geometry is Polygon polygon)
        {
            yield return polygon.ExteriorRing;
            foreach (LineString interior in polygon.InteriorRings)
            {
                yield return interior;
            }

            yield break;
        }

        if (geometry is GeometryCollection collection)
        {
            // Recursion covers nested collections; a multipolygon is a collection here.
            foreach (LineString ring in collection.Geometries.SelectMany(Rings))
            {
                yield return ring;
            }
        }
    }

    /// <summary>A path under <paramref name="point"/>, with <see cref="SKPathFillType.EvenOdd"/> so the
    /// rings of a shape with holes punch through rather than being painted over.</summary>
    public static SKPath PathOf(this Geometry geometry, Func<Coordinate, SKPoint> point)
    {
        // Even-odd also leaves areas unfilled where separate polygons of a collection overlap. The
        // caller owns the path and disposes it.
        var path = new SKPath { FillType = SKPathFillType.EvenOdd };

        void Add(Geometry shape)
        {
            if (shape is Polygon polygon)
            {
                Ring(polygon.ExteriorRing);
                foreach (LineString interior in polygon.InteriorRings)
                {
                    Ring(interior);
                }

                return;
            }

            if (shape is GeometryCollection collection)
            {
                foreach (Geometry part in collection.Geometries)
                {
                    Add(part);
                }
            }
        }

        void Ring(LineString ring)
        {
            // An empty ring has no first coordinate to move to.
            if (ring.IsEmpty)
            {
                return;
            }

            path.MoveTo(point(ring.Coordinates[0]));
            foreach (Coordinate coordinate in ring.Coordinates.Skip(1))
            {
                // A closed ring repeats its first coordinate last, so Close only adds a
                // zero-length segment.
                path.LineTo(point(coordinate));
            }

            path.Close();
        }

        Add(geometry);
        return path;
    }
}
