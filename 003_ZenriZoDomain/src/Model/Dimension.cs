/*
 * Dimensions are stored either between two free plan points or against one face of a wall, and
 * Resolve turns either kind into vectors and a double offset. A wall dimension resolves only when
 * its wall is present in the PlanGeometry; otherwise, or for any other subtype, the result is
 * null.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

public readonly record struct DimensionId(global::System.Guid Value)
{
    public static DimensionId New() =>
        new(global::System.Guid.NewGuid());
}

public abstract record PlanDimension(DimensionId Id, Length Offset);

public sealed record FreeDimension(DimensionId Id, PlanPoint From, PlanPoint To, Length Offset) : PlanDimension(Id, Offset);

public sealed record WallDimension(DimensionId Id, WallId Wall, WallSide Side, Length Offset) : PlanDimension(Id, Offset);

public readonly record struct ResolvedDimension(DimensionId Id, Vec2 From, Vec2 To, double Offset);

public static class DimensionGeometry
{
    public static ResolvedDimension? Resolve(PlanDimension dimension, PlanGeometry geometry) =>
        dimension switch
        {
            FreeDimension(var id, var from, var to, var offset) => new ResolvedDimension(id, from.ToVec2(), to.ToVec2(), offset.ToDouble()),
            WallDimension wall when geometry.Walls.TryGetValue(wall.Wall, out var shape) => FaceDimension(wall, wall.Side == WallSide.Left ? shape.Left : shape.Right),
            _ => null
        };

    /// <summary>
    /// Right-face offsets are negated, so a stored offset of 0.5 resolves to -0.5 on the right and
    /// stays 0.5 on the left.
    /// </summary>
    private static ResolvedDimension FaceDimension(WallDimension dimension, WallFace face) =>
        new(dimension.Id, face.Start, face.End, dimension.Side == WallSide.Left ? dimension.Offset.ToDouble() : -dimension.Offset.ToDouble());
}
