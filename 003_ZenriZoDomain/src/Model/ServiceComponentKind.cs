/*
 * Fourteen service component kinds. ServiceChecks accepts Riser, Tee and Inspection as sewer drain
 * targets.
 */
namespace ZenriZo.Domain.Model;

public enum ServiceComponentKind
{
    Riser,
    Collector,
    Valve,
    Filter,
    Meter,
    Elbow,
    Tee,
    Coupling,
    Inspection,
    Box,
    Hatch,
    Fan,
    SupplyVent,
    RadiatorSection,
}
