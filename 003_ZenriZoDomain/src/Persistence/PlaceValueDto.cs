namespace ZenriZo.Domain.Persistence;

/// <summary>Значение работы, привязанное к комнате; Room: null — запись вне комнаты.</summary>
internal sealed record PlaceValueDto<T>(string Work, Guid? Room, T Value);
