/*
 * Six rough bases. Fixed is the default zero value.
 */
namespace ZenriZo.Domain.Geometry;

public enum RoughBasis
{
    Fixed,
    Assumed,
    WallSurvey,
    FloorPlane,
    FloorAverage,
    FloorAssumed,
}
