using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Persistence;

/// <summary>DrawingScale — знаменатель формата листа ЧЕРТЕЖА ПЛАНА (M1:(знаменатель)):
/// бумага показывает известную долю реального размера, печать стоит в масштаб.
/// Необязательная отступка в конце: старые файлы без ключа встречаются.</summary>
internal sealed record SettingsDto(
    LengthUnit DisplayUnit,
    decimal MergeTolerance,
    int DrawingScale = 50,
    // Обе величины сразу, необязательная отступка в конце: старые
    // файлы её не содержат. null — показывать одну DisplayUnit.
    LengthUnit? SecondaryUnit = null);
