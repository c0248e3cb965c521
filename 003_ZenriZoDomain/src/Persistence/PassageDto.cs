namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Fiziska gataka starp telpām. Skaitļi ir milimetros.
/// </summary>
internal sealed record PassageDto(
    Guid Id,
    string Name,
    decimal StartX,
    decimal StartY,
    decimal EndX,
    decimal EndY,
    decimal Width,
    decimal Height,
    bool IncludeOpenings,
    string Source = "");
