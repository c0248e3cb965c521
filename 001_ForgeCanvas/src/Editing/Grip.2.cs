using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>A known editable geometric location on a canvas item.</summary>
public readonly record struct Grip(int Id, Point Position, GripKind Kind);
