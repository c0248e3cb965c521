using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A plan variant's own cut list for one linear material: the pieces wanted, the saw kerf and
/// where the list came from.
/// </summary>
public sealed record ProfileCutList(
    string MaterialCode,
    decimal KerfMillimetres,
    string Source,
    ImmutableArray<ProfileCutDetail> Details)
{
    /// <summary>
    /// A material code, a kerf of 0–100 mm, a source text of at most 2000 characters and 1 to
    /// 1000 valid detail rows.
    /// </summary>
    [JsonIgnore]
    public bool IsValid =>
        !string.IsNullOrWhiteSpace(MaterialCode) && MaterialCode.Length <= 120
        && KerfMillimetres is >= 0m and <= 100m
        && Source is not null && Source.Length <= 2000
        && !Details.IsDefaultOrEmpty && Details.Length <= 1000
        && Details.All(detail => detail is not null && detail.IsValid);
}

/// <summary>One row of a cut list: a named piece length wanted Quantity times.</summary>
public sealed record ProfileCutDetail(string Name, decimal Millimetres, int Quantity)
{
    [JsonIgnore]
    public bool IsValid =>
        !string.IsNullOrWhiteSpace(Name) && Name.Length <= 200
        && Millimetres is > 0m and <= 100000m
        && Quantity is >= 1 and <= 2000;
}

/// <summary>Pieces that fit no stock length, reported beside the cut.</summary>
public sealed record UncutPiece(string Name, decimal Millimetres, int Quantity);
