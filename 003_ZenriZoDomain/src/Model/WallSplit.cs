/*
 * Finds straight walls that were split between two plan graphs, then rewrites the later plan so
 * that data tied to each original wall follows its parts. Between picks non-arc walls that keep
 * their id and start node but get a new end. Chain then walks newly created walls from that end
 * along the original axis until it reaches the original end node. Apply passes each split through
 * Slope for heights, Dimensions for wall dimensions and Faces for room finishes and rough zones.
 * FaceFrames maps face coordinates from the old geometry to the new. All graphs are immutable, so
 * each step returns new values.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>One original wall and the exact parts that replaced it.</summary>
public sealed record WallSplit(WallId Original, ImmutableArray<WallPart> Parts)
{
    /// <summary>
    /// Maximum distance, in plan units, that a part's end may sit from the original segment and
    /// still count as lying on its axis.
    /// </summary>
    private const double OnAxisTolerance = 1.0;

    /// <summary>Detects every original wall retained by exact same-direction consecutive parts.</summary>
    public static IReadOnlyList<WallSplit> Between(WallGraph before, WallGraph after)
    {
        var result = new List<WallSplit>();
        foreach (var original in before.Walls.Values.Where(wall => !wall.IsArc))
        {
            // A split needs all of these: the id survives, the start is unchanged, the end moved
            // (an unchanged end means no split) and the original end node still exists to end the
            // chain.
            if (!after.Walls.TryGetValue(original.Id, out var kept) ||
                kept.Start != original.Start || kept.End == original.End ||
                !after.Nodes.ContainsKey(original.End))
                continue;
            // A null result means no exact chain was found, and the wall is not reported as split.
            if (Chain(before, after, original, kept) is { } parts)
                result.Add(new WallSplit(original.Id, parts));
        }
        return result;
    }

    private static ImmutableArray<WallPart>? Chain(
        WallGraph before, WallGraph after, Wall original, Wall kept)
    {
        // Both positions come from the later graph, which still holds the original end node. along
        // is the unit direction from start to end.
        var start = after.PositionOf(original.Start).ToVec2();
        var end = after.PositionOf(original.End).ToVec2();
        var along = (end - start).Normalized();
        var builder = ImmutableArray.CreateBuilder<WallPart>();
        var current = kept;
        var cursor = 0.0;
        while (true)
        {
            var finish = after.PositionOf(current.End).ToVec2();
            if (Vec2.DistanceToSegment(finish, start, end) > OnAxisTolerance)
                return null;
            // Projected distance from the original start. For an original wall from (0,0) to
            // (300,0) whose kept wall now ends at (120,0), the first part spans 0..120.
            var to = Vec2.Dot(finish - start, along);
            builder.Add(new WallPart(current.Id, cursor, to));
            // Reaching the original end closes the chain. The last part's To then equals the full
            // axis length.
            if (current.End == original.End)
                return builder.ToImmutable();
            var reached = current.End;
            // The next part must be a new straight wall that starts at the reached node, ends on
            // the axis and reaches strictly further along it. That strict increase stops the walk
            // from going back and stops it from looping. When several walls qualify, the first one
            // in enumeration order is taken.
            var next = after.Walls.Values.FirstOrDefault(wall =>
                wall.Start == reached && !before.Walls.ContainsKey(wall.Id) && !wall.IsArc &&
                Vec2.DistanceToSegment(after.PositionOf(wall.End).ToVec2(), start, end) <= OnAxisTolerance &&
                Vec2.Dot(after.PositionOf(wall.End).ToVec2() - start, along) > to);
            if (next is null) return null;
            current = next;
            cursor = to;
        }
    }

    /// <summary>
    /// Returns after unchanged when nothing was split. Otherwise every split is applied in turn to
    /// the walls, dimensions and rooms built up so far.
    /// </summary>
    public static PlanVariant Apply(PlanVariant before, PlanVariant after, Length ceilingHeight)
    {
        var splits = Between(before.Walls, after.Walls);
        if (splits.Count == 0) return after;
        var faces = new FaceFrames(before.Walls, after.Walls, ceilingHeight);
        var walls = after.Walls;
        var dimensions = after.Dimensions;
        var rooms = after.Rooms;
        foreach (var split in splits)
        {
            // The original wall is read from the earlier graph, so its pre-split heights drive the
            // slope.
            walls = Slope(walls, before.Walls.Walls[split.Original], split, ceilingHeight);
            dimensions = Dimensions(dimensions, split);
            rooms = rooms.SetItems(rooms.Values.Select(room =>
                KeyValuePair.Create(room.Id, Faces(room, split, faces))));
        }
        return after with { Walls = walls, Dimensions = dimensions, Rooms = rooms };
    }

    private static WallGraph Slope(WallGraph walls, Wall original, WallSplit split, Length ceilingHeight)
    {
        // Only sloped walls, which have an EndHeight, need new heights on their parts.
        if (original.EndHeight is not { } endHeight) return walls;
        var startHeight = (original.Height ?? ceilingHeight).ToDouble();
        var length = (split.Parts[^1]).To;
        // Linear interpolation along the axis. With a start height of 240, an end height of 300
        // and a length of 600, a distance of 200 gives 240 + 60·200/600 = 260.
        Length Height(double distance) => Length.FromComputed(
            startHeight + ((endHeight.ToDouble() - startHeight) * distance / length));
        for (var i = 0; i < split.Parts.Length; i++)
        {
            var part = split.Parts[i];
            var first = i == 0;
            var last = i == split.Parts.Length - 1;
            // The first part keeps the original Height, which may be null. The last part keeps the
            // original EndHeight. Each inner boundary gets the same interpolated height on both of
            // its sides, so neighbouring parts meet.
            walls = walls.UpdateWall(part.Wall, wall => wall with
            {
                Height = first ? original.Height : Height(part.From),
                EndHeight = last ? endHeight : Height(part.To),
            });
        }
        return walls;
    }

    private static ImmutableDictionary<DimensionId, PlanDimension> Dimensions(
        ImmutableDictionary<DimensionId, PlanDimension> dimensions, WallSplit split)
    {
        // ToArray takes a snapshot first, because dimensions is reassigned inside the loop.
        foreach (var dimension in dimensions.Values.OfType<WallDimension>()
                     .Where(dimension => dimension.Wall == split.Original).ToArray())
        {
            // The first part is the kept wall with the original id, so it keeps the existing
            // dimension. Each later part gets a copy with a fresh id.
            foreach (var part in split.Parts.Skip(1))
            {
                var copy = dimension with { Id = DimensionId.New(), Wall = part.Wall };
                dimensions = dimensions.Add(copy.Id, copy);
            }
        }
        return dimensions;
    }

    /// <summary>
    /// A section or zone on the original wall is replaced by the pieces Cut returns. The first
    /// piece keeps the old id and the others get new Guids. If Cut yields nothing, the item is
    /// dropped.
    /// </summary>
    private static Room Faces(Room room, WallSplit split, FaceFrames faces)
    {
        // Only the split wall's own face referencings need geometry; every untouched
        // section is carried through byte for byte.
        var sections = room.Finish.WallSections;
        if (sections.Any(section => section.Wall == split.Original))
        {
            sections = sections.SelectMany(section => section.Wall != split.Original
                ? new[] { section }
                : faces.Cut(split, section.Side, section.Start, section.End).Select((piece, index) => section with
                {
                    Id = index == 0 ? section.Id : Guid.NewGuid(),
                    Wall = piece.Wall, Start = piece.Start, End = piece.End,
                })).ToImmutableArray();
            room = room with { Finish = room.Finish with { WallSections = sections } };
        }
        var zones = room.Rough.Zones;
        // Zones without a Face are left as they are.
        if (zones.Any(zone => zone.Face?.Wall == split.Original))
        {
            zones = zones.SelectMany(zone =>
            {
                if (zone.Face is not { } face || face.Wall != split.Original) return new[] { zone };
                return faces.Cut(split, face.Side, face.Start, face.End).Select((piece, index) => zone with
                {
                    Id = index == 0 ? zone.Id : Guid.NewGuid(),
                    Face = face with { Wall = piece.Wall, Start = piece.Start, End = piece.End }
                });
            }).ToImmutableArray();
            room = room with { Rough = room.Rough with { Zones = zones } };
        }
        return room;
    }

    /// <summary>Converts absolute slices of an original wall face into distances along its split parts.</summary>
    private sealed class FaceFrames(WallGraph before, WallGraph after, Length ceilingHeight)
    {
        /// <summary>
        /// Pieces shorter than this are discarded.
        /// </summary>
        private const double ShortestPiece = 1.0;

        /// <summary>
        /// Both geometries are built once per Apply and are used only to locate face offsets and
        /// lengths.
        /// </summary>
        private readonly PlanGeometry beforeGeometry =
            WallGeometry.Build(before, PlanView.ToBe, ceilingHeight);

        private readonly PlanGeometry afterGeometry =
            WallGeometry.Build(after, PlanView.ToBe, ceilingHeight);

        public IEnumerable<(WallId Wall, Length Start, Length End)> Cut(
            WallSplit split, WallSide side, Length start, Length end)
        {
            // Adding the face's offset turns face-relative bounds into distances along the
            // original axis.
            var (offset, _) = Frame(before, beforeGeometry, split.Original, side);
            var from = start.ToDouble() + offset;
            var to = end.ToDouble() + offset;
            foreach (var part in split.Parts)
            {
                var (partOffset, length) = Frame(after, afterGeometry, part.Wall, side);
                // Subtracting part.From moves the bounds into the part's axis frame, and the clip
                // keeps them within the part's face. For example, a face offset of −10 and a
                // section of 0..500 give an axis span of −10..490. A part from 200 with face
                // offset −10 and length 320 then clips to −10..290, which is 0..300 on its face.
                var clippedFrom = Math.Max(from - part.From, partOffset);
                var clippedTo = Math.Min(to - part.From, partOffset + length);
                // The negated comparison also skips NaN widths.
                if (!(clippedTo - clippedFrom >= ShortestPiece)) continue;
                yield return (part.Wall,
                    Length.FromComputed(clippedFrom - partOffset),
                    Length.FromComputed(clippedTo - partOffset));
            }
        }

        private static (double Offset, double Length) Frame(WallGraph graph, PlanGeometry geometry, WallId wall, WallSide side)
        {
            var start = graph.PositionOf(graph.Walls[wall].Start).ToVec2();
            var path = graph.PathOf(wall);
            // A wall missing from the geometry falls back to offset 0 and its path length.
            if (!geometry.Walls.TryGetValue(wall, out var shape)) return (0, path.Length);
            var face = side == WallSide.Left ? shape.Left : shape.Right;
            var along = (graph.PositionOf(graph.Walls[wall].End).ToVec2() - start).Normalized();
            // Signed offset of the face start along the wall's own frame
            return (Vec2.Dot(face.Start - start, along), face.Length.ToDouble());
        }
    }
}
