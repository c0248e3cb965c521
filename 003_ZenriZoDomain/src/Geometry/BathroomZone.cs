namespace ZenriZo.Domain.Geometry;

using NetTopologySuite.Geometries;

/// <summary>One watertight four-sided region that a person can reach in a bathroom.</summary>
/// <param name="Number">The stable zone number shown to the user.</param>
/// <param name="Bottom">The lower height limit in millimetres.</param>
/// <param name="Top">The upper height limit in millimetres.</param>
/// <param name="Shape">The two-dimensional room footprint.</param>
public sealed record BathroomZone(
    int Number, double Bottom, double Top, Geometry Shape)
{
    /// <summary>The reach limits around partial barriers, when known.</summary>
    public BathroomBarrierReach? Reach { get; init; }

    /// <summary>Whether an object footprint can meet this zone within its height band.</summary>
    /// <param name="footprint">The object footprint compared against the zone.</param>
    /// <param name="bottom">The lower height of the object.</param>
    /// <param name="top">The upper height of the object.</param>
    public bool Intersects(Geometry footprint, double bottom, double top) =>
        top >= Bottom && bottom <= Top && Shape.Buffer(1).Intersects(footprint)
        && (Reach?.MayReach(footprint.Intersection(Shape.Buffer(1)), bottom, top) ?? true);
}
