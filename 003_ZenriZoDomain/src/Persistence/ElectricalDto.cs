/*
 * Saved form of the electrical plan; the low-voltage line list is optional, so a file without it
 * still reads.
 */
namespace ZenriZo.Domain.Persistence;
internal sealed record ElectricalDto(List<CircuitDto> Circuits, List<CableRouteDto> Routes,
    List<LightingLinkDto> Links, List<LowVoltageLineDto>? LowVoltageLines = null);
internal sealed record LowVoltageLineDto(Guid Id, string Name, ZenriZo.Domain.Model.LowVoltageSystem System,
    List<Guid> Consumers, Guid? Panel, string Cable);
