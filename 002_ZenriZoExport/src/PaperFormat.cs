/*
 * Turns a paper size and orientation into a width and height in millimetres: Sides gives the short
 * and long edge, and portrait puts the short edge across.
 */
namespace ZenriZo.Export;

/// <summary>A sheet of paper turned one way up; width and height in millimetres.</summary>
public sealed record PaperFormat(PaperSize Size, PaperOrientation Orientation)
{
    public static PaperFormat A4Portrait { get; } = new(PaperSize.A4, PaperOrientation.Portrait);
    public static PaperFormat A3Landscape { get; } = new(PaperSize.A3, PaperOrientation.Landscape);

    public float Width => Orientation == PaperOrientation.Portrait ? Sides.Short : Sides.Long;
    public float Height => Orientation == PaperOrientation.Portrait ? Sides.Long : Sides.Short;

    /// <summary>
    /// A size with no case here throws when Width or Height is read, not when the record is
    /// created.
    /// </summary>
    private (float Short, float Long) Sides => Size switch
    {
        PaperSize.A4 => (210, 297),
        PaperSize.A3 => (297, 420),
        PaperSize.A1 => (594, 841),
        _ => throw new ArgumentOutOfRangeException(nameof(Size), Size, null)
    };
}
