using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// One room's finishes and their measures: floor, walls and skirting, the ceiling and its
/// cornice, and the floor covering's regions.
/// </summary>
public sealed record RoomFinishLine(
    FloorId Floor,
    int Number,
    Room Room,
    CatalogFinish? FloorFinish,
    CatalogFinish? WallFinish,
    CatalogFinish? Skirting,
    decimal FloorArea,
    decimal WallArea,
    decimal SkirtingLength)
{
    /// <summary>What the ceiling is finished in.</summary>
    public CatalogFinish? CeilingFinish { get; init; }

    /// <summary>The ceiling's layout.</summary>
    public CeilingFinishLayout? CeilingLayout { get; init; }

    /// <summary>What the cornice is.</summary>
    public CatalogFinish? Cornice { get; init; }

    /// <summary>The ceiling's area.</summary>
    public decimal CeilingArea { get; init; }

    /// <summary>The floor covering's regions.</summary>
    public IReadOnlyList<FloorFinishRegion> FloorRegions { get; init; } = [];

    /// <summary>The cornice's length.</summary>
    public decimal CorniceLength { get; init; }

    /// <summary>Whether a cornice with any work is chosen.</summary>
    public bool HasCornice => Cornice is { Works.IsEmpty: false };

    /// <summary>Whether a skirting with any work is chosen.</summary>
    public bool HasSkirting => Skirting is { Works.IsEmpty: false };
}
