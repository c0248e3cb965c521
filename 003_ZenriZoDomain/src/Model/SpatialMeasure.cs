/*
 * Nine spatial measures. CentreDistance is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum SpatialMeasure
{
    CentreDistance,
    FrontDistance,
    PlanClearance,
    MountingHeight,
    Width,
    Depth,
    Height,
    Power,
    VerticalClearance,
}
