/*
 * Defines immutable records for sizing a circuit's cable, describing the install context of a
 * drawn cable run, and holding CAD points and strokes. Each exposes an IsValid property that
 * checks its fields against fixed ranges. Validation nests: a design defers to its optional fault
 * protection, and a stroke checks every point it holds.
 */
namespace ZenriZo.Domain.Model;
using System.Text.Json.Serialization;

// Input for sizing one circuit's cable: laying method and derating, fault-loop and
// short-circuit data, protective device trip, and voltage-drop limits.
public sealed record CableDesign
{
    public CableInstallation Installation { get; init; } = CableInstallation.ConduitWallB2;
    public int LoadedConductors { get; init; } = 2;
    public decimal Section { get; init; } = 2.5m;
    public decimal AmbientCelsius { get; init; } = 30m;
    public int BunchedCircuits { get; init; } = 1;
    public decimal AdditionalFactor { get; init; } = 1m;
    public decimal LoopImpedanceOhms { get; init; }
    public decimal FaultVoltageFactor { get; init; } = 0.8m;
    public decimal ShortCircuitAmps { get; init; }
    public decimal BreakingCapacityAmps { get; init; }
    public decimal MagneticTripMultiplier { get; init; } = 10m;
    public decimal MaximumDropPercent { get; init; } = 3m;
    public decimal UpstreamDropPercent { get; init; }
    public decimal? DesignLengthMetres { get; init; }
    public FaultProtection? FaultProtection { get; init; }

    /// <summary>
    /// A null DesignLengthMetres or FaultProtection passes, because the null-conditional yields
    /// null and null != false is true. LoadedConductors must be exactly 2 or 3.
    /// </summary>
    public bool IsValid =>
        Enum.IsDefined(Installation) &&
        LoadedConductors is 2 or 3 &&
        Section is > 0 and <= 1000 &&
        AmbientCelsius is >= -50 and <= 100 &&
        BunchedCircuits is >= 1 and <= 20 &&
        AdditionalFactor is > 0 and <= 1 &&
        LoopImpedanceOhms is >= 0 and <= 1000 &&
        FaultVoltageFactor is > 0 and <= 1 &&
        ShortCircuitAmps is >= 0 and <= 1_000_000 &&
        BreakingCapacityAmps is >= 0 and <= 1_000_000 &&
        MagneticTripMultiplier is > 0 and <= 100 &&
        MaximumDropPercent is > 0 and <= 100 && UpstreamDropPercent is >= 0 and <= 100 &&
        (DesignLengthMetres is not { } length || length is >= 0 and <= 100_000) &&
        FaultProtection?.IsValid != false;
}

// The install context a drawn cable run is checked in.
public sealed record CableRouteInstallation
{
    public CableInstallationKind Kind { get; init; }
    public bool? InZoneBoundaryWall { get; init; }
    /// <summary>
    /// In IsValid, the pattern `and` binds tighter than `or`, so this accepts null or a value from
    /// 0 to 10000. Only a non-default Kind may carry a value.
    /// </summary>
    public decimal? MinimumCoverMillimetres { get; init; }
    public bool? ZoneSupplyEntryVerified { get; init; }
    public bool? ProtectivePathVerified { get; init; }
    /// <summary>
    /// IsValid requires text that is not blank and is at most 2000 characters.
    /// </summary>
    public string Evidence { get; init; } = "";

    // The default kind carries no cover depth.
    [JsonIgnore] public bool IsValid => Enum.IsDefined(Kind)
        && MinimumCoverMillimetres is null or >= 0 and <= 10000
        && !(Kind == default(CableInstallationKind) && MinimumCoverMillimetres is not null)
        && Evidence is { Length: <= 2000 } && !string.IsNullOrWhiteSpace(Evidence);
}

public sealed record CadPoint(double X, double Y, double Z = 0)
{
    /// <summary>
    /// Every axis must be finite and within ±1e12. Z defaults to 0 for planar points.
    /// </summary>
    public bool IsValid => double.IsFinite(X) && double.IsFinite(Y) && double.IsFinite(Z) &&
                           Math.Abs(X) <= 1e12 && Math.Abs(Y) <= 1e12 && Math.Abs(Z) <= 1e12;
}
public sealed record CadStroke(string Layer, System.Collections.Immutable.ImmutableArray<CadPoint> Points, bool Closed, bool Curved)
{
    /// <summary>
    /// The IsDefault check comes before Length because reading Length on a default ImmutableArray
    /// throws. A stroke also needs 2 to 4096 valid, non-null points and a layer name of 1 to 255
    /// characters.
    /// </summary>
    public bool IsValid => Layer is { Length: > 0 and <= 255 } && !Points.IsDefault && Points.Length is >= 2 and <= 4096 && Points.All(p => p is not null && p.IsValid);
}
