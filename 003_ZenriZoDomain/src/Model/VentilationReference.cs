namespace ZenriZo.Domain.Model;

/// <summary>
/// A recommendation of how a dwelling's air is exchanged: the air changes applied to a room, and the
/// flows per person, per square metre and per room that go with them.
/// </summary>
public sealed record VentilationReference
{
    /// <summary>Creates a reference.</summary>
    public VentilationReference(
        VentilationReferenceKind Kind,
        decimal AirChanges,
        decimal PerPerson,
        decimal PerSquareMetre,
        decimal Minimum,
        decimal ApartmentAirChanges,
        string Source)
    {
        this.Kind = Kind;
        this.AirChanges = AirChanges;
        this.PerPerson = PerPerson;
        this.PerSquareMetre = PerSquareMetre;
        this.Minimum = Minimum;
        this.ApartmentAirChanges = ApartmentAirChanges;
        this.Source = Source;
    }

    /// <summary>The system type this recommendation assumes.</summary>
    public VentilationReferenceKind Kind { get; init; }

    /// <summary>Fresh air required as full changes of a room's air every hour.</summary>
    public decimal AirChanges { get; init; }

    /// <summary>Fresh air required per occupant, in cubic metres per hour.</summary>
    public decimal PerPerson { get; init; }

    /// <summary>Fresh air required per square metre of the room's whole floor, in cubic metres per hour.</summary>
    public decimal PerSquareMetre { get; init; }

    /// <summary>A flat per-room minimum, in cubic metres per hour.</summary>
    public decimal Minimum { get; init; }

    /// <summary>Dwelling-unit changes per hour, met at the dwelling's whole air volume.</summary>
    public decimal ApartmentAirChanges { get; init; }

    /// <summary>The convention behind the figures.</summary>
    public string Source { get; init; }

    /// <summary>Whether the apartment-level changes require the dwelling's air volume.</summary>
    public bool RequiresApartmentVolume => ApartmentAirChanges > 0;

    /// <summary>The published recommendation for a ventilation convention.</summary>
    public static VentilationReference Of(VentilationReferenceKind kind) => EngineeringReferences.Ventilation(kind);

    /// <summary>
    /// Writes this recommendation's figures onto a room's design conditions and enables ventilation there.
    /// </summary>
    /// <remarks>
    /// A reference that states its air changes per dwelling — rather than per room — needs the
    /// dwelling's air volume, which no single room holds; without a volume in range the call is refused,
    /// and the room's minimum airflow is derived from that volume.
    /// </remarks>
    public RoomClimate Apply(RoomClimate design, decimal? apartmentVolume = null)
    {
        // The dwelling-level rate only makes sense against a whole-dwelling volume, so a missing,
        // zero, negative or absurdly large volume is refused here rather than producing a zero or
        // runaway minimum.
        if (RequiresApartmentVolume
            && apartmentVolume is not (> 0m and <= 1_000_000m))
        {
            throw new ArgumentOutOfRangeException(nameof(apartmentVolume));
        }

        // Every ventilation field is overwritten, so figures left by an earlier reference never
        // survive a later Apply.
        return design with
        {
            VentilationEnabled = true,
            RequiredAirChanges = AirChanges,
            AirflowPerPerson = PerPerson,
            AirflowPerSquareMetre = PerSquareMetre,
            MinimumAirflow = RequiresApartmentVolume ? apartmentVolume!.Value * ApartmentAirChanges : Minimum,
            VentilationSource = Source,
        };
    }
}
