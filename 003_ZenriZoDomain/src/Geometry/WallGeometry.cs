/*
 * Builds the plan geometry of the walls visible in a view in two passes. The node pass sorts the
 * walls meeting at each graph node by direction and mitres neighbouring faces into corner points,
 * sometimes adding a filled junction polygon. The wall pass reads those corners from the shared
 * dictionary, so it must run second. It then builds each wall's outline, its solid pieces split at
 * openings, its face segments, its opening and niche shapes, and the cut marks. An Axis maps a
 * distance along a wall's path to points on its left or right face.
 */
namespace ZenriZo.Domain.Geometry;

using ModelPlanView = Model.PlanView;
using Model;
using Units;
using System.Collections.Immutable;

public static class WallGeometry
{
    /// <summary>
    /// A mitred corner is kept only within this many times the thicker wall's thickness from the
    /// node; beyond that the corner is squared off.
    /// </summary>
    private const double MitreLimit = 4;

    public static PlanGeometry Build(WallGraph graph, ModelPlanView view, Length defaultHeight)
    {
        var walls = graph.WallsIn(view).ToDictionary(wall => wall.Id);
        // Keyed by wall and node, this holds the spoke's left and right face points at that node,
        // measured in the spoke's outgoing direction.
        var corners = new Dictionary<(WallId Wall, NodeId Node), (Vec2 Left, Vec2 Right)>();
        var junctions = ImmutableArray.CreateBuilder<JunctionShape>();

        foreach (var node in graph.Nodes.Values)
        {
            // Sorting by angle makes array neighbours angular neighbours around the node, so each
            // face is mitred with the wall beside it.
            var incident = walls.Values
                .Where(wall => wall.Start == node.Id || wall.End == node.Id)
                .Select(wall => Outgoing(graph, wall, node.Id))
                .OrderBy(spoke => spoke.Direction.Angle())
                .ToArray();
            for (var index = 0; index < incident.Length; index++)
            {
                var spoke = incident[index];
                // Indices wrap around, so with two spokes both previous and next are the other
                // wall.
                var previous = incident[(index - 1 + incident.Length) % incident.Length];
                var next = incident[(index + 1) % incident.Length];
                // A lone spoke is a free wall end, so its own offset points are used without
                // mitring.
                var left = incident.Length == 1 ? spoke.LeftPoint : Corner(previous, spoke, true);
                var right = incident.Length == 1 ? spoke.RightPoint : Corner(spoke, next, false);
                corners[(spoke.Wall.Id, node.Id)] = (left, right);
            }

            // Nodes with fewer than two walls get no junction.
            if (incident.Length >= 2 && Junction(node, incident, corners) is { } junction)
                junctions.Add(junction);
        }

        var shapes = ImmutableDictionary.CreateBuilder<WallId, WallShape>();
        var openingShapes = ImmutableDictionary.CreateBuilder<OpeningId, OpeningGeometry>();
        foreach (var wall in walls.Values)
        {
            // Both end nodes must already have been visited in the node pass.
            var startCorner = corners[(wall.Id, wall.Start)];
            var endCorner = corners[(wall.Id, wall.End)];
            // At the end node the spoke points back along the wall, so its Right point lies on the
            // wall's left face and its Left point on the right face.
            var openingStartLeft = startCorner.Left;
            var openingEndLeft = endCorner.Right;
            var openingEndRight = endCorner.Left;
            var openingStartRight = startCorner.Right;
            var height = wall.Height ?? defaultHeight;
            // A missing end height gives a level top.
            var endHeight = wall.EndHeight ?? height;
            var wallOpenings = graph.OpeningsIn(wall.Id).Where(opening => opening.Status.IsVisibleIn(view)).ToArray();
            var throughOpenings = wallOpenings.Where(opening => opening.GoesThrough).ToArray();
            var nichesInWall = wallOpenings.Where(opening => !opening.GoesThrough).ToArray();
            // Only through openings count towards the face's opening area, as width times height
            // each; niches are left out.
            var throughOpeningArea = throughOpenings.Aggregate(Area.Zero, (sum, opening) => sum + Area.Of(opening.Width, opening.Height));

            // The axis takes its face offsets from the start corners.
            var axis = new Axis(graph.PathOf(wall.Id), openingStartLeft, openingStartRight);
            foreach (var opening in wallOpenings)
                openingShapes[opening.Id] = opening.GoesThrough
                    ? Reveal(opening, wall.Thickness, axis)
                    : NicheShape(opening, wall.Thickness, axis);
            // These merged through-opening spans place the cut marks. allCuts also includes
            // niches, so solids split at niches too and each niche's remaining wall is added
            // separately. Each face is broken only by through openings and by the niches on that
            // side.
            var cuts = Cuts(throughOpenings, axis.Length);
            var leftNiches = nichesInWall.Where(niche => niche.NicheOnLeft).ToArray();
            var rightNiches = nichesInWall.Where(niche => !niche.NicheOnLeft).ToArray();
            var allCuts = Cuts(wallOpenings, axis.Length);
            var endLines = new Ends(openingStartLeft, openingEndLeft, openingEndRight, openingStartRight);
            var left = FaceLine(axis, 0, axis.Length, endLines, true);
            var right = FaceLine(axis, 0, axis.Length, endLines, false);
            shapes[wall.Id] = new WallShape(
                wall.Id,
                Piece(axis, 0, axis.Length, endLines),
                Face(wall.Id, WallSide.Left, left, height, endHeight, throughOpeningArea),
                Face(wall.Id, WallSide.Right, right, height, endHeight, throughOpeningArea),
                Solids(axis, allCuts, endLines)
                    .Concat(nichesInWall.Select(niche => NicheSolid(niche, wall.Thickness, axis)))
                    .ToImmutableArray(),
                FacePieces(axis, Cuts(throughOpenings.Concat(leftNiches), axis.Length), endLines, true)
                    .Concat(FacePieces(axis, Cuts(throughOpenings.Concat(rightNiches), axis.Length), endLines, false))
                    .Concat(nichesInWall.SelectMany(niche => NicheLines(niche, wall.Thickness, axis)))
                    .ToImmutableArray(),
                cuts.SelectMany(cut => new[] { cut.Start, cut.End })
                    .Where(at => at > 0 && at < axis.Length)
                    .Select(at => (axis.Left(at), axis.Right(at)))
                    .ToArray()
                    .ToImmutableArray());
        }

        return new PlanGeometry(shapes.ToImmutable(), openingShapes.ToImmutable(), junctions.ToImmutable());
    }

