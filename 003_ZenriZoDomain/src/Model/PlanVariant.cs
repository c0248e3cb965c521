using System.Collections.Immutable;

using ZenriZo.Domain.Estimating;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Eine Planungsvariante: das gesamte darstellbare Geschoss inkl. Beschriftung und
/// Bemassung (Überbestimmung ist hier natürlich ausdrücklich erwünscht) — aber keine
/// Stückliste oder Ähnliches.
/// </summary>
public sealed record PlanVariant(VariantId Id, string Name, WallGraph Walls)
{
    /// <summary>The internal id of the variant.</summary>
    public VariantId Id { get; init; } = Id;

    /// <summary>The name of the variant.</summary>
    public string Name { get; init; } = Name;

    /// <summary>The wall graph of the variant.</summary>
    public WallGraph Walls { get; init; } = Walls;

    /// <summary>The individually set dimensioning.</summary>
    public ImmutableDictionary<DimensionId, PlanDimension> Dimensions { get; init; } = ImmutableDictionary<DimensionId, PlanDimension>.Empty;

    /// <summary>Columns, beams, vent pipes, openings, fireplace, sewer riser etc.</summary>
    public ImmutableDictionary<PlanObjectId, PlanObject> Objects { get; init; } = ImmutableDictionary<PlanObjectId, PlanObject>.Empty;

    /// <summary>Height indications (lintel, ceiling beam, ceiling, fall) with a free position.</summary>
    public ImmutableDictionary<HeightMarkId, HeightMark> HeightMarks { get; init; } = ImmutableDictionary<HeightMarkId, HeightMark>.Empty;

    /// <summary>Free-standing text notes in the plan with position, rotation, size and display mode.</summary>
    public ImmutableDictionary<PlanNoteId, PlanNote> Notes { get; init; } = ImmutableDictionary<PlanNoteId, PlanNote>.Empty;

    /// <summary>Furnishing items (free position/rotation).</summary>
    public ImmutableDictionary<FixtureId, Fixture> Fixtures { get; init; } = ImmutableDictionary<FixtureId, Fixture>.Empty;

    /// <summary>Electrical installation (switches, sockets, outlets with a wall assignment).</summary>
    public ElectricalPlan Electrical { get; init; } = new ElectricalPlan();

    /// <summary>Building services (gas meter, gas riser, drinking-water supply, waste connection).</summary>
    public BuildingServices Services { get; init; } = new BuildingServices();

    /// <summary>
    /// The plan checks (gaps, collisions and the rest) with their individual
    /// strictness flags. Stored in the variant.
    /// </summary>
    public PlanCheckSettings CheckSettings { get; init; } = new PlanCheckSettings();

    /// <summary>The profile cut lists of the variant.</summary>
    public ImmutableArray<ProfileCutList> ProfileCuts { get; init; } = ImmutableArray<ProfileCutList>.Empty;

    /// <summary>All openings in walls (doors, hearths, pass-throughs).</summary>
    public ImmutableArray<Passage> Passages { get; init; } = ImmutableArray<Passage>.Empty;

    /// <summary>
    /// Rooms, like the other collections here, starts empty rather than null, so a variant built
    /// from only id, name and walls can be enumerated without null checks. All keyed collections
    /// are immutable dictionaries, so each change goes through a with expression and yields a new
    /// variant instead of altering a shared one. Electrical, Services and CheckSettings are created
    /// fresh per instance by their initializers, so two variants built this way never share those
    /// objects. ProfileCuts and Passages use ImmutableArray, whose default value is not Empty; the
    /// initializers set Empty so a variant never holds a default array that throws on enumeration.
    /// Passages are wall openings and are kept apart from Objects, which hold free-standing
    /// elements such as floor openings keyed by PlanObjectId.
    /// </summary>
    public ImmutableDictionary<RoomId, Room> Rooms { get; init; } = ImmutableDictionary<RoomId, Room>.Empty;
}
