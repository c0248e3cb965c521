/*
 * Nine reasons for hydraulic input that is missing, invalid or inconsistent.
 */
namespace ZenriZo.Domain.Geometry;

public enum HydraulicIssue
{
    MissingData,
    UnsupportedSystem,
    InvalidData,
    MissingCircuitLength,
    MissingRoute,
    DisconnectedPath,
    MixedSystems,
    MissingAnchor,
    MixedDensity,
}
