/*
 * Declares a positional record that carries one fixture's placement, size, electrical, lighting,
 * cost and bathroom data within the persistence namespace.
 */
namespace ZenriZo.Domain.Persistence;

using ZenriZo.Domain.Model;

/// <summary>
/// Omitted trailing arguments default to zero, power factor 1, general lighting included and null
/// optional parts; record equality compares FurnitureOpenings by list reference, not contents.
/// </summary>
internal sealed record FixtureDto(Guid Id, string Type, decimal X, decimal Y, decimal Width, decimal Depth,
    double Rotation, decimal Height, decimal Elevation, string Label, int Places,
    decimal PowerWatts = 0m, decimal PowerFactor = 1m, decimal ServiceDepth = 0m,
    bool StandsOnLegs = false, decimal PurchasePrice = 0m, Guid? AttachedTo = null,
    decimal LuminousFluxLumens = 0m, bool IncludedInGeneralLighting = true,
    BathingSettings? Bathing = null, BathroomEquipment? BathroomEquipment = null,
    List<FixtureOpening>? FurnitureOpenings = null,
    ElectricalEquipmentSurfaceMaterial SurfaceMaterial = ElectricalEquipmentSurfaceMaterial.Unspecified);
