/*
 * Immutable records hold walls, face surveys and height marks as plain values, and walls refer to
 * their start and end by Guid.
 */
using System;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Parameters after Height default to null, 0 or false, so a caller can leave them out.
/// </summary>
internal sealed record WallDto(
    Guid                        Id,
    Guid                        Start,
    Guid                        End,
    decimal                     Thickness,
    WallAlignment               Alignment,
    WallMaterial                Material,
    ElementStatus               Status,
    decimal?                    Height,
    FaceSurveyDto?              LeftSurvey     = null,
    FaceSurveyDto?              RightSurvey     = null,
    decimal?                    EndHeight       = null,
    decimal                     Bulge           = 0m,
    bool                        IsLoadBearing   = false);

internal sealed record FaceSurveyDto(
    decimal Bottom,
    decimal Middle,
    decimal Top);

/// <summary>
/// Both levels are nullable, so a mark may carry either, both or neither.
/// </summary>
internal sealed record HeightMarkDto(
    Guid      Id,
    decimal   X,
    decimal   Y,
    decimal?  FloorLevel,
    decimal?  CeilingHeight);