    /// <summary>
    /// Gathers the distinct corner points, closer than 1e-6 counting as one, and orders them by
    /// angle around the node. It returns null for fewer than three points or for an outline with an
    /// area under 1. The thickest wall is dominant; on a tie a wall with Existing status wins,
    /// because false sorts before true.
    /// </summary>
    private static JunctionShape? Junction(WallNode node, Spoke[] incident, Dictionary<(WallId, NodeId), (Vec2 Left, Vec2 Right)> corners)
    {
        var center = node.Position.ToVec2();
        var points = new List<Vec2>();
        foreach (var spoke in incident)
        {
            var (left, right) = corners[(spoke.Wall.Id, node.Id)];
            foreach (var point in new[] { left, right })
                if (!points.Any(existing => Vec2.Distance(existing, point) < 1e-6)) points.Add(point);
        }
        if (points.Count < 3) return null;
        var outline = points.OrderBy(point => (point - center).Angle()).ToImmutableArray();
        if (System.Math.Abs(SignedArea(outline)) < 1) return null;
        var dominant = incident.OrderByDescending(spoke => spoke.Thickness).ThenBy(spoke => spoke.Wall.Status != ElementStatus.Existing).First().Wall.Id;
        return new JunctionShape(node.Id, outline, dominant);
    }

