/*
 * Holds the tiling settings stored in a project document; origin coordinates are optional.
 */
namespace ZenriZo.Domain.Persistence;

using ZenriZo.Domain.Model;

internal sealed record TilingDto(
    decimal Length,
    decimal Width,
    decimal Gap,
    double Angle,
    decimal RowOffset,
    TilingPattern Pattern,
    decimal? OriginX,
    decimal? OriginY,
    bool ReuseOffcuts,
    decimal MinimumCut);
