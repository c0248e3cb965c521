using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>Resolves an authored service-point height into the point `Z`
/// an endpoint should carry.</summary>
public static class OutletHeight
{
    /// <summary>Converts an authored axis height to an endpoint `Z`.
    /// Supply systems keep the axis height; `Sewer` subtracts half the
    /// inner diameter.</summary>
    public static decimal FromAxis(ServiceSystem system, decimal axisMillimetres,
        decimal? innerDiameterMillimetres)
    {
        // Only the water supply, hot water and sewer systems have authored outlet heights;
        // anything else is rejected, as is a height outside ±100 m.
        if (system is not (ServiceSystem.ColdWater or ServiceSystem.HotWater or ServiceSystem.Sewer)
            || axisMillimetres is < -100000 or > 100000)
            throw new ArgumentOutOfRangeException(nameof(axisMillimetres));
        if (system != ServiceSystem.Sewer) return axisMillimetres;
        if (innerDiameterMillimetres is not (>= 1 and <= 3000))
            throw new ArgumentOutOfRangeException(nameof(innerDiameterMillimetres));
        // For example, an axis of 500 mm with a 110 mm pipe gives 445 mm.
        var invert = axisMillimetres - innerDiameterMillimetres.Value / 2;
        // Subtracting the half diameter can push a height that was in range below −100 m, so the
        // result is checked again.
        if (invert < -100000) throw new ArgumentOutOfRangeException(nameof(axisMillimetres));
        return invert;
    }
}
