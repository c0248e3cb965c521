/*
 * Two-dimensional vector value with arithmetic, line and segment intersection, projection and
 * distance helpers. Epsilon is the shared tolerance for normalising, degenerate projections and,
 * scaled by vector lengths, the parallel test.
 */
namespace ZenriZo.Domain.Geometry;

/// <summary>Metric vector in plan coordinates.</summary>
public readonly record struct Vec2(double X, double Y)
{
    public const double Epsilon = 1e-9;

    public static readonly Vec2 Zero = new(0.0, 0.0);
    public double Length => Math.Sqrt(X * X + Y * Y);

    public static Vec2 operator +(Vec2 a, Vec2 b) => new(a.X + b.X, a.Y + b.Y);
    public static Vec2 operator -(Vec2 a, Vec2 b) => new(a.X - b.X, a.Y - b.Y);
    public static Vec2 operator -(Vec2 a) => new(-a.X, -a.Y);
    public static Vec2 operator *(Vec2 a, double factor) => new(a.X * factor, a.Y * factor);
    public static Vec2 operator /(Vec2 a, double divisor) => new(a.X / divisor, a.Y / divisor);
    public static double Dot(Vec2 a, Vec2 b) => a.X * b.X + a.Y * b.Y;
    /// <summary>The Z component of the 3D cross product.</summary>
    public static double Cross(Vec2 a, Vec2 b) => a.X * b.Y - a.Y * b.X;
    /// <summary>
    /// Near-zero vectors return Zero instead of dividing by a tiny length.
    /// </summary>
    public Vec2 Normalized() => Length < Epsilon ? Zero : this / Length;
    /// <summary>The left normal; for a clockwise polygon this points toward the interior.</summary>
    public Vec2 LeftNormal() => new(Y, -X);
    public double Angle() => Math.Atan2(Y, X);

    public static double Distance(Vec2 a, Vec2 b) => (b - a).Length;

    public static bool TryIntersectLines(Vec2 a1, Vec2 a2, Vec2 b1, Vec2 b2, out Vec2 intersection)
    {
        var da = a2 - a1;
        var db = b2 - b1;
        var denominator = Cross(da, db);
        // For long vectors the test is relative, so it bounds the sine of the angle between them.
        if (Math.Abs(denominator) < Epsilon * Math.Max(1, da.Length * db.Length))
        {
            intersection = Zero;
            return false;
        }
        // factor is the parameter along a1→a2 and may fall outside 0..1, since the lines are
        // unbounded. For a from (0,0) to (2,0) and b from (1,−1) to (1,1), Cross((1,−1),(0,2)) / 4
        // = 0.5 gives (1,0).
        var factor = Cross(b1 - a1, db) / denominator;
        intersection = a1 + da * factor;
        return true;
    }

    /// <summary>As <see cref="TryIntersectLines"/>, but only for points strictly inside both segments.</summary>
    public static bool TryCrossSegments(Vec2 a1, Vec2 a2, Vec2 b1, Vec2 b2, double margin, out Vec2 crossing, out double alongFirst)
    {
        var da = a2 - a1;
        var db = b2 - b1;
        var denominator = Cross(da, db);
        crossing = Zero;
        alongFirst = 0;
        if (Math.Abs(denominator) < Epsilon * Math.Max(1, da.Length * db.Length)) return false;
        var t = Cross(b1 - a1, db) / denominator;
        var u = Cross(b1 - a1, da) / denominator;
        // Turns the margin distance into a fraction of each segment, rejecting crossings within
        // margin of any endpoint. alongFirst is that fraction, not a distance.
        var tMargin = margin / da.Length;
        var uMargin = margin / db.Length;
        if (t <= tMargin || t >= 1 - tMargin || u <= uMargin || u >= 1 - uMargin) return false;
        crossing = a1 + da * t;
        alongFirst = t;
        return true;
    }

    public static double ProjectionParameter(Vec2 point, Vec2 a, Vec2 b)
    {
        var ab = b - a;
        var lengthSquared = Dot(ab, ab);
        // Unclamped, so points beyond the ends give values below 0 or above 1. A near-zero segment
        // returns 0.
        return lengthSquared < Epsilon ? 0 : Dot(point - a, ab) / lengthSquared;
    }

    public static double DistanceToSegment(Vec2 point, Vec2 a, Vec2 b)
    {
        // Clamping picks the nearest endpoint when the projection falls outside the segment.
        var parameter = Math.Clamp(ProjectionParameter(point, a, b), 0, 1);
        return Distance(point, a + (b - a) * parameter);
    }

    /// <summary>
    /// The semicolon keeps the values apart where the culture's decimal separator is a comma.
    /// </summary>
    public override string ToString() => $"({X:0.###}; {Y:0.###})";
}
