/*
 * Holds immutable run lengths with a closed flag, and bar and joint counts.
 */
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

public readonly record struct SkirtingRun(double Length, bool Closed);

public readonly record struct SkirtingCut(int Bars, int Joints);
