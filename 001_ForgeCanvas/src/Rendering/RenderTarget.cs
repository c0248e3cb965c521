namespace ForgeCanvas.Rendering;

/// <summary>Where a render goes: the editor's screen or paper.</summary>
public enum RenderTarget
{
    Screen,
    Print,
}
