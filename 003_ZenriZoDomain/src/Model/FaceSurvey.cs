using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A wall face surveyed at three heights — bottom, middle and top. A wall leans,
/// so the face is not plumb, and the survey records by how much.
/// </summary>
public sealed record FaceSurvey(Length Bottom, Length Middle, Length Top)
{
    /// <summary>The spread between the measurements — for the plasterwork, the missing material.</summary>
    public Length Spread => Length.Max(Length.Max(Bottom, Middle), Top)
                          - Length.Min(Length.Min(Bottom, Middle), Top);

    /// <summary>
    /// The lean of the wall: the top measurement minus the bottom one.
    /// </summary>
    public Length Lean => Top - Bottom;

    /// <summary>
    /// The thickness the wall will have to be plastered at to be flat — the spread
    /// plus the minimum plaster layer, for the budget to carry the need for material.
    /// </summary>
    public Length PlasterThickness(Length minimumLayer) => Spread + minimumLayer;
}
