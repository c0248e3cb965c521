/*
 * Plain value records of a circuit that name its consumers and optional panel only by Guid; Design
 * and Safety are null unless given, and RoutePointDto holds one X, Y pair.
 */
namespace ZenriZo.Domain.Persistence;

internal sealed record CircuitDto(
    Guid Id,
    string Name,
    List<Guid> Consumers,
    Guid? Panel,
    string Cable,
    decimal Voltage,
    int Phases,
    decimal DemandFactor,
    decimal BreakerAmps,
    int BreakerModules,
    decimal RcdMilliamps,
    int ProtectionModules,
    ZenriZo.Domain.Model.CableDesign? Design = null,
    ZenriZo.Domain.Model.ElectricalSafety? Safety = null);

internal sealed record RoutePointDto(decimal X, decimal Y);
