using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A wall endpoint: a snappable point in plan. Walls reference nodes by <see cref="NodeId"/> so
/// dragging a node, or snapping two walls together, keeps the plan connected.
/// </summary>
public sealed record WallNode(NodeId Id, PlanPoint Position);

/// <summary>
/// A wall between two nodes, in plan. The axis runs Start → End; <see cref="Alignment"/> fixes which
/// face the survey offsets hang on. A wall knows only its own reliable sizes — anything observed by
/// a survey lives in <see cref="LeftSurvey"/>/<see cref="RightSurvey"/>. Geometry and survey stay
/// independent.
/// </summary>
/// <remarks>
/// Stored walls keep a stable string contract: the optional trailing fields below are defaulted so a
/// record written today deserializes unchanged tomorrow. Do not add a field without a default.
/// </remarks>
public sealed record Wall(
    WallId Id,
    NodeId Start,
    NodeId End,
    Length Thickness,
    WallAlignment Alignment,
    WallMaterial Material,
    ElementStatus Status,
    Length? Height = null)
{
    /// <summary>
    /// Measured geometry on the left of the axis (looking Start → End). Defaulted with <c>null</c>
    /// rather than an "empty" <see cref="FaceSurvey"/>: absence of field data and an explicitly-set
    /// empty survey are distinct states and must not collapse into one representation.
    /// </summary>
    public FaceSurvey? LeftSurvey { get; init; }

    /// <summary>Measured geometry on the right of the axis (looking Start → End).</summary>
    public FaceSurvey? RightSurvey { get; init; }

    /// <summary>
    /// Height at the End node when the top rises along the wall (a shed wall, a gable). Null = the
    /// top is level at <see cref="Height"/>, which is the overwhelmingly common case.
    /// </summary>
    public Length? EndHeight { get; init; }

    /// <summary>
    /// Curvature: the sagitta of the arc over this wall — how far its middle face bows off the chord.
    /// Zero = straight.
    /// </summary>
    public Length Bulge { get; init; } = Length.Zero;

    /// <summary>Whether the wall carries structure. Defaults to false.</summary>
    public bool IsLoadBearing { get; init; }

    /// <summary>True when this wall is curved rather than straight.</summary>
    public bool IsArc => Math.Abs(Bulge.ToDouble()) >= Geometry.WallPath.StraightBulge;
}

/// <summary>The measurable data of a wall, without its identity or connections.</summary>
/// <remarks>See <see cref="Wall"/>.</remarks>
public sealed record WallSpec(
    Length Thickness,
    WallAlignment Alignment = WallAlignment.Center,
    WallMaterial Material = WallMaterial.Block,
    ElementStatus Status = ElementStatus.Existing,
    Length? Height = null)
{
    /// <summary>Builds a wall from this specification under an existing identity and connections.</summary>
    public Wall ToWall(WallId id, NodeId start, NodeId end) =>
        new(id, start, end, Thickness, Alignment, Material, Status, Height);
}