    /// <summary>
    /// This is the shoelace formula: half the sum of cross products of consecutive vertices,
    /// wrapping to the first.
    /// </summary>
    private static double SignedArea(IReadOnlyList<Vec2> polygon)
    {
        var sum = 0.0;
        for (var index = 0; index < polygon.Count; index++)
            sum += Vec2.Cross(polygon[index], polygon[(index + 1) % polygon.Count]);
        return sum / 2;
    }

    /// <summary>
    /// Projecting the start corner onto the path's left normal gives each face's perpendicular
    /// offset. Mitred and fallback corners both lie on the face line, so the offset is the same
    /// either way.
    /// </summary>
    private sealed class Axis(WallPath path, Vec2 leftStart, Vec2 rightStart)
    {
        private readonly double leftOffset = Vec2.Dot(leftStart - path.Start, path.TangentAt(0).LeftNormal());
        private readonly double rightOffset = Vec2.Dot(rightStart - path.Start, path.TangentAt(0).LeftNormal());
        public double Length => path.Length;
        public Vec2 DirectionAt(double distance) => path.TangentAt(distance);
        public Vec2 Left(double distance) => path.PointAt(distance, leftOffset);
        public Vec2 Right(double distance) => path.PointAt(distance, rightOffset);
        public IReadOnlyList<double> Stations(double from, double to) => path.Stations(from, to);
        /// <summary>
        /// Depth is measured into the wall. The left face moves against the left normal and the
        /// right face along it.
        /// </summary>
        public Vec2 OnSide(bool left, double distance, double depth)
        {
            var normal = path.TangentAt(distance).LeftNormal();
            return left ? path.PointAt(distance, leftOffset) - normal * depth
                        : path.PointAt(distance, rightOffset) + normal * depth;
        }
    }

    private static WallFace Face(WallId wall, WallSide side, IReadOnlyList<Vec2> line, Length height, Length endHeight, Area openings)
    {
        // Length is the length of the face polyline. Area uses the mean height, so a 5000 long
        // face rising from 2400 to 2600 gives 5000 × 2500.
        var length = Length.FromComputed(line.Zip(line.Skip(1), Vec2.Distance).Sum());
        return new WallFace(wall, side, line[0], line[^1], length, height, endHeight, Area.Of(length, (height + endHeight) / 2), openings)
        {
            Trace = [.. line]
        };
    }

    /// <summary>
    /// The reveal area is (2 × height + width) × depth, covering two jambs and the head but no
    /// sill. Corner points sit on both faces at the span clamped to the wall.
    /// </summary>
    private static OpeningGeometry Reveal(Opening opening, Length depth, Axis axis)
    {
        var start = System.Math.Max(0, opening.Start.ToDouble());
        var end = System.Math.Min(axis.Length, opening.End.ToDouble());
        return new OpeningGeometry(
            opening.Id,
            Area.Of(opening.Width, opening.Height),
            Area.Of(opening.Height * 2 + opening.Width, depth),
            depth,
            axis.Left(start),
            axis.Left(end),
            axis.Right(start),
            axis.Right(end),
            axis.DirectionAt((start + end) / 2));
    }

    /// <summary>
    /// The bottom surface adds only when the sill height is positive, so a niche standing on the
    /// floor has none. Its points run along its own face and at its depth.
    /// </summary>
    private static OpeningGeometry NicheShape(Opening niche, Length thickness, Axis axis)
    {
        var (start, end) = Span(niche, axis.Length);
        var depth = NicheDepth(niche, thickness);
        var sill = niche.SillHeight.IsPositive ? niche.Width : Length.Zero;
        return new OpeningGeometry(
            niche.Id,
            Area.Of(niche.Width, niche.Height),
            Area.Of(niche.Height * 2 + niche.Width + sill, Length.FromComputed(depth)),
            Length.FromComputed(depth),
            axis.OnSide(niche.NicheOnLeft, start, 0),
            axis.OnSide(niche.NicheOnLeft, end, 0),
            axis.OnSide(niche.NicheOnLeft, start, depth),
            axis.OnSide(niche.NicheOnLeft, end, depth),
            axis.DirectionAt((start + end) / 2));
    }

