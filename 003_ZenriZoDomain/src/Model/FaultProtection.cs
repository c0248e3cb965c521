/*
 * Fault-protection values for a circuit: the fault current, clearing and disconnect times, thermal
 * limits, and the sources they came from, with one range check over them.
 */
namespace ZenriZo.Domain.Model;

public sealed record FaultProtection
{
    public decimal EvaluatedFaultAmps { get; init; }
    public decimal ClearingSeconds { get; init; }
    public decimal MaximumDisconnectSeconds { get; init; }
    public string DisconnectSource { get; init; } = "";
    public decimal ThermalCoefficient { get; init; }
    public decimal MaximumLetThroughI2t { get; init; }
    public decimal ThermalDurationSeconds { get; init; }
    public bool EnergyEnvelopeVerified { get; init; }
    public string ThermalSource { get; init; } = "";

    /// <summary>
    /// Each number must be within its own closed range, and each source string must be non-null and
    /// at most 2000 characters; a null string makes the comparison null, so the check fails.
    /// EnergyEnvelopeVerified is not part of this check.
    /// </summary>
    public bool IsValid =>
        EvaluatedFaultAmps is >= 0 and <= 1_000_000
        && ClearingSeconds is >= 0 and <= 10_000
        && MaximumDisconnectSeconds is >= 0 and <= 10_000
        && DisconnectSource?.Length <= 2000 == true
        && ThermalCoefficient is >= 0 and <= 1000
        && MaximumLetThroughI2t is >= 0 and <= 1_000_000_000_000_000
        && ThermalDurationSeconds is >= 0 and <= 10_000
        && ThermalSource?.Length <= 2000 == true;
}
