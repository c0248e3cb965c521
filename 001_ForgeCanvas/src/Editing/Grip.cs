using ForgeCanvas.Scene;
using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>An editing grip (control point of a geometry) exposed by an item.</summary>
public readonly record struct Grip(int Id, Point Position, GripKind Kind);