    /// <summary>
    /// This is the polygon of wall left behind the niche. It runs forward along the niche back and
    /// returns along the opposite face.
    /// </summary>
    private static ImmutableArray<Vec2> NicheSolid(Opening niche, Length thickness, Axis axis)
    {
        var (start, end) = Span(niche, axis.Length);
        var depth = NicheDepth(niche, thickness);
        var left = niche.NicheOnLeft;
        var stations = axis.Stations(start, end);
        var points = new List<Vec2>();
        points.AddRange(stations.Select(at => axis.OnSide(left, at, depth)));
        points.AddRange(stations.Reverse().Select(at => axis.OnSide(!left, at, 0)));
        return [.. points];
    }

    /// <summary>
    /// These are the visible lines: one jamb, the back along each path station, then the other
    /// jamb.
    /// </summary>
    private static IEnumerable<(Vec2 Start, Vec2 End)> NicheLines(Opening niche, Length thickness, Axis axis)
    {
        var (from, to) = Span(niche, axis.Length);
        var depth = NicheDepth(niche, thickness);
        var left = niche.NicheOnLeft;
        yield return (axis.OnSide(left, from, 0), axis.OnSide(left, from, depth));
        var outline = axis.Stations(from, to).Select(at => axis.OnSide(left, at, depth)).ToArray();
        foreach (var pair in outline.Zip(outline.Skip(1)))
            yield return pair;
        yield return (axis.OnSide(left, to, depth), axis.OnSide(left, to, 0));
    }

    /// <summary>
    /// At least 20 of thickness always stays behind a niche. With thickness 100 a requested depth
    /// of 150 becomes 80, and walls 20 thick or less get depth 0.
    /// </summary>
    private static double NicheDepth(Opening niche, Length thickness)
        => System.Math.Clamp(niche.NicheDepth.ToDouble(), 0, System.Math.Max(0, thickness.ToDouble() - 20));

    private static (double Start, double End) Span(Opening opening, double length)
        => (System.Math.Max(0, opening.Start.ToDouble()), System.Math.Min(length, opening.End.ToDouble()));

    /// <summary>
    /// Spans are clamped to the wall and empty ones dropped. The rest are sorted and overlapping or
    /// touching spans merged, so (100,300), (250,400) and (500,600) give (100,400) and (500,600).
    /// </summary>
    private static List<(double Start, double End)> Cuts(IEnumerable<Opening> wallOpenings, double length)
    {
        var cuts = new List<(double Start, double End)>();
        foreach (var span in wallOpenings.Select(opening =>
            (Start: System.Math.Max(0, opening.Start.ToDouble()), End: System.Math.Min(length, opening.End.ToDouble())))
            .Where(span => span.End > span.Start)
            .OrderBy(span => span.Start))
            if (cuts.Count > 0 && span.Start <= cuts[^1].End) cuts[^1] = (cuts[^1].Start, System.Math.Max(cuts[^1].End, span.End));
            else cuts.Add(span);
        return cuts;
    }

    /// <summary>
    /// The solids are the spans between cuts. On a 1000 long wall with the cuts above they are
    /// [0,100], [400,500] and [600,1000].
    /// </summary>
    private static ImmutableArray<ImmutableArray<Vec2>> Solids(Axis axis, List<(double Start, double End)> cuts, Ends ends)
    {
        var solids = ImmutableArray.CreateBuilder<ImmutableArray<Vec2>>();
        var start = 0.0;
        foreach (var cut in cuts)
        {
            if (cut.Start > start) solids.Add(Piece(axis, start, cut.Start, ends));
            start = cut.End;
        }
        if (start < axis.Length) solids.Add(Piece(axis, start, axis.Length, ends));
        return solids.ToImmutable();
    }

    /// <summary>
    /// The closed outline runs forward along the left face, then back along the right.
    /// </summary>
    private static ImmutableArray<Vec2> Piece(Axis axis, double from, double to, Ends ends)
    {
        var points = new List<Vec2>();
        points.AddRange(FaceLine(axis, from, to, ends, true));
        points.AddRange(FaceLine(axis, from, to, ends, false).Reverse());
        return [.. points];
    }

