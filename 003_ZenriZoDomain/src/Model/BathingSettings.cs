namespace ZenriZo.Domain.Model;

using System.Collections.Immutable;
using System.Text.Json.Serialization;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

/// <summary>
/// Basin dimensions and discharge points of a bath or shower fixture.
/// </summary>
public sealed record BathingSettings
{
    public BathingSettings() { }

    public BathingKind Kind { get; init; }

    /// <summary>Basin width (mm).</summary>
    public decimal BasinWidth { get; init; } = 1600m;

    /// <summary>Basin depth (mm).</summary>
    public decimal BasinDepth { get; init; } = 700m;

    /// <summary>Bottom of the basin (mm above floor).</summary>
    public decimal BasinBottom { get; init; } = 0m;

    /// <summary>Top of the basin (mm above floor).</summary>
    public decimal BasinTop { get; init; } = 600m;

    /// <summary>Discharge points; empty by default.</summary>
    public ImmutableArray<WaterOutlet> Outlets { get; init; } = ImmutableArray<WaterOutlet>.Empty;

    /// <summary>
    /// Each bound is inclusive at its upper end. BasinTop must lie strictly above BasinBottom, so a
    /// zero-height basin fails. A default ImmutableArray fails instead of throwing, and more than
    /// 16 outlets or any null outlet fails.
    /// </summary>
    public bool IsValid =>
        Enum.IsDefined(Kind)
        && BasinWidth > 0 && BasinWidth <= 100000m
        && BasinDepth > 0 && BasinDepth <= 100000m
        && BasinBottom >= 0 && BasinBottom <= 10000
        && BasinTop > BasinBottom && BasinTop <= 10000
        && !Outlets.IsDefault && Outlets.Length <= 16 && Outlets.All(outlet => outlet is not null && outlet.IsValid);
}

/// <summary>
/// A single discharge point, expressed in the fixture's local frame
/// relative to the fixture's own position.
/// </summary>
public sealed record WaterOutlet(decimal Along, decimal Across, decimal Height)
{
    /// <summary>
    /// Along and Across may be negative because they are offsets from the fixture position. Height
    /// is measured from the floor and cannot be negative.
    /// </summary>
    public bool IsValid =>
        Along >= -100000m && Along <= 100000m
        && Across >= -100000m && Across <= 100000m
        && Height >= 0 && Height <= 10000;

    /// <summary>World position of this outlet for a given bath/shower fixture.</summary>
    public Vec2 Position(Fixture fixture)
    {
        // Rotation is in degrees. The local offset is turned counter-clockwise by theta and then
        // added to the fixture position. For example, at 90 degrees an outlet at (Along 100,
        // Across 0) lands at (0, 100) relative to the fixture.
        double theta = fixture.Rotation * Math.PI / 180.0;
        double cos = Math.Cos(theta);
        double sin = Math.Sin(theta);
        return fixture.Position.ToVec2()
               + new Vec2(
                   cos * (double)Along - sin * (double)Across,
                   sin * (double)Along + cos * (double)Across);
    }
}

/// <summary>The structural basis of a project's bathroom zone definition.</summary>
public enum BathroomGeometryBasis
{
    /// <summary>No material structural basis.</summary>
    UserStatedRule,
    /// <summary>A verified area whose outer sides are material barriers.</summary>
    FigureFootprint
}

/// <summary>Whether a user-entered barrier is a solid barrier, a watertight curtain system or a curtain.</summary>
public enum BathroomBarrierKind
{
    /// <summary>Glass, tile, plasterboard, a wall line, or another solid barrier.</summary>
    RigidBarrier,
    /// <summary>The installed system of a water-tight curtain.</summary>
    ProppedWatertightCurtainSystem,
    /// <summary>A shower curtain. It never limits zones.</summary>
    Curtain
}

/// <summary>One user-drawn barrier on the plan.</summary>
public sealed record BathroomBarrier
{
    public BathroomBarrier(
        Guid Id,
        string Name,
        PlanPoint Start,
        PlanPoint End,
        decimal ThicknessMillimetres,
        decimal BottomMillimetres,
        decimal TopMillimetres)
    {
        this.Id = Id;
        this.Name = Name;
        this.Start = Start;
        this.End = End;
        this.ThicknessMillimetres = ThicknessMillimetres;
        this.BottomMillimetres = BottomMillimetres;
        this.TopMillimetres = TopMillimetres;
        // Evidence starts empty rather than null so that IsValid holds. With an empty Evidence the
        // barrier can be valid, but it cannot limit zones.
        Evidence = "";
    }

