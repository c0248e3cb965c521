namespace ZenriZo.Domain.Estimating;

/// Insumo — entrada do `MATERIALS_CATALOG` do v8 (conta dos serviços).
internal sealed record MaterialDto(string Code, string Name, string Unit,
    decimal Package, string PackageName, decimal Waste, decimal? Bar = null);