    /// <summary>
    /// At the wall's own ends the sampled points are swapped for the mitred corners, so pieces meet
    /// neighbouring walls exactly.
    /// </summary>
    private static Vec2[] FaceLine(Axis axis, double from, double to, Ends ends, bool left)
    {
        var points = axis.Stations(from, to).Select(at => left ? axis.Left(at) : axis.Right(at)).ToArray();
        if (from <= 0) points[0] = left ? ends.LeftStart : ends.RightStart;
        if (to >= axis.Length) points[^1] = left ? ends.LeftEnd : ends.RightEnd;
        return points;
    }

    /// <summary>
    /// The uncut spans come from the same complement logic as Solids, and each is emitted as
    /// consecutive segments of its face line.
    /// </summary>
    private static IEnumerable<(Vec2 Start, Vec2 End)> FacePieces(
        Axis axis, List<(double Start, double End)> cuts, Ends ends, bool left)
    {
        var intervals = new List<(double Start, double End)>();
        var start = 0.0;
        foreach (var cut in cuts)
        {
            if (cut.Start > start) intervals.Add((start, cut.Start));
            start = cut.End;
        }
        if (start < axis.Length) intervals.Add((start, axis.Length));
        foreach (var interval in intervals)
        {
            var line = FaceLine(axis, interval.Start, interval.End, ends, left);
            foreach (var pair in line.Zip(line.Skip(1)))
                yield return pair;
        }
    }

    /// <summary>
    /// This intersects the first spoke's right face with the second's left face. If the lines do
    /// not intersect, or the point passes the mitre limit, the corner falls back to the spoke's own
    /// face point. With walls 200 and 100 thick the limit is 800.
    /// </summary>
    private static Vec2 Corner(Spoke first, Spoke second, bool ownSideIsSecond)
    {
        var fallback = ownSideIsSecond ? second.LeftPoint : first.RightPoint;
        if (!Vec2.TryIntersectLines(first.RightPoint, first.RightPoint + first.Direction, second.LeftPoint, second.LeftPoint + second.Direction, out var point))
            return fallback;
        return Vec2.Distance(point, first.Node) <= MitreLimit * System.Math.Max(first.Thickness, second.Thickness)
            ? point : fallback;
    }

    /// <summary>
    /// The direction points away from the node, so at the end node it is the reversed tangent.
    /// Reversing swaps left and right, which is why the offsets swap too.
    /// </summary>
    private static Spoke Outgoing(WallGraph graph, Wall wall, NodeId node)
    {
        var isStart = wall.Start == node;
        var position = graph.PositionOf(node).ToVec2();
        var path = graph.PathOf(wall.Id);
        var direction = isStart ? path.TangentAt(0) : -path.TangentAt(path.Length);
        var (outside, inside) = SideOffsets(wall);
        var leftOffset = isStart ? outside : inside;
        var rightOffset = isStart ? inside : outside;
        var normal = direction.LeftNormal();
        return new Spoke(wall, position, direction, position + normal * leftOffset, position - normal * rightOffset, wall.Thickness.ToDouble());
    }

    /// <summary>
    /// Left alignment puts the path on the left face with all the thickness to the right. Right is
    /// the mirror case, and any other alignment centres the wall.
    /// </summary>
    private static (double Outside, double Inside) SideOffsets(Wall wall)
    {
        var thickness = wall.Thickness.ToDouble();
        return wall.Alignment switch
        {
            WallAlignment.Left => (0, thickness),
            WallAlignment.Right => (thickness, 0),
            _ => (thickness / 2, thickness / 2)
        };
    }

    private readonly record struct Spoke(Wall Wall, Vec2 Node, Vec2 Direction, Vec2 LeftPoint, Vec2 RightPoint, double Thickness);

    /// <summary>
    /// The fields follow the outline ring: start and end on the left face, then end and start on
    /// the right face.
    /// </summary>
    private readonly record struct Ends(Vec2 LeftStart, Vec2 LeftEnd, Vec2 RightEnd, Vec2 RightStart);
}
