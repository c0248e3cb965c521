using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

/// <summary>How the estimate is rendered: what goes into the release and how it is told.</summary>
public sealed record AlbumSettings(
    string? Title,
    string? Subtitle,
    string? Author,
    string? LogoAttachment,
    ImmutableArray<AlbumPart> Parts,
    AlbumPaper PlanPaper,
    bool WithPrices,
    int? TileScale = null)
{
    /// <summary>Every part, plans on A3, with prices.</summary>
    public static readonly AlbumSettings Default = new(null, null, null, null,
        [.. Enum.GetValues<AlbumPart>()], AlbumPaper.A3, true);
}
