namespace ZenriZo.App.Editing;

/// <summary>Menu labels for a plan edit element.</summary>
public sealed record PlanEditTexts(string Move, string MoveCorner, string Delete, string AddWall);
