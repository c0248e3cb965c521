using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>One section of the wall being entered, as the side panel lists
/// it.</summary>
public sealed record WallSectionRow(System.Guid Id, string Label)
{
    /// <summary>
    /// Controls that display items by ToString show the label.
    /// </summary>
    public override string ToString() => Label;
}

/// <summary>One face of an existing wall, for starting a wall on it.</summary>
public sealed record WallFaceOption(
    WallId Wall,
    ZenriZo.Domain.Geometry.WallSide Side,
    string Label,
    ZenriZo.Domain.Units.Length Length)
{
    /// <summary>
    /// The label is shown in lists, while Wall, Side and Length carry the choice.
    /// </summary>
    public override string ToString() => Label;
}
