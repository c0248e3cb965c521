using System.Collections.Immutable;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>A catalogued fixture type: plumbing, electrical or furniture.</summary>
/// <remarks>
/// Width runs along the local X axis, depth along Y, height is vertical. Symbol and outline are drawn
/// in that same local frame, metres, origin at the mount point, scaled by the instance width and depth.
/// Remplanner is empty when the type maps to nothing.
/// </remarks>
public sealed record FixtureType(
    string Code, string Name, FixtureDiscipline Discipline, FixtureSymbol Symbol,
    Length Width, Length Depth, Length Height, Length Elevation, ImmutableArray<string> Remplanner)
{
    /// <summary>
    /// Null when the type has no separate estimating entry; its meaning beyond that is not set by
    /// this record.
    /// </summary>
    public string? EstimateAs { get; init; }

    /// <summary>
    /// Outline points use the local frame described above; empty by default when only the symbol is
    /// drawn.
    /// </summary>
    public ImmutableArray<PlanPoint> Outline { get; init; } = [];

    /// <summary>Rated power in watts; zero when unknown.</summary>
    public decimal PowerWatts { get; init; }

    /// <summary>Luminous flux in lumens; zero when unknown or not a light.</summary>
    public decimal LuminousFluxLumens { get; init; }

    /// <summary>Marks an accent light.</summary>
    public bool AccentLight { get; init; }

    /// <summary>The group code the type belongs to; null when none.</summary>
    public string? Group { get; init; }
}
