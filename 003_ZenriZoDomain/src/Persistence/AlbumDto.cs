using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

/// <summary>Полная картинка альбома на диске.</summary>
internal sealed record AlbumDto(
    string Title,
    string Subtitle,
    string Author,
    string Logo,
    List<AlbumPart> Parts,
    AlbumPaper PlanPaper,
    bool WithPrices,
    int? TileScale = null);
