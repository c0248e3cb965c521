using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence;


/// <summary>Serialization-only mirror of <see cref="Opening"/> for project persistence.</summary>
internal sealed record OpeningDto(
    Guid Id,
    Guid Wall,
    OpeningKind Kind,
    decimal CenterOffset,
    decimal Width,
    decimal Height,
    decimal SillHeight,
    ElementStatus Status,
    bool HingeAtEnd = false,
    bool SwingsLeft = false,
    decimal NicheDepth = 0,
    bool NicheOnLeft = false,
    WindowFinishDto? Window = null,
    DoorFinishDto? Door = null);

/// <summary>Serialization-only mirror of <see cref="WindowFinish"/>.</summary>
internal sealed record WindowFinishDto(bool SillBoard, bool Drip);

/// <summary>Serialization-only mirror of <see cref="DoorFinish"/>.</summary>
internal sealed record DoorFinishDto(DoorTrimSides Trim, decimal FrameDepth);
