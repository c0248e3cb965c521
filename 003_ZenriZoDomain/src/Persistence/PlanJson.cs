/*
 * Declares the plain records that rooms, notes and custom sheets are stored as, with decimal
 * coordinates and optional nullable parts.
 */
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Every parameter after CeilingHeight defaults to null, so a room can be built from id, seed
/// point, name, type and ceiling height alone.
/// </summary>
internal sealed record RoomDto(
    Guid Id,
    decimal SeedX,
    decimal SeedY,
    string Name,
    RoomType Type,
    decimal? CeilingHeight,
    string? FloorFinish = null,
    string? WallFinish = null,
    string? SkirtingFinish = null,
    string? CeilingFinish = null,
    string? CorniceFinish = null,
    WallFinishDto? WallLayout = null,
    RoughDto? Rough = null,
    LightingDesign? Lighting = null,
    BathroomSettings? Bathroom = null,
    RoomClimate? Climate = null);

/// <summary>
/// Sheet is optional and defaults to null.
/// </summary>
internal sealed record NoteDto(Guid Id, decimal TargetX, decimal TargetY, decimal ShelfX, decimal ShelfY, string Text, Guid? Sheet = null);

internal sealed record CustomSheetDto(Guid Id, string Name, PlanView View);
