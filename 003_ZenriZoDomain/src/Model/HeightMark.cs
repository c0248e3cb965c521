using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>Strongly typed identity of a floor/elevation level reference.</summary>
public readonly record struct HeightMarkId(Guid Value)
{
    /// <summary>Creates a new unique height mark identity.</summary>
    public static HeightMarkId New() => new(Guid.NewGuid());
}

/// <summary>Named construction elevation for a position on the plan.</summary>
public sealed record HeightMark(HeightMarkId Id, PlanPoint Position, Length? FloorLevel, Length? CeilingHeight);
