namespace ZenriZo.Domain.Persistence;

/// <summary>Пара «работа — материал» норматива на диске. Само согласие живёт в Choices
/// и восстанавливается там без дубля; этот список — только о записях, которые выключили
/// в смете после загрузки.</summary>
internal sealed record NormDto(string Work, string Material);
