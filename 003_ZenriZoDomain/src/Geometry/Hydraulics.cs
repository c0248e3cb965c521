/*
 * Holds hydraulic results for pipe sections and whole paths and derives pressure demand, outlet
 * pressure and limit checks from them; each check is false when a value it needs is null.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

public sealed record HydraulicResult(
    decimal LengthMetres,
    decimal ElevationMetres,
    HydraulicDesign Design,
    decimal Velocity,
    decimal Reynolds,
    decimal FrictionFactor,
    HydraulicRegime Regime,
    decimal PipeLossKPa,
    decimal LocalLossKPa,
    decimal StaticPressureKPa,
    decimal TotalLossKPa)
{
    public decimal PressureDemandKPa => TotalLossKPa + StaticPressureKPa;

    public decimal? OutletPressureKPa =>
        Design.AvailablePressureKPa is { } available ? available - PressureDemandKPa : null;

    public bool VelocityExceeded => Design.MaximumVelocity is { } limit && Velocity > limit;
    public bool LossExceeded => Design.MaximumLossKPa is { } limit && TotalLossKPa > limit;

    public bool PressureInsufficient =>
        OutletPressureKPa is { } outlet && Design.RequiredOutletPressureKPa is { } required && outlet < required;
}

public sealed record HydraulicEvaluation(HydraulicResult? Result, HydraulicIssue? Issue = null);

public sealed record HydraulicPathResult(
    HydraulicPath Path,
    IReadOnlyList<HydraulicIssue> Issues,
    IReadOnlyList<HydraulicResult> Sections)
{
    public bool IsComplete => Issues.Count == 0;

    /// <summary>
    /// This is the change in ½ρv² from the first to the last section, divided by 1000 to turn
    /// pascals into kilopascals. With density 1000 and velocity rising from 1 to 2, it gives (4000
    /// − 1000) / 2000 = 1.5.
    /// </summary>
    public decimal? KineticPressureChangeKPa => !IsComplete || Sections.Count == 0
        ? null
        : (Sections[^1].Design.Density * Sections[^1].Velocity * Sections[^1].Velocity -
           Sections[0].Design.Density * Sections[0].Velocity * Sections[0].Velocity) / 2000m;

    /// <summary>
    /// For a complete path with no sections, the sum is 0 but the kinetic term is null. That makes
    /// demand and outlet pressure null and PressureInsufficient false.
    /// </summary>
    public decimal? PressureDemandKPa => !IsComplete
        ? null
        : Sections.Sum(section => section.PressureDemandKPa) + KineticPressureChangeKPa;

    public decimal? OutletPressureKPa =>
        PressureDemandKPa is { } demand ? Path.AvailablePressureKPa - demand : null;

    public bool PressureInsufficient =>
        OutletPressureKPa is { } outlet && outlet < Path.RequiredOutletPressureKPa;
}
