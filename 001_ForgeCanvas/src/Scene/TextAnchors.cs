namespace ForgeCanvas.Scene;

/// <summary>Which edge of a text sits on its anchor point horizontally.</summary>
public enum HorizontalAnchor
{
    Left,
    Center,
    Right,
}

/// <summary>Which line of a text sits on its anchor point vertically.</summary>
public enum VerticalAnchor
{
    Baseline,
    Top,
    Middle,
    Bottom,
}
