using ForgeCanvas.Rendering;
using ZenriZo.Domain.Model;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// Line weights and fills for a plan sheet. Line weights are given in paper millimetres.
/// </summary>
public static class PlanStyles
{
    /// <summary>Thick walls (from 12 cm up) get a single black line.</summary>
    public static readonly StrokeStyle WallFace = new(SKColors.Black, LineWeight.PaperMillimetres(0.5));
    /// <summary>Thin partitions get a finer line.</summary>
    public static readonly StrokeStyle WallFaceThin = new(SKColors.Black, LineWeight.PaperMillimetres(0.25));
    /// <summary>Dimension lines and their labels.</summary>
    public static readonly StrokeStyle Dimension = new(new SKColor(0x20, 0x20, 0x20), LineWeight.PaperMillimetres(0.18));

    /// <summary>A calm fill per material. Walls are mostly edges, so the fill never dominates.</summary>
    public static FillStyle FillFor(WallMaterial material) => material switch
    {
        WallMaterial.Concrete => new FillStyle(new SKColor(0xB8, 0xB8, 0xB0)),
        WallMaterial.Brick => new FillStyle(new SKColor(0xC9, 0x8B, 0x6B)),
        WallMaterial.Block => new FillStyle(new SKColor(0x8C, 0x8C, 0x8C)),
        WallMaterial.Plasterboard => new FillStyle(new SKColor(0xE6, 0xE2, 0xD6)),
        WallMaterial.Wood => new FillStyle(new SKColor(0xD8, 0xB9, 0x8A)),
        WallMaterial.Glass => new FillStyle(new SKColor(0xCF, 0xE6, 0xF2)),
        _ => new FillStyle(new SKColor(0xC8, 0xC8, 0xC8)),
    };

    /// <summary>Yellow marks what is demolished, red what is new; anything else keeps its ordinary face.</summary>
    public static FillStyle FillFor(Wall wall, ElementStatus? emphasised) =>
        wall.Status == emphasised
            ? new FillStyle(wall.Status == ElementStatus.Demolished
                ? new SKColor(0xFF, 0xE9, 0x9A)
                : new SKColor(0xE5, 0x5B, 0x4A))
            : FillFor(wall.Material);

    /// <summary>
    /// An emphasised demolished wall gets a dashed face; every other wall keeps its ordinary one.
    /// </summary>
    public static StrokeStyle FaceFor(Wall wall, ElementStatus? emphasised)
    {
        // The plain face comes first so the dashed variant keeps the same weight, thin below 120
        // mm and thick from there.
        var face = FaceFor(wall);
        // Only a demolished wall that is also the emphasised status is dashed; a new wall under
        // emphasis keeps a solid face and is marked by fill alone.
        return wall.Status == emphasised && wall.Status == ElementStatus.Demolished
            ? face with { Dashes = [3, 2] }
            : face;
    }

    /// <summary>
    /// Thick walls (at least 120 mm) get a black single outline; thinner ones get a thinner line.
    /// </summary>
    public static StrokeStyle FaceFor(Wall wall) =>
        wall.Thickness.Millimetres < 120 ? WallFaceThin : WallFace;
}
