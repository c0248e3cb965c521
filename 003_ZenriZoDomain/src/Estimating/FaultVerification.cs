/*
 * Checks a circuit's fault protection in two independent parts, disconnection time and thermal
 * let-through. Each part is null when its inputs are incomplete, and everything is null without
 * fault protection.
 */
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

public sealed record FaultVerification(bool? DisconnectionPassed, bool? ThermalPassed, decimal? ThermalLimit)
{
    public static FaultVerification Of(PlanVariant plan, ElectricalCircuit circuit, CableCalculation? calculation = null)
    {
        if (circuit.Design?.FaultProtection is not { } protection)
        {
            return new FaultVerification(null, null, null);
        }
        // A CableCalculation is built only when the caller passes none.
        calculation ??= CableCalculation.Of(plan, circuit);
        // Evaluated fault current must not exceed the calculated minimum and must be within 1% of
        // it, or at least 0.001. For 200 A, values from 198 to 200 qualify.
        var hasCurrentPair = protection.MaximumDisconnectSeconds > 0m
            && protection.ClearingSeconds > 0m
            && calculation.MinimumFaultAmps is { } calculatedFault
            && protection.EvaluatedFaultAmps > 0m
            && protection.EvaluatedFaultAmps <= calculatedFault
            && Math.Abs(protection.EvaluatedFaultAmps - calculatedFault) <= Math.Max(0.001m, calculatedFault * 0.01m)
            && !string.IsNullOrWhiteSpace(protection.DisconnectSource);
        var hasThermalPair = protection.ThermalCoefficient > 0m
            && protection.MaximumLetThroughI2t > 0m
            && protection.ThermalDurationSeconds is > 0m and <= 5m
            && protection.EnergyEnvelopeVerified
            && circuit.Design.ShortCircuitAmps > 0m
            && !string.IsNullOrWhiteSpace(protection.ThermalSource);
        // ThermalCoefficient squared times Section squared; 115 and 2.5 give 13225 × 6.25 =
        // 82656.25. The thermal check passes when the let-through does not exceed this.
        var limit = hasThermalPair ? protection.ThermalCoefficient * protection.ThermalCoefficient * circuit.Design.Section * circuit.Design.Section : (decimal?)null;
        return new FaultVerification(
            hasCurrentPair ? protection.ClearingSeconds <= protection.MaximumDisconnectSeconds : null,
            hasThermalPair ? protection.MaximumLetThroughI2t <= limit!.Value : null,
            limit);
    }
}
