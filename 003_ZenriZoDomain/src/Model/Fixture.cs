using System.Collections.Immutable;
using System.Text.Json.Serialization;

using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Placed instance of a catalog type. Dimensions, height and elevation are taken from the type,
/// but per-item place count (tvättställen) is stored here.
/// </summary>
public sealed record Fixture(
    FixtureId Id,
    string Type,
    PlanPoint Position,
    Length Width,
    Length Depth,
    double Rotation)
{
    public Length Height { get; init; }

    /// <summary>Height of the bottom surface above floor level - mounted legs in a sink unit.</summary>
    public Length Elevation { get; init; }

    public string Label { get; init; }

    public int Places { get; init; } = 1;

    /// <summary>Electric power of the fixture: duct- cooker plates + oven, washer + dryer, heater.</summary>
    public decimal PowerWatts { get; init; }

    /// <summary>Light emitted by the luminaire in lumens.</summary>
    public decimal LuminousFluxLumens { get; init; }

    /// <summary>False for floor outlets - a floor lamp sits by the sofa, not under the ceiling.</summary>
    public bool IncludedInGeneralLighting { get; init; } = true;

    public BathingSettings? Bathing { get; init; }

    public BathroomEquipment? BathroomEquipment { get; init; }

    /// <summary>The accessible surface of an electrical fixture, for the bathroom zone rules.</summary>
    public ElectricalEquipmentSurfaceMaterial SurfaceMaterial { get; init; }

    /// <summary>Power factor - 1 for heaters/cooker, below 1 for motors (dryer).</summary>
    public decimal PowerFactor { get; init; } = 1m;

    /// <summary>Depth of the free area in front of a kitchen unit.</summary>
    public Length ServiceDepth { get; init; }

    /// <summary>Housing pockets.</summary>
    public ImmutableArray<FixtureOpening> Openings { get; init; } = ImmutableArray<FixtureOpening>.Empty;

    /// <summary>Gap from the floor to the unit's bottom - a sofa stands on legs, a sink cabinet closes against the wall.</summary>
    public bool StandsOnLegs { get; init; }

    public decimal PurchasePrice { get; init; }

    public FixtureId? AttachedTo { get; init; }

    /// <summary>Required free area in front of the fixture.</summary>
    public IReadOnlyList<Vec2> ServiceZone()
    {
        // A zero or negative service depth means no required area, and an empty list is returned.
        if (ServiceDepth.IsPositive == false)
        {
            return [];
        }

        // Rotation is in degrees, counter-clockwise from the plan X axis; 90 turns the width onto
        // the Y axis.
        var radians = Rotation * Math.PI / 180.0;
        var along = new Vec2(Math.Cos(radians), Math.Sin(radians));
        var across = new Vec2(-along.Y, along.X);

        var half = along * (Width.ToDouble() / 2.0);
        // The front edge lies half the depth from the centre along the perpendicular, so the zone
        // starts where the fixture ends.
        var front = Position.ToVec2() + across * (Depth.ToDouble() / 2.0);
        var back = front + across * ServiceDepth.ToDouble();

        // Corners run front-left, front-right, back-right, back-left; Width 600, Depth 600,
        // ServiceDepth 1200 at rotation 0 gives y from 300 to 1500, x from -300 to 300.
        return [front - half, front + half, back + half, back - half];
    }

    /// <summary>
    /// The plan corners. A type with an <c>Outline</c> has its points scaled to the
    /// dimensions, rotated and translated; otherwise the footprint is a rectangle.
    /// </summary>
    public IReadOnlyList<Vec2> Corners(FixtureType? type = null)
    {
        // Without a type or with an empty outline, the plain rectangle is used.
        if (type is null || type.Outline.IsDefaultOrEmpty == true)
        {
            return Footprint.Corners(Position.ToVec2(), Width.ToDouble(), Depth.ToDouble(), Rotation);
        }

        var radians = Rotation * Math.PI / 180.0;
        var along = new Vec2(Math.Cos(radians), Math.Sin(radians));
        var across = new Vec2(-along.Y, along.X);

        var corners = new List<Vec2>();

        // Outline points are in the type's own size, scaled to this fixture's; a point x=300 on a
        // 600 type becomes 400 on an 800 fixture.
        corners.AddRange(type.Outline.Select(point => Position.ToVec2()
            + along * (double)(point.X * Width.Millimetres / type.Width.Millimetres)
            + across * (double)(point.Y * Depth.Millimetres / type.Depth.Millimetres)));

        return [.. corners];
    }

    /// <summary>
    /// Starts unrotated with a new id; places, label and power keep their defaults.
    /// </summary>
    public static Fixture Create(FixtureType type, PlanPoint position) =>
        new(FixtureId.New(), type.Code, position, type.Width, type.Depth, 0)
        {
            Height = type.Height,
            Elevation = type.Elevation,
            PowerWatts = type.PowerWatts,
            LuminousFluxLumens = type.LuminousFluxLumens
        };
}
