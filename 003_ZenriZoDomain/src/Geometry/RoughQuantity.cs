using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// The rough-in work of one zone. <see cref="Area"/> is the whole zone area and
/// <see cref="CubicMetres"/> is the whole volume.
/// <para>
/// <see cref="MinimumThickness"/> and <see cref="MaximumThickness"/> bracket the rough
/// thickness over the zone. <see cref="InsufficientHeight"/> is set where the available
/// height does not allow the minimum rough thickness.
/// </para>
/// <see cref="Basis"/> is the reference surface the thickness is measured from.
/// </summary>
public sealed record RoughQuantity(
    string Code,
    WorkZoneKind Kind,
    FinishSurface Surface,
    decimal Area,
    decimal CubicMetres,
    decimal MinimumThickness,
    bool InsufficientHeight)
{
    /// <summary>
    /// Zero unless set; the positional constructor leaves it unset.
    /// </summary>
    public decimal MaximumThickness { get; init; }

    /// <summary>
    /// Guid.Empty unless set at construction.
    /// </summary>
    public Guid Zone { get; init; }

    /// <summary>
    /// The enum's default unless set, so a quantity built without it reports that default basis.
    /// </summary>
    public RoughBasis Basis { get; init; }

    /// <summary>Metres of profile along the base's wall-facing edge; 0 where none is measured.</summary>
    public decimal BeaconProfiles { get; init; }

    /// <summary>Square metres of zone with a laid mesh; 0 where none is measured.</summary>
    public decimal MeshArea { get; init; }

    /// <summary>
    /// The lower bound for the finish laid on the zone, in metres; <c>null</c> where
    /// no such bound applies.
    /// </summary>
    public decimal? UnderTileMinimum { get; init; }
}
