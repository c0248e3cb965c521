namespace ForgeCanvas.Editing;

/// <summary>What a <see cref="Grip"/> controls, which also decides how it is drawn.</summary>
public enum GripKind
{
    Vertex,
    Endpoint,
    Midpoint,
    ArcMidpoint,
    Center,
    Size,
    Edge,
    Move,
    Rotation,
}
