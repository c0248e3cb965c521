using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

using Geometry = NetTopologySuite.Geometries.Geometry;

/// <summary>
/// One face of one wall laid out flat: its surface (trimmed by the ceiling where there is one),
/// the finish regions that cover it and the openings cut through it.
/// </summary>
public sealed record WallElevation(
    Wall Wall,
    WallFace Face,
    Geometry Surface,
    IReadOnlyList<WallFinishRegion> Finishes,
    IReadOnlyList<Geometry> Openings)
{
    /// <summary>
    /// The square metres of the finish regions whose catalog finish includes the given work code.
    /// </summary>
    public decimal AreaForWork(Catalog catalog, string code) =>
        Finishes.Where(region => catalog.Finish(region.Finish)?.Works.Contains(code) == true)
            .Sum(region => region.SquareMetres);
}

/// <summary>
/// Lays out the faces that bound a room. Each face is a shape in its own coordinates, along it from
/// zero to its length and up from zero to its height at either end; openings are cut out of it and
/// what remains is divided into the finishes of the room.
/// </summary>
public static class WallFinishLayout
{
    private static readonly GeometryFactory Factory = new();

    /// <summary>
    /// Every face of a room's perimeter in the planned situation, ordered by wall and side, each
    /// trimmed by the room's ceiling and split into the room's wall finishes.
    /// </summary>
    public static IReadOnlyList<WallElevation> OfRoom(
        PlanVariant plan, Room room, DetectedRoom outline, Length ceilingHeight, Catalog catalog)
    {
        var geometry = WallGeometry.Build(
            plan.Walls, PlanView.ToBe,
            Estimating.Measures.HeightOf(plan, outline, room, ceilingHeight));
        var ceiling = CeilingFinishLayout.OfRoom(plan, room, outline, ceilingHeight, catalog);
        // Sorting by wall id and then side keeps the faces in a stable order from call to call.
        return RoomFaces.Of(plan.Walls, geometry, outline)
            .OrderBy(entry => entry.Item1.Id.Value)
            .ThenBy(entry => entry.Item2.Side)
            .Select(entry => Build(plan, entry.Item1, entry.Item2, geometry, room.Finish, catalog.FinishOf(room, FinishSurface.Walls)?.Code, ceiling))
            .ToArray();
    }
    /// <summary>
    /// The surface of one face of a wall, trimmed by the ceiling when one is given, with every opening
    /// that goes through the wall in the planned situation cut out. What remains carries
    /// <paramref name="mainFinish"/>; the lower-wall band and the sections drawn for this wall and side
    /// are laid over it in turn.
    /// </summary>
    public static WallElevation Build(
        PlanVariant plan, Wall wall, WallFace face, PlanGeometry geometry,
        RoomFinish finish, string? mainFinish, CeilingFinishLayout? ceiling = null)
    {
        var length = face.Length.ToDouble();
        Geometry net = Polygon(new[]
        {
            new Coordinate(0, 0),
            new Coordinate(length, 0),
            new Coordinate(length, face.EndHeight.ToDouble()),
            new Coordinate(0, face.Height.ToDouble()),
        });
        // With no ceiling layout, the face keeps its full height at both ends.
        net = ceiling?.TrimWall(face, net) ?? net;

        var openings = new List<Geometry>();
        foreach (var opening in plan.Walls.OpeningsIn(wall.Id).Where(opening => opening.GoesThrough && opening.Status.IsVisibleIn(PlanView.ToBe)))
        {
            double left, right;
            // This is used only for a straight wall whose drawn opening exists. A curved wall, or
            // an opening with no drawn shape, falls back to scaling along the path.
            if (wall.Bulge == Length.Zero && geometry.Openings.TryGetValue(opening.Id, out var shown))
            {
                // On a straight wall the opening's drawn corners on this side are projected onto
                // the face's direction.
                var heading = (face.End - face.Start).Normalized();
                left = Vec2.Dot((face.Side == WallSide.Left ? shown.LeftStart : shown.RightStart) - face.Start, heading);
                right = Vec2.Dot((face.Side == WallSide.Left ? shown.LeftEnd : shown.RightEnd) - face.Start, heading);
            }
            else
            {
                // Otherwise the opening's position along the wall's path is scaled to the
                // length of this face.
                var wallLength = plan.Walls.PathOf(wall.Id).Length;
                // The offset along the wall is scaled by face length over path length. For
                // example, a centre of 1500 and a width of 900 on a 3000 path, with a 2940 face,
                // give 1050 × 0.98 = 1029 and 1950 × 0.98 = 1911.
                left = (opening.CenterOffset.ToDouble() - opening.Width.ToDouble() / 2) * length / wallLength;
                right = (opening.CenterOffset.ToDouble() + opening.Width.ToDouble() / 2) * length / wallLength;
            }
            // Min and Max keep the rectangle's start before its end even when the projected
            // corners come out reversed. Intersecting with the trimmed surface clips any part
            // above the ceiling or past the face, so a gap can be smaller than the opening or
            // empty.
            Geometry gap = Rectangle(Math.Min(left, right), opening.SillHeight.ToDouble(), Math.Max(left, right), (opening.SillHeight + opening.Height).ToDouble()).Intersection(net);
            openings.Add(gap);
        }

        // Each gap is subtracted in turn. With no openings, the finishable area is the whole
        // trimmed surface.
        Geometry finishable = openings.Aggregate<Geometry, Geometry>(net, (current, opening) => current.Difference(opening));
        // Everything left after the openings starts out with the main finish.
        var regions = new List<WallFinishRegion> { new(mainFinish, finishable, finish.WallTiles) };

        // Each patch is cut out of the regions laid so far and added as a region of its own, so
        // no part of the face carries two finishes.
        void Patch(string? code, Geometry area, TilingSettings? tiles)
        {
            // The patch is clipped to the finishable area, so no finish ever covers an opening or
            // the part above the ceiling.
            var patch = area.Intersection(finishable);
            // Existing regions lose the patch's area, and any region cut down to nothing is
            // dropped. Patches applied later override earlier ones, so a section drawn over the
            // lower band wins.
            regions = regions
                .Select(region => region with { Shape = region.Shape.Difference(patch) })
                .Where(region => !region.Shape.IsEmpty)
                .ToList();
            if (!patch.IsEmpty)
            {
                regions.Add(new WallFinishRegion(code, patch, tiles));
            }
        }

        // The band is laid only when a lower-wall finish is set and its height is above zero. It
        // always comes before the sections, so sections overlay it.
        if (finish.LowerWalls is { } lower && finish.LowerWallHeight.IsPositive)
        {
            Patch(lower, Rectangle(0, 0, length, finish.LowerWallHeight.ToDouble()), finish.WallTiles);
        }
        // Only sections drawn for this wall and this side apply. A section without its own tiling
        // settings uses the room's wall tiles.
        foreach (var section in finish.WallSections.Where(section => section.Wall == wall.Id && section.Side == face.Side))
        {
            Patch(section.Finish, Rectangle(section.Start.ToDouble(), section.Bottom.ToDouble(), section.End.ToDouble(), section.Top.ToDouble()), section.Tiles ?? finish.WallTiles);
        }
        return new WallElevation(wall, face, net, regions, openings);
    }

