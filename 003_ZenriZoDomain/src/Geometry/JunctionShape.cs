using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// 接続点（ノード）の形状: 補正で拡張した外周頂点列と優越壁。
/// </summary>
public sealed record JunctionShape(
    NodeId Node,
    System.Collections.Immutable.ImmutableArray<Vec2> Outline,
    WallId Dominant);
