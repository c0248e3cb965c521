using System.Collections.Immutable;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Settings for rough plastering and screeding. The minimum plaster layer defaults to 5 mm.
/// </summary>
public sealed record RoughSettings
{
    /// <summary>
    /// Lower bound for the plaster layer; kept separate from the assumed layer, which only feeds
    /// estimates, so raising one leaves the other unchanged.
    /// </summary>
    public Length MinimumPlasterLayer { get; init; } = Length.Mm(5);

    /// <summary>Assumed layer for area/mass estimates.</summary>
    public Length AssumedPlasterLayer { get; init; } = Length.Mm(10);

    /// <summary>Beacon spacing, default 1500 mm.</summary>
    public Length BeaconPitch { get; init; } = Length.Mm(1500);

    /// <summary>
    /// Beacons are on by default, so a record built without setting this plans them at BeaconPitch
    /// spacing; turning it off makes that pitch irrelevant.
    /// </summary>
    public bool WithBeacons { get; init; } = true;

    /// <summary>Plaster mesh in the layer.</summary>
    public bool PlasterMesh { get; init; }

    /// <summary>Product limits are checked.</summary>
    public bool CheckProductLimits { get; init; } = true;

    /// <summary>
    /// Whether the settings have been confirmed for the building.
    /// False until then.
    /// </summary>
    public bool IsConfigured { get; init; }

    // ---------------------------------------------------------------------------------
    // Building reference levels.
    // ---------------------------------------------------------------------------------

    /// <summary>Screed is laid to a target level.</summary>
    public bool ScreedToLevel { get; init; }

    /// <summary>
    /// Screed thickness; default 30 mm.
    /// </summary>
    public Length ScreedThickness { get; init; } = Length.Mm(30);

    /// <summary>
    /// Floor finish thickness above the slab; default 0.
    /// </summary>
    public Length FinishedFloorLevel { get; init; }

    /// <summary>
    /// Covering thickness; default 10 mm.
    /// </summary>
    public Length CoveringThickness { get; init; } = Length.Mm(10);

    /// <summary>Additional layers; default 0.</summary>
    public Length AdditionalLayers { get; init; }

    /// <summary>
    /// Assumed base level; default -40 mm.
    /// </summary>
    public Length AssumedBaseLevel { get; init; } = Length.Mm(-40);

    /// <summary>User-marked rough zones.</summary>
    public ImmutableArray<WorkZone> Zones { get; init; } = ImmutableArray<WorkZone>.Empty;
}
