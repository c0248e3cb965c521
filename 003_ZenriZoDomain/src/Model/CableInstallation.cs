/*
 * Three cable installation methods. InsulatedWallA2 is the default zero.
 */
namespace ZenriZo.Domain.Model;

public enum CableInstallation
{
    InsulatedWallA2,
    ConduitWallB2,
    DirectWallC,
}
