namespace ZenriZo.Domain.Persistence;

/// <summary>Смета на диске: один проект — один файл (project.json). Поля после RegionFactor
/// необязательны: старые файлы их не содержат.</summary>
internal sealed record EstimateDto(
    List<PlaceValueDto<bool>> Choices,
    Dictionary<string, decimal> WorkPrices,
    Dictionary<string, decimal> MaterialPrices,
    List<PlaceValueDto<decimal>> ManualQuantities,
    decimal RegionFactor,
    List<PlaceValueDto<bool>>? OwnWorks = null,
    List<string>? OwnMaterials = null,
    Dictionary<string, string>? MaterialLinks = null,
    List<NormDto>? DisabledNorms = null);