    /// <summary>
    /// The tiled areas of a face: the regions with tiling settings whose finish includes wall tiling,
    /// grouped by finish and settings, each group merged into one surface.
    /// </summary>
    public static IReadOnlyList<WallTileRegion> TileRegions(WallElevation elevation, Catalog catalog)
    {
        var regions = new List<WallTileRegion>();
        regions.AddRange(elevation.Finishes
            .Where(region => region.Tiles is not null && catalog.Finish(region.Finish)?.Works.Contains("wall-tile") == true)
            .GroupBy(region => (Finish: region.Finish, Tiles: region.Tiles!))
            .Select(group => new WallTileRegion(
                group.Key.Finish, group.Key.Tiles,
                new UnaryUnionOp(group.Select(region => region.Shape).ToArray()).Union())));
        return regions;
    }

    public static Polygon Rectangle(double start, double bottom, double end, double top) => Polygon(new[]
    {
        new Coordinate(start, bottom),
        new Coordinate(end, bottom),
        new Coordinate(end, top),
        new Coordinate(start, top),
    });

    private static Polygon Polygon(IReadOnlyList<Coordinate> points)
    {
        var ring = new Coordinate[points.Count + 1];
        for (var i = 0; i < points.Count; i++)
        {
            ring[i] = points[i];
        }
        // The ring is closed by repeating the first point, as a polygon shell requires. Four
        // corners become five coordinates.
        ring[^1] = points[0];
        return Factory.CreatePolygon(ring);
    }
}

/// <summary>The merged surface of one tiled finish with one set of tiling settings on a face.</summary>
public sealed record WallTileRegion(string Finish, TilingSettings Settings, Geometry Surface)
{
    /// <summary>
    /// Coordinates are taken as millimetres, so the area is divided by 1,000,000 to give square
    /// metres. For example, a 2000 by 1500 surface is 3,000,000 and becomes 3 m².
    /// </summary>
    public decimal SquareMetres => (decimal)Surface.Area / 1_000_000m;
}