    public Guid Id { get; init; }
    public string Name { get; init; }
    public PlanPoint Start { get; init; }
    public PlanPoint End { get; init; }
    public decimal ThicknessMillimetres { get; init; }
    public decimal BottomMillimetres { get; init; }
    public decimal TopMillimetres { get; init; }
    public BathroomBarrierKind Kind { get; init; }

    /// <summary>True when the barrier is verified as installed watertight and fixed.</summary>
    public bool? WatertightFixedVerified { get; init; }
    public string Evidence { get; init; }

    /// <summary>
    /// Validity is derived from the other properties, so it is left out of JSON.
    /// </summary>
    [JsonIgnore]
    public bool IsValid =>
        Id != Guid.Empty
        && Name is { Length: > 0 and <= 120 } && !string.IsNullOrWhiteSpace(Name)
        && Enum.IsDefined(Kind)
        && Start.X >= -100000m && Start.X <= 100000m
        && Start.Y >= -100000m && Start.Y <= 100000m
        && End.X >= -100000m && End.X <= 100000m
        && End.Y >= -100000m && End.Y <= 100000m
        && Start != End
        && ThicknessMillimetres >= 1 && ThicknessMillimetres <= 2000
        && BottomMillimetres >= 0 && BottomMillimetres <= 10000
        && TopMillimetres > BottomMillimetres && TopMillimetres <= 10000
        && Evidence is not null && Evidence.Length <= 2000;

    /// <summary>
    /// A barrier limits zones only when it is valid, is not a curtain, is explicitly verified as
    /// true (null counts as unverified) and carries non-blank evidence.
    /// </summary>
    [JsonIgnore]
    public bool CanLimitZones =>
        IsValid
        && Kind != BathroomBarrierKind.Curtain
        && WatertightFixedVerified is true
        && !string.IsNullOrWhiteSpace(Evidence);

    /// <summary>
    /// This mirrors the constructor parameters only. Kind, WatertightFixedVerified and Evidence are
    /// not deconstructed.
    /// </summary>
    public void Deconstruct(
        out Guid Id,
        out string Name,
        out PlanPoint Start,
        out PlanPoint End,
        out decimal ThicknessMillimetres,
        out decimal BottomMillimetres,
        out decimal TopMillimetres)
    {
        Id = this.Id;
        Name = this.Name;
        Start = this.Start;
        End = this.End;
        ThicknessMillimetres = this.ThicknessMillimetres;
        BottomMillimetres = this.BottomMillimetres;
        TopMillimetres = this.TopMillimetres;
    }
}

/// <summary>Project settings for the waterproofing-zone and barrier rule.</summary>
public sealed record BathroomSettings
{
    public BathroomSettings()
    {
        // Starts empty so that a UserStatedRule basis validates without evidence.
        GeometryEvidence = "";
    }

    public ImmutableArray<BathroomBarrier> Barriers { get; init; } = ImmutableArray<BathroomBarrier>.Empty;

    public decimal? ZoneSliceMillimetres { get; init; }
    public BathroomGeometryBasis Basis { get; init; }

    public string GeometryEvidence { get; init; }

    public bool JetCleaning { get; init; }
    public bool? BondingVerified { get; init; }

    /// <summary>
    /// A FigureFootprint basis requires non-blank GeometryEvidence. A null ZoneSliceMillimetres is
    /// allowed, and zero is accepted.
    /// </summary>
    public bool IsValid =>
        Enum.IsDefined(Basis)
        && GeometryEvidence is not null && GeometryEvidence.Length <= 2000
        && (Basis != BathroomGeometryBasis.FigureFootprint || !string.IsNullOrWhiteSpace(GeometryEvidence))
        && (ZoneSliceMillimetres is null || ZoneSliceMillimetres is >= 0 and <= 10000)
        && !Barriers.IsDefault && Barriers.Length <= 16
        && Barriers.All(barrier => barrier is not null && barrier.IsValid)
        && Barriers.Select(barrier => barrier.Id).Distinct().Count() == Barriers.Length;
}
