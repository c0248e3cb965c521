/*
 * Builds the floor-plan polygons used to check access around furniture: the area swept by a
 * fixture's drawer, fold-down front or hinged door, the corridor along a passage, and the wall
 * footprints that block a given height band. Opening builds its points in the fixture's own frame,
 * then rotates and moves them into the plan. Sector approximates a door swing, and Polygon turns
 * any point list into a NetTopologySuite polygon. The height helpers decide which fixtures and
 * openings fall in a band.
 */
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

using Geometry = NetTopologySuite.Geometries.Geometry;

public static class FurnitureAccessGeometry
{
    static readonly GeometryFactory Factory = new();

    /// <summary>
    /// Angle is in degrees. A left hinge starts along +x and sweeps positive; a right hinge starts
    /// along −x (π) and sweeps negative, so a 90° door of either hand ends pointing along +y.
    /// </summary>
    public static IReadOnlyList<Vec2> Opening(Fixture fixture, FixtureOpening opening)
    {
        // Local frame is the fixture's: its centre at the origin, +x along the opening face, +y the depth.
        double edge = -fixture.Width.ToDouble() / 2 + (double)opening.Offset, back = fixture.Depth.ToDouble() / 2;
        // Drawers and fold-down fronts sweep a rectangle behind the face, Width wide and Travel
        // deep; hinged doors sweep a sector pivoting at the hinge edge.
        var local = opening.Kind is FixtureOpeningKind.Drawer or FixtureOpeningKind.FoldDown
            ? new[]
            {
                new Vec2(edge, back),
                new Vec2(edge + (double)opening.Width, back),
                new Vec2(edge + (double)opening.Width, back + (double)opening.Travel),
                new Vec2(edge, back + (double)opening.Travel)
            }
            : Sector(
                new Vec2(edge + (opening.Kind == FixtureOpeningKind.RightHinge ? (double)opening.Width : 0), back),
                (double)opening.Width,
                opening.Kind == FixtureOpeningKind.RightHinge ? Math.PI : 0,
                opening.Angle * Math.PI / 180 * (opening.Kind == FixtureOpeningKind.RightHinge ? -1 : 1));

        double angle = fixture.Rotation * Math.PI / 180;
        var along = new Vec2(Math.Cos(angle), Math.Sin(angle));
        // Across is along turned 90° anticlockwise, so local +y follows the fixture's depth at any
        // rotation; at 90°, along is (0,1) and across is (−1,0).
        var across = new Vec2(-along.Y, along.X);
        var result = new List<Vec2>();
        result.AddRange(local.Select(point => fixture.Position.ToVec2() + along * point.X + across * point.Y));
        return result;
    }

