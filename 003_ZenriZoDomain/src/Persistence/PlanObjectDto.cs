using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

// Plan-objektet i filen. Decimalfälten mappar 1:1 mot domän-`decimal`.
// `Label` är en fri etikett, `Status` elementets status och
// `ElectricalPanel` elcentralens inställningar (valfri).
internal sealed record PlanObjectDto(
    Guid Id,
    PlanObjectKind Kind,
    decimal X,
    decimal Y,
    decimal Width,
    decimal Depth,
    double Rotation,
    string? Label,
    ElementStatus Status,
    ElectricalPanelSettings? ElectricalPanel = null);

// `Kind` = dimensionstypen som sträng. `FromX`..`ToY`, `Wall` och `Side`
// är valfria och null när de saknas.
internal sealed record DimensionDto(
    Guid Id,
    string Kind,
    decimal Offset,
    decimal? FromX = null,
    decimal? FromY = null,
    decimal? ToX = null,
    decimal? ToY = null,
    Guid? Wall = null,
    WallSide? Side = null);

/// <summary>
/// A corner point in the file, found again by its Id. X and Y are decimal, like the plan object's
/// fields, so a position saved and loaded keeps its exact value with no floating-point drift.
/// </summary>
internal sealed record NodeDto(Guid Id, decimal X, decimal Y);
