/*
 * Describes a named straight passage between two plan points, with a width, a height and a flag
 * for openings; IsValid bounds the name, sizes and coordinates.
 */
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

public sealed record Passage(
    PassageId Id,
    string Name,
    PlanPoint Start,
    PlanPoint End,
    decimal Width,
    decimal Height,
    bool IncludeOpenings)
{
    public string Source { get; init; } = "";

    /// <summary>
    /// Ends closer than 1 mm are rejected, so the passage always has a usable direction and length.
    /// </summary>
    public bool IsValid => Id.Value != Guid.Empty
        && !string.IsNullOrWhiteSpace(Name)
        && Name.Length <= 200
        && Width >= 1m
        && Width <= 100_000m
        && Height >= 1m
        && Height <= 100_000m
        && Start.X >= -1_000_000_000m
        && Start.X <= 1_000_000_000m
        && Start.Y >= -1_000_000_000m
        && Start.Y <= 1_000_000_000m
        && End.X >= -1_000_000_000m
        && End.X <= 1_000_000_000m
        && End.Y >= -1_000_000_000m
        && End.Y <= 1_000_000_000m
        && Start.DistanceTo(End) >= Length.Mm(1m)
        && Source is not null
        && Source.Length <= 2000;
}
