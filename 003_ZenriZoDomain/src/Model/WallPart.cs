namespace ZenriZo.Domain.Model;

/// <summary>
/// One wall that replaced a stretch of a split wall, From and To measured in millimetres along
/// the original wall's axis from its start.
/// </summary>
public sealed record WallPart(WallId Wall, double From, double To);
