/*
 * Immutable axis-aligned box with value equality, used to grow bounds point by point, merge boxes
 * and test overlap or containment. FromPoints starts from Empty and folds each point through
 * Include, so the infinite sentinel gives way to real extents at the first point.
 */
using Avalonia;

namespace ForgeCanvas.Geometry;

/// <summary>
/// Axis-aligned bounding box in world units. An instance whose
/// <see cref="MinX"/> exceeds <see cref="MaxX"/> is considered empty.
/// </summary>
public readonly record struct Aabb(double MinX, double MinY, double MaxX, double MaxY)
{
    /// <summary>
    /// Infinite bounds make Include and Union with Empty return exactly the other operand, so
    /// accumulation needs no special first case.
    /// </summary>
    public static readonly Aabb Empty = new(
        double.PositiveInfinity, double.PositiveInfinity,
        double.NegativeInfinity, double.NegativeInfinity);

    public bool IsEmpty => MinX > MaxX || MinY > MaxY;
    public double Width => IsEmpty ? 0.0 : MaxX - MinX;
    public double Height => IsEmpty ? 0.0 : MaxY - MinY;
    /// <summary>
    /// For Empty this sums opposite infinities, so both coordinates come out NaN.
    /// </summary>
    public Point Center => new((MinX + MaxX) / 2.0, (MinY + MaxY) / 2.0);

    /// <summary>Boundary length of the box; zero for an empty box.</summary>
    public double Perimeter => IsEmpty ? 0.0 : 2.0 * (Width + Height);

    public static Aabb FromPoint(Point point) => new(point.X, point.Y, point.X, point.Y);

    public static Aabb FromPoints(Point a, Point b) =>
        new(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y),
            System.Math.Max(a.X, b.X), System.Math.Max(a.Y, b.Y));

    /// <summary>
    /// With no points the result stays Empty.
    /// </summary>
    public static Aabb FromPoints(System.Collections.Generic.IEnumerable<Point> points)
    {
        var box = Empty;
        foreach (var point in points)
            box = box.Include(point);
        return box;
    }

    public static Aabb FromRect(Rect rect) => new(rect.Left, rect.Top, rect.Right, rect.Bottom);

    /// <summary>
    /// An empty box maps to the default Rect rather than to one of negative size.
    /// </summary>
    public Rect ToRect() => IsEmpty ? default : new Rect(MinX, MinY, Width, Height);

    public Aabb Include(Point point) => new(System.Math.Min(MinX, point.X), System.Math.Min(MinY, point.Y),
        System.Math.Max(MaxX, point.X), System.Math.Max(MaxY, point.Y));

    public Aabb Union(Aabb other) => new(System.Math.Min(MinX, other.MinX), System.Math.Min(MinY, other.MinY),
        System.Math.Max(MaxX, other.MaxX), System.Math.Max(MaxY, other.MaxY));

    /// <summary>Grow the box symmetrically. An empty box is returned unchanged.</summary>
    public Aabb Inflate(double amount) => IsEmpty
        ? this
        : new Aabb(MinX - amount, MinY - amount, MaxX + amount, MaxY + amount);

    /// <summary>
    /// The comparisons are inclusive, so boxes that only share an edge, such as 0..1 and 1..2,
    /// count as overlapping.
    /// </summary>
    public bool Overlaps(Aabb other) => !IsEmpty && !other.IsEmpty &&
        MinX <= other.MaxX && other.MinX <= MaxX && MinY <= other.MaxY && other.MinY <= MaxY;

    public bool Contains(Point point) => point.X >= MinX && point.X <= MaxX && point.Y >= MinY && point.Y <= MaxY;

    /// <summary>
    /// An empty other box is never reported as contained.
    /// </summary>
    public bool Contains(Aabb other) => !other.IsEmpty && other.MinX >= MinX && other.MaxX <= MaxX &&
        other.MinY >= MinY && other.MaxY <= MaxY;
}
