using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>One wall surface a work zone belongs to.</summary>
public sealed record WallZoneFace(WallId Wall, WallSide Side, Length Start, Length End, Length Bottom, Length Top);
