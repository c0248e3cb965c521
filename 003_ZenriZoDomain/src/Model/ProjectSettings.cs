using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// DrawingScale is the denominator of the scale, so 50 means 1:50 and a 1000 mm wall prints as 20
/// mm. SecondaryUnit sits outside the positional parameters and is null unless set by an
/// initializer.
/// </summary>
public sealed record ProjectSettings(LengthUnit DisplayUnit, Length MergeTolerance, int DrawingScale = 50)
{
    /// <summary>
    /// Default relies on the parameter default for DrawingScale, so it is 1:50 with millimetres and
    /// a 20 mm merge tolerance; SecondaryUnit stays null.
    /// </summary>
    public static readonly ProjectSettings Default = new(
        DisplayUnit: LengthUnit.Millimetre,
        MergeTolerance: Length.Mm(20)
        );

    /// <summary>The primary display unit for lengths. This is used for labels and measurements.</summary>
    public LengthUnit DisplayUnit { get; init; } = DisplayUnit;

    /// <summary>The tolerance for merging endpoints (walls, object corners, labels). 
    /// Two points that are within this tolerance of each other are 
    /// considered the same for the purpose of snapping.</summary>
    public Length MergeTolerance { get; init; } = MergeTolerance;

    /// <summary>Denominator of the drawing scale (50 = 1:50). Only relevant for the printed plan, for dimensioning.</summary>
    public int DrawingScale { get; init; } = DrawingScale;

    /// <summary>
    /// The secondary display unit for lengths
    /// </summary>
    public LengthUnit? SecondaryUnit { get; init; }
}
