// A stand-in for ACadSharp's CSMath vectors, written for this project: only what CadImport calls.
namespace CSMath;

/// <summary>A 2D point or vector.</summary>
public readonly record struct XY(double X, double Y);

/// <summary>A 3D point or vector.</summary>
public readonly record struct XYZ(double X, double Y, double Z);
