using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A raster plan attached as a REFERENCE beneath the drawing — vectors live in the
/// outline; the raster stays in its own attachment. Placement is the PIXEL's contract:
/// origin in Plan coords = the corner of the IMAGE's top-left (in the drawing's own *y↓*
/// system), <see cref="MillimetresPerPixel"/> the scale.
/// <see cref="PixelWidth"/> and <see cref="PixelHeight"/> are the image's size in pixels —
/// zero = unknown.
/// </summary>
public sealed record Underlay(
    string Attachment,
    PlanPoint Origin,
    decimal MillimetresPerPixel,
    int PixelWidth,
    int PixelHeight,
    double Opacity = 0.5,
    bool IsVisible = true)
{
    /// <summary>The image's top-left, in plan.</summary>
    public Vec2 TopLeft => Origin.ToVec2();

    /// <summary>The image's bottom-right, in the drawing's own y↓ system (the corner of the pixel (width, height)).</summary>
    public Vec2 BottomRight => Origin.ToVec2()
        + new Vec2(PixelWidth, PixelHeight) * (double)MillimetresPerPixel;

    /// <summary>
    /// The scale is born of the TOTAL WIDTH of the image; the height follows the
    /// image's aspect.
    /// </summary>
    public static Underlay Place(string attachment, int pixelWidth, int pixelHeight, Length width)
        => new(attachment, PlanPoint.Mm(0, 0), width.Millimetres / pixelWidth, pixelWidth, pixelHeight);

    /// <summary>
    /// Calibration in two pixels: the segment between them corresponds to <paramref name="realDistance"/>.
    /// Returns a NEW underlay (immutable); the origin is re-expressed so that the scale and
    /// the segment agree — what you indicate is what is real.
    /// </summary>
    public Underlay Calibrate(PlanPoint first, PlanPoint second, Length realDistance)
    {
        // Both points are in the underlay's current units, so this distance is the segment's
        // length before calibration.
        Length pixels = first.DistanceTo(second);
        // A zero length would divide by zero in the ratio below.
        if (pixels.IsPositive is false || realDistance.IsPositive is false)
            throw new ArgumentException(
                "The calibration points must differ and the real distance must be positive.");

        // This is a correction factor, not an absolute scale. For example, a 100-unit segment that
        // is really 2000 mm gives 20.
        decimal factor = realDistance.Millimetres / pixels.Millimetres;

        // the origin's new position, scaled about the first point
        Vec2 o = first.ToVec2();
        // Scaling about the first point keeps that point where it was. With a factor of 2, an
        // origin 10 away from it ends up 20 away.
        Vec2 newOrigin = o + (Origin.ToVec2() - o) * (double)factor;

        // The scale multiplies, so repeated calibrations compound. The pixel size, opacity and
        // visibility carry over unchanged.
        return this with { Origin = PlanPoint.FromComputed(newOrigin), MillimetresPerPixel = MillimetresPerPixel * factor };
    }
}
