// A stand-in for the CutPlanner library: its length value, in millimetres.
namespace CutPlanner.Domain;

public readonly record struct Length(decimal Millimetres)
{
    public static Length Zero => default;

    public static Length FromMillimetres(decimal millimetres) => new(millimetres);
}
