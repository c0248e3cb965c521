using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Text.Json;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.Domain.Persistence;

#region Persistence DTOs

/// <summary>JSON mirror of the rough parameters and work zones of a project.</summary>
internal sealed record RoughDto(
    decimal MinimumPlasterLayer,
    decimal AssumedPlasterLayer,
    bool ScreedToLevel,
    decimal ScreedThickness,
    decimal FinishedFloorLevel,
    decimal CoveringThickness,
    decimal AdditionalLayers,
    decimal AssumedBaseLevel,
    List<WorkZoneDto> Zones,
    decimal BeaconPitch = 1500m,
    bool WithBeacons = true,
    bool PlasterMesh = false,
    bool CheckProductLimits = true,
    bool IsConfigured = false);

/// <summary>JSON mirror of one work zone.</summary>
internal sealed record WorkZoneDto(
    Guid Id, string Name, WorkZoneKind Kind, FinishSurface Surface, string Code,
    List<PointDto> Outline, WallZoneDto? Face, decimal? Thickness, decimal WallUpturn);

/// <summary>JSON mirror of the local wall face a zone sits on.</summary>
internal sealed record WallZoneDto(
    Guid Wall, WallSide Side, decimal Start, decimal End, decimal Bottom, decimal Top);

/// <summary>JSON mirror of one point.</summary>
internal sealed record PointDto(decimal X, decimal Y);

#endregion
