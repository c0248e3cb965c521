/*
 * Stores a plan position as decimal millimetre coordinates; computed points snap to Length's 0.01
 * mm grid, and distances are computed in double and then rounded back.
 */
namespace ZenriZo.Domain.Units;

using ZenriZo.Domain.Geometry;

public readonly record struct PlanPoint(decimal X, decimal Y)
{
	public static PlanPoint Mm(decimal x, decimal y) => new(x, y);
	public static PlanPoint FromComputed(Vec2 point) => new(Length.Round(point.X), Length.Round(point.Y));
	public Vec2 ToVec2() => new((double)X, (double)Y);
	public Length DistanceTo(PlanPoint other) => Length.FromComputed((other.ToVec2() - ToVec2()).Length);
	public PlanPoint Offset(Length dx, Length dy) => new(X + dx.Millimetres, Y + dy.Millimetres);
	public override string ToString() => $"({X:0.##}; {Y:0.##})";
}
