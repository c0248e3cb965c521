/*
 * A plan point stored as decimal millimetres, converted to a double Vec2 for geometry and brought
 * back through Length rounding when computed results are stored.
 */
namespace ZenriZo.Domain.Units;

using ZenriZo.Domain.Geometry;

/// <summary>Persisted drawing point in plan millimetres.</summary>
public readonly record struct PlanPoint(decimal X, decimal Y)
{
    public static PlanPoint Mm(decimal x, decimal y) => new(x, y);

    public static PlanPoint FromComputed(Vec2 point) => new(Length.Round(point.X), Length.Round(point.Y));

    public Vec2 ToVec2() => new((double)X, (double)Y);

    /// <summary>
    /// The distance is computed in doubles and converted back through Length.FromComputed.
    /// </summary>
    public Length DistanceTo(PlanPoint other) => Length.FromComputed((other.ToVec2() - ToVec2()).Length);

    public PlanPoint Offset(Length dx, Length dy) => new(X + dx.Millimetres, Y + dy.Millimetres);

    public override string ToString() => $"({X:0.##}; {Y:0.##})";
}
