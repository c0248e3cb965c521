using System.Collections.Generic;

using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A non-wall element inside the plan: a column, beam, vent, opening, stairs, …
/// Its footprint is a rectangle (round elements use width as diameter) with a
/// position, depth, size and optional rotation.
/// </summary>
/// <remarks>
/// The <paramref name="Rotation"/> is stored in <b>degrees</b>.
/// </remarks>
public sealed record PlanObject(
    PlanObjectId Id,
    PlanObjectKind Kind,
    PlanPoint Position,
    Length Width,
    Length Depth,
    double Rotation,
    string? Label,
    ElementStatus Status)
{
    /// <summary>The unique identifier of the object. Will not change during the lifetime of the object.</summary>
    public PlanObjectId Id { get; init; } = Id;

    /// <summary>The kind / category of the element (e.g. column, beam, opening).</summary>
    public PlanObjectKind Kind { get; init; } = Kind;

    /// <summary>The position (centre) of the object in the plan. Important for the footprint, which is derived from this position, width, depth and rotation.</summary>
    public PlanPoint Position { get; init; } = Position;

    /// <summary>The width of the object. For round elements it is the diameter, for rectangular elements it is the width along the direction of the (possibly rotated) rectangle. This is a dimension in the plan, the actual construction profile may be different (e.g. hidden in the wall).</summary>
    public Length Width { get; init; } = Width;

    /// <summary>The depth of the object. For round elements it is the diameter, For rectangular elements it is the dimension perpendicular to <see cref="Width"/> (e.g. the depth of a beam or the thickness of a sewer duct).</summary>
    public Length Depth { get; init; } = Depth;

    /// <summary>The rotation of the object in degrees. The rotation is applied around the position, so the footprint is rotated around the centre of the object.</summary>
    public double Rotation { get; init; } = Rotation;

    /// <summary>The optional label for the object. If empty, the display label can later be derived from the element type and size.</summary>
    public string? Label { get; init; } = Label;

    /// <summary>The status (existing/demolished/new) of the object.</summary>
    public ElementStatus Status { get; init; } = Status;

    /// <summary>
    /// The electrical cabinet data. Only set for <see cref="PlanObjectKind.ElectricalPanel"/>;
    /// the other kinds have none.
    /// </summary>
    public ElectricalPanelSettings? ElectricalPanel { get; init; }

    /// <summary>
    /// Is the element point-symmetric? Then the bounding box only depends on the
    /// size, not on the rotation.
    /// </summary>
    public bool IsRound => this.Kind is PlanObjectKind.Column or PlanObjectKind.VentDuct or PlanObjectKind.FloorOpening or PlanObjectKind.SewerRiser;

    /// <summary>A panel hung on a wall: an electrical or a low-voltage one.</summary>
    public bool IsWallHungPanel => this.Kind is PlanObjectKind.ElectricalPanel or PlanObjectKind.LowVoltagePanel;

    /// <summary>The corners of the footprint of the object.</summary>
    public IReadOnlyList<Vec2> Corners() => Footprint.Corners(this.Position.ToVec2(), Width.ToDouble(), Depth.ToDouble(), this.Rotation);

    /// <summary>
    /// Default settings per kind (size in mm). The <b>dimension</b> of the element
    /// in the plan is its footprint; the actual construction profile may be different
    /// (e.g. hidden in the wall).
    /// </summary>
    public static PlanObject Create(PlanObjectKind kind, PlanPoint position)
    {
        // Each call yields a fresh id from PlanObjectId.New(), so two objects created at the same
        // position are still distinct. Every kind starts with no rotation, no label and status
        // Existing; only width and depth differ per kind. Only ElectricalPanel gets
        // ElectricalPanelSettings, set through the object initializer, so every other kind leaves
        // that property null. Any kind without its own arm, including Vent and Fireplace-like
        // additions, falls through to the 50 × 50 mm default; a new kind needs its own arm to get
        // a realistic size. Round kinds (Column, FloorOpening, SewerRiser) get equal width and
        // depth, so the diameter reading holds; Vent is round but takes the 50 mm default. Beam
        // and Stairs are long and narrow (3000 × 300, 3000 × 900), so their footprint depends on
        // Rotation.
        return kind switch
        {
            PlanObjectKind.Column => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(400),
                Depth: Length.Mm(400),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            PlanObjectKind.Beam => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(3000),
                Depth: Length.Mm(300),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            PlanObjectKind.VentDuct => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(400),
                Depth: Length.Mm(300),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            PlanObjectKind.ElectricalPanel => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(400),
                Depth: Length.Mm(150),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing)
            {
                ElectricalPanel = ElectricalPanelSettings.Default,
            },

            PlanObjectKind.LowVoltagePanel => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(400),
                Depth: Length.Mm(150),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            PlanObjectKind.FloorOpening => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(1000),
                Depth: Length.Mm(1000),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            PlanObjectKind.Stairs => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(3000),
                Depth: Length.Mm(900),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            PlanObjectKind.SewerRiser => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(110),
                Depth: Length.Mm(110),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),

            _ => new(
                Id: PlanObjectId.New(),
                Kind: kind,
                Position: position,
                Width: Length.Mm(50),
                Depth: Length.Mm(50),
                Rotation: 0,
                Label: null,
                Status: ElementStatus.Existing),
        };

    }
}
