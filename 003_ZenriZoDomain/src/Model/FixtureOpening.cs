/*
 * Holds a fixture opening's kind, placement, size, angle and vertical range, and checks each field
 * against fixed bounds.
 */
namespace ZenriZo.Domain.Model;

public sealed record FixtureOpening(
    Guid Id, string Name, FixtureOpeningKind Kind,
    decimal Offset, decimal Width, decimal Travel, double Angle, decimal Bottom, decimal Height)
{
    /// <summary>
    /// Each bound is inclusive; Offset alone may be negative, while Width and Travel must be at
    /// least 1.
    /// </summary>
    public bool IsValid =>
        Id != Guid.Empty
        && !string.IsNullOrWhiteSpace(Name) && Name.Length <= 200
        && Enum.IsDefined(Kind)
        && Offset is >= -100000 and <= 100000
        && Width is >= 1 and <= 100000
        && Travel is >= 1 and <= 100000
        && Angle is >= 0.1 and <= 180
        && Bottom is >= 0 and <= 100000
        && Height is >= 0 and <= 100000;
}
