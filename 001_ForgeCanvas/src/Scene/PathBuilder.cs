/*
 * Turns rings of points into one SKPath, one subpath per non-empty ring, joined with straight
 * segments and closed on request. The returned path is new, and the caller disposes it, as
 * PolygonItem.Rebuild does.
 */
using Avalonia;
using SkiaSharp;

namespace ForgeCanvas.Scene;

internal static class PathBuilder
{
    public static SKPath FromRings(IEnumerable<IReadOnlyList<Point>> rings, bool closed)
    {
        var path = new SKPath();
        foreach (var ring in rings)
        {
            // Empty rings are skipped so no empty subpath is started.
            if (ring.Count == 0)
            {
                continue;
            }

            path.MoveTo((float)ring[0].X, (float)ring[0].Y);
            for (int i = 1; i < ring.Count; i++)
            {
                path.LineTo((float)ring[i].X, (float)ring[i].Y);
            }

            if (closed)
            {
                path.Close();
            }
        }

        return path;
    }
}
