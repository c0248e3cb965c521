using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// Compass orientation. Plan coordinates run left to right and top to bottom,
/// so with no rotation plan north is up: a wall outside that faces the top of
/// the plan faces north.
/// </summary>
public static class Compass
{
    /// <summary>
    /// The compass bearing, in degrees clockwise from north, of a direction
    /// vector. The plan's north is up, turned clockwise by northAngle degrees.
    /// </summary>
    public static double Bearing(Vec2 direction, double northAngle)
    {
        var angle = northAngle * Math.PI / 180d;
        // With no rotation north is (0, -1) because plan y grows downwards; a positive angle turns
        // it clockwise.
        var north = new Vec2(Math.Sin(angle), -Math.Cos(angle));
        // Atan2 gives -180 to 180 degrees; adding 360 and taking the remainder maps it to 0 up to
        // but not including 360.
        return ((Math.Atan2(Vec2.Cross(north, direction), Vec2.Dot(north, direction))
            * 180d / Math.PI) + 360d) % 360d;
    }

    /// <summary>
    /// Bearings round to the nearest 45° point and the modulo wraps 337.5° and above back to north.
    /// </summary>
    public static CompassPoint PointOf(double bearing) => (CompassPoint)((int)Math.Round(bearing / 45d) % 8);

    /// <summary>
    /// The outward normal of the wall holding an opening, in plan coordinates,
    /// found by pointing away from the centre of all wall nodes of the plan.
    /// </summary>
    public static Vec2 OutwardNormal(WallGraph graph, OpeningId opening)
    {
        var wall = graph.Walls[graph.Openings[opening].Wall];
        var start = graph.PositionOf(wall.Start).ToVec2();
        var end = graph.PositionOf(wall.End).ToVec2();
        var along = (end - start).Normalized();
        var normal = along.LeftNormal();
        var vertices = graph.Nodes.Values.Select(node => node.Position.ToVec2()).ToArray();
        // The centre is the mean of every node in the plan, so for a non-convex plan the chosen
        // side can point inwards.
        var centre = vertices.Aggregate(new Vec2(0, 0), (sum, point) => sum + point) / vertices.Length;
        return Vec2.Dot((start + end) / 2 - centre, normal) >= 0 ? normal : -normal;
    }
}
