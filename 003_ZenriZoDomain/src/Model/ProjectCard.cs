/*
 * Immutable descriptive card for a project; Empty leaves every optional field null and uses
 * HouseType.Unknown.
 */
namespace ZenriZo.Domain.Model;

public sealed record ProjectCard(
    string? Address,
    HouseType HouseType,
    int? YearBuilt,
    int? Floor,
    int? Storeys,
    string? Notes)
{
    public static readonly ProjectCard Empty = new(null, HouseType.Unknown, null, null, null, null);
}
