using Avalonia;

namespace ForgeCanvas.Geometry;

public static class Geometry2D
{
    /// <summary>Tolerance for treating a squared length or cross product as zero.</summary>
    public const double Epsilon = 1e-9;

    public static Vector Delta(Point from, Point to) => new(to.X - from.X, to.Y - from.Y);
    public static double Cross(Vector a, Vector b) => a.X * b.Y - a.Y * b.X;
    public static double Dot(Vector a, Vector b) => a.X * b.X + a.Y * b.Y;

    public static double Distance(Point a, Point b) => Delta(a, b).Length;

    public static Point Midpoint(Point a, Point b) => new((a.X + b.X) / 2.0, (a.Y + b.Y) / 2.0);

    public static double Angle(Vector vector) => System.Math.Atan2(vector.Y, vector.X);

    public static Vector FromAngle(double radians, double length = 1) =>
        new(System.Math.Cos(radians) * length, System.Math.Sin(radians) * length);

    /// <summary>
    /// Parameter of the projection of <paramref name="point"/> onto the
    /// infinite line through <paramref name="a"/> and <paramref name="b"/>.
    /// 0 is <paramref name="a"/>, 1 is <paramref name="b"/>; anything outside
    /// 0..1 lies beyond a segment end. Degenerate segments project to 0.
    /// </summary>
    public static double ProjectionParameter(Point point, Point a, Point b)
    {
        var ab = Delta(a, b);
        var lengthSq = Dot(ab, ab);
        return lengthSq < Epsilon ? 0.0 : Dot(Delta(a, point), ab) / lengthSq;
    }

    /// <summary>Point at a given parameter along the line through two points.</summary>
    public static Point PointAt(Point a, Point b, double parameter) => a + Delta(a, b) * parameter;

    public static Point ProjectOnLine(Point point, Point a, Point b) =>
        PointAt(a, b, ProjectionParameter(point, a, b));

    public static Point ClosestPointOnSegment(Point point, Point a, Point b) =>
        PointAt(a, b, System.Math.Clamp(ProjectionParameter(point, a, b), 0.0, 1.0));

    public static double DistanceToSegment(Point point, Point a, Point b) =>
        Distance(point, ClosestPointOnSegment(point, a, b));

    /// <summary>
    /// True when the segment touches the box: an endpoint inside it, or the
    /// segment crossing one of its four edges.
    /// </summary>
    public static bool SegmentTouchesBox(Point a, Point b, Aabb box)
    {
        if (box.Contains(a) || box.Contains(b))
            return true;
        // Cheap reject before testing four edges; both endpoints outside and no box overlap means
        // no crossing.
        if (!Aabb.FromPoints(a, b).Overlaps(box))
            return false;

        var topLeft = new Point(box.MinX, box.MinY);
        var topRight = new Point(box.MaxX, box.MinY);
        var bottomRight = new Point(box.MaxX, box.MaxY);
        var bottomLeft = new Point(box.MinX, box.MaxY);
        // Only edge crossings remain here; a segment wholly inside the box was already accepted
        // above.
        return TryIntersectSegments(a, b, topLeft, topRight, out _)
            || TryIntersectSegments(a, b, topRight, bottomRight, out _)
            || TryIntersectSegments(a, b, bottomRight, bottomLeft, out _)
            || TryIntersectSegments(a, b, bottomLeft, topLeft, out _);
    }

    /// <summary>
    /// Even-odd hit test of a point against one or more closed rings, so a
    /// shape with holes inside an outer ring hits only where material is.
    /// </summary>
    public static bool IsInside(Point point, System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IReadOnlyList<Point>> rings)
    {
        var crossings = false;
        foreach (var ring in rings)
        {
            // j trails i by one and starts at the last vertex, so the closing edge is tested too.
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                var a = ring[i];
                var b = ring[j];
                // The half-open test counts a vertex on the ray once, not twice; it also keeps the
                // division below off horizontal edges.
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    // Toggling across all rings makes a point inside both an outer ring and a hole
                    // count as outside.
                    crossings = !crossings;
                }
            }
        }
        return crossings;
    }

    /// <summary>
    /// Intersection of two finite segments, with slack for the parameters so
    /// callers can detect crossings at a shared endpoint too.
    /// </summary>
    public static bool TryIntersectSegments(Point a1, Point a2, Point b1, Point b2, out Point intersection)
    {
        if (!TryIntersectLines(a1, a2, b1, b2, out intersection, out var t, out var u))
            return false;
        // A tolerance of 1e-12 on t and u lets endpoint hits that round slightly outside 0..1
        // still count.
        return t >= -1e-12 && t <= 1 + 1e-12 && u >= -1e-12 && u <= 1 + 1e-12;
    }

    /// <summary>
    /// Intersection of the infinite lines through two segments, using a
    /// scale-aware parallel test.
    /// </summary>
    public static bool TryIntersectLines(Point a1, Point a2, Point b1, Point b2, out Point intersection)
        => TryIntersectLines(a1, a2, b1, b2, out intersection, out _, out _);

    private static bool TryIntersectLines(Point a1, Point a2, Point b1, Point b2,
        out Point intersection, out double t, out double u)
    {
        var da = Delta(a1, a2);
        var db = Delta(b1, b2);
        var denominator = Cross(da, db);
        // The threshold scales with the segment lengths, so long nearly-parallel segments are not
        // mistaken for crossing ones.
        if (System.Math.Abs(denominator) < Epsilon * System.Math.Max(1.0, da.Length * db.Length))
        {
            intersection = default;
            t = u = double.NaN;
            return false;
        }

        var diff = Delta(a1, b1);
        // t runs along segment a and u along segment b, with 0 and 1 at their endpoints.
        t = Cross(diff, db) / denominator;
        u = Cross(diff, da) / denominator;
        intersection = a1 + da * t;
        return true;
    }
}
