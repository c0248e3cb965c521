/*
 * Flow regimes, declared as laminar, then transitional, then turbulent.
 */
namespace ZenriZo.Domain.Geometry;

public enum HydraulicRegime
{
    Laminar,
    Transitional,
    Turbulent,
}
