/*
 * Defines one computed row of a circuit summary: its fixture points, power, current and cable
 * lengths.
 */
namespace ZenriZo.Domain.Model;

public sealed record CircuitLine(
    ElectricalCircuit Circuit,
    int Points,
    decimal PowerWatts,
    decimal CurrentAmps,
    decimal CableMetres,
    decimal PurchaseMetres)
{
    /// <summary>
    /// A breaker of zero amps or less never reports an overload.
    /// </summary>
    public bool Overloaded => Circuit.BreakerAmps > 0m && CurrentAmps > Circuit.BreakerAmps;
    public int Modules => Circuit.BreakerModules + Circuit.ProtectionModules;
}
