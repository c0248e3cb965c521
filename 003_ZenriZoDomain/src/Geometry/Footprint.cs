namespace ZenriZo.Domain.Geometry;

public static class Footprint
{
    /// Footprints are rectangular by inherited domain decision; rotation turns the same shape.
    public static IReadOnlyList<Vec2> Corners(Vec2 centre, double width, double depth, double rotation)
    {
        // Rotation is in degrees, counter-clockwise, the same convention Front uses.
        var radians = rotation * Math.PI / 180;
        var axis = new Vec2(Math.Cos(radians), Math.Sin(radians));
        var normal = new Vec2(-axis.Y, axis.X);
        var u = axis * (width / 2);
        var v = normal * (depth / 2);

        // Corners run counter-clockwise from the back-left one, so they form a valid ring.
        return [centre - u - v, centre + u - v, centre + u + v, centre - u + v];
    }
}