    /// <summary>
    /// Returns the pivot, then a polyline around the arc cut into steps of at most 2°; a 90° sweep
    /// gives 45 pieces and 92 points.
    /// </summary>
    public static IReadOnlyList<Vec2> Sector(Vec2 pivot, double radius, double start, double sweep)
    {
        Vec2 At(double angle, double distance) => pivot + new Vec2(Math.Cos(angle), Math.Sin(angle)) * distance;
        int pieces = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 90)));
        double step = sweep / pieces;
        var result = new List<Vec2> { pivot, At(start, radius) };
        for (int piece = 0; piece < pieces; piece++)
        {
            // The middle vertex sits at radius/cos(step/2), where the tangents at the two step
            // ends meet, so the polygon encloses the true arc.
            result.Add(At(start + step * (piece + .5), radius / Math.Cos(step / 2)));
            result.Add(At(start + step * (piece + 1), radius));
        }
        return result;
    }

    public static IReadOnlyList<Vec2> Corridor(Passage passage)
    {
        var result = new List<Vec2>();
        // The buffer uses 24 segments per quarter circle and has round ends; SkipLast drops the
        // ring's repeated closing point to match Polygon's open input.
        result.AddRange(Axis(passage)
            .Buffer((double)passage.Width / 2, 24).Coordinates.SkipLast(1)
            .Select(point => new Vec2(point.X, point.Y)));
        return result;
    }

    /// <summary>
    /// Closes the ring by repeating the first point, so an empty list throws.
    /// </summary>
    public static Geometry Polygon(IReadOnlyList<Vec2> points) =>
        Factory.CreatePolygon(points.Append(points[0])
            .Select(point => new Coordinate(point.X, point.Y)).ToArray());

    public static Geometry Axis(Passage passage) => Factory.CreateLineString(
    [
        new((double)passage.Start.X, (double)passage.Start.Y),
        new((double)passage.End.X, (double)passage.End.Y)
    ]);

    /// <summary>
    /// The ground polygons of the walls that rise above the bottom of the height band,
    /// less the footprints of visible doors and rectangular openings that span the whole
    /// band, followed by the junctions whose dominant wall rises above the bottom.
    /// </summary>
    public static IEnumerable<Geometry> Walls(PlanVariant plan, PlanGeometry geometry, decimal bottom, decimal top)
    {
        foreach (WallShape wall in geometry.Walls.Values)
        {
            if (bottom >= Math.Max(wall.Left.Height.Millimetres, wall.Left.EndHeight.Millimetres))
            {
                continue;
            }

            Geometry ground = Polygon(wall.Outline);
            // A door shorter than the band still blocks part of it, so it is not cut.
            foreach (Opening opening in plan.Walls.OpeningsIn(wall.Wall).Where(opening =>
                         opening.Status.IsVisibleIn(PlanView.ToBe)
                         && opening.Kind is OpeningKind.Door or OpeningKind.Doorway
                         && opening.SillHeight.Millimetres <= bottom
                         && opening.SillHeight.Millimetres + opening.Height.Millimetres >= top))
            {
                if (!geometry.Openings.ContainsKey(opening.Id))
                {
                    continue;
                }
                WallPath path = plan.Walls.PathOf(wall.Wall);
                // Arc walls keep their full footprint; the cut assumes a straight path, whose
                // mid-length tangent holds along the whole wall.
                if (plan.Walls.Walls[wall.Wall].IsArc)
                {
                    continue;
                }
                var tangent = path.TangentAt(path.Length / 2);
                var normal = tangent.LeftNormal();
                // A thickness of 200 reaches 401 on each side of the axis. From and to are clamped
                // to the path, so an opening that runs past a wall end is cut only up to that end.
                double thickness = plan.Walls.Walls[wall.Wall].Thickness.ToDouble() * 2 + 1;
                var from = path.PointAt(Math.Max(0, opening.Start.ToDouble()), 0);
                var to = path.PointAt(Math.Min(path.Length, opening.End.ToDouble()), 0);
                // The cut runs the full wall thickness and a little beyond, so both faces
                // of the wall let the floor show through the doorway.
                ground = ground.Difference(Polygon([
                    from - normal * thickness,
                    to - normal * thickness,
                    to + normal * thickness,
                    from + normal * thickness
                ]));
            }
            if (!ground.IsEmpty)
            {
                yield return ground;
            }
        }

        foreach (JunctionShape junction in geometry.Junctions)
        {
            if (geometry.Walls.TryGetValue(junction.Dominant, out WallShape wall)
                && bottom < Math.Max(wall.Left.Height.Millimetres, wall.Left.EndHeight.Millimetres))
            {
                yield return Polygon(junction.Outline);
            }
        }
    }

    public static bool OverlapHeight(decimal bottom, decimal top, Fixture fixture)
    {
        // A fixture without positive height fills every band.
        if (!fixture.Height.IsPositive)
        {
            return true;
        }
        decimal floor = fixture.Elevation.Millimetres, upper = fixture.Elevation.Millimetres + fixture.Height.Millimetres;
        // Ranges that only touch don't overlap: a fixture from 0 to 900 against a band from 900
        // gives 900 < 900, false.
        return bottom < upper && floor < top;
    }

    public static (decimal Bottom, decimal Top) Height(Fixture fixture, FixtureOpening opening, Length ceiling)
    {
        decimal floor = fixture.Elevation.Millimetres + opening.Bottom;
        // Falls back to the fixture's height, then the ceiling: elevation 400, no heights and a
        // 2400 ceiling give (400, 2800).
        decimal height = opening.Height > 0
            ? opening.Height : fixture.Height.IsPositive ? fixture.Height.Millimetres : ceiling.Millimetres;
        return (floor, floor + height);
    }
}
