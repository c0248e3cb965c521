/*
 * Holds the capacity values for one cross-section and returns the one that matches an installation
 * method and a loaded conductor count.
 */
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>許容電流表の1行（断面別）。布設方法と負荷導体数（2または3）ごとの値を持つ。</summary>
public sealed record CableCapacityRow(decimal Section, decimal A2Two, decimal B2Two, decimal CTwo, decimal A2Three, decimal B2Three, decimal CThree)
{
    /// <summary>
    /// Counts other than 2 or 3, and installation values outside these three, throw
    /// ArgumentException instead of falling back to a default.
    /// </summary>
    public decimal At(CableInstallation installation, int loaded) => (installation, loaded) switch
    {
        (CableInstallation.InsulatedWallA2, 2) => this.A2Two,
        (CableInstallation.InsulatedWallA2, 3) => this.A2Three,
        (CableInstallation.ConduitWallB2, 2) => this.B2Two,
        (CableInstallation.ConduitWallB2, 3) => this.B2Three,
        (CableInstallation.DirectWallC, 2) => this.CTwo,
        (CableInstallation.DirectWallC, 3) => this.CThree,
        _ => throw new ArgumentException("Unsupported installation method or loaded conductors."),
    };
}
