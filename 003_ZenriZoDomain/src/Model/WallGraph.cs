using System.Collections.Immutable;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// The planner's topology: nodes and the walls between them, plus the openings cut into those walls.
/// Pure edit logic — selection and snapping are UI concerns and not modelled here.
/// </summary>
public sealed record WallGraph(
    ImmutableDictionary<NodeId, WallNode> Nodes,
    ImmutableDictionary<WallId, Wall> Walls,
    ImmutableDictionary<OpeningId, Opening> Openings)
{
    /// <summary>A plan with nothing in it.</summary>
    public static readonly WallGraph Empty = new(
        ImmutableDictionary<NodeId, WallNode>.Empty,
        ImmutableDictionary<WallId, Wall>.Empty,
        ImmutableDictionary<OpeningId, Opening>.Empty);

    /// <summary>The drawn centreline of a wall, rebuilt from its endpoints and bulge.</summary>
    public WallPath PathOf(WallId wall)
    {
        var value = Walls[wall];
        return WallPath.Of(PositionOf(value.Start).ToVec2(), PositionOf(value.End).ToVec2(), value.Bulge.ToDouble());
    }

    /// <summary>The drawn length of a wall — its chord when straight, its arc length when curved.</summary>
    public Length LengthOf(WallId wall)
        => Length.FromComputed(PathOf(wall).Length);

    /// <summary>Where a node sits.</summary>
    public PlanPoint PositionOf(NodeId node) => Nodes[node].Position;

    /// <summary>Walls that touch a node.</summary>
    public IEnumerable<Wall> WallsAt(NodeId node)
        => Walls.Values.Where(wall => wall.Start == node || wall.End == node);

    /// <summary>Walls whose status makes them visible in a plan view.</summary>
    public IEnumerable<Wall> WallsIn(PlanView view)
        => Walls.Values.Where(wall => wall.Status.IsVisibleIn(view));

    /// <summary>Openings cut into a wall, in order along it.</summary>
    public IEnumerable<Opening> OpeningsIn(WallId wall)
        => Openings.Values.Where(opening => opening.Wall == wall).OrderBy(opening => opening.CenterOffset);

    /// <summary>
    /// Adds a wall between two points, creating endpoints where needed. A point that lands on an existing
    /// wall splits it there, and walls the new one crosses are split at the crossing, so walls only meet at nodes.
    /// </summary>
    /// <param name="mergeTolerance">
    /// How close a new point must be to fall on an existing wall to be treated as meeting it — a
    /// <see cref="Length"/>, since the seam is measured in metres rather than screen pixels.
    /// </param>
    public WallGraph AddWall(PlanPoint from, PlanPoint to, WallSpec spec, Length mergeTolerance, out WallId wallId)
    {
        var graph = this;
        // The graph is threaded through both calls so that a split made while resolving the start
        // is already present when the end is resolved; resolving both against the original graph
        // would lose one of the splits.
        var start = graph.ResolveNode(from, mergeTolerance, out graph);
        var end = graph.ResolveNode(to, mergeTolerance, out graph);
        // Two points within tolerance of one node, or of each other, resolve to the same node, and
        // a zero-length wall is refused rather than added.
        if (start == end)
        {
            throw new ArgumentException("Both ends of the wall fall on the same point.");
        }

        wallId = WallId.New();
        graph = graph with { Walls = graph.Walls.Add(wallId, spec.ToWall(wallId, start, end)) };
        // Crossing splits run after the wall is added, because SplitAtCrossings looks the new wall
        // up by id.
        return graph.SplitAtCrossings(wallId, mergeTolerance);
    }

    /// <summary>
    /// Joins a node to what lies within a tolerance of it: merges it into the nearest other node, or
    /// else splits a straight wall passing by it and merges it into the split point.
    /// </summary>
    public WallGraph SettleNode(NodeId node, Length tolerance)
    {
        if (!Nodes.ContainsKey(node))
        {
            return this;
        }

        var position = PositionOf(node);
        // Merging with a nearby node takes priority over splitting a wall, so a node close to both
        // joins the existing node instead of creating a new one.
        var other = FindNode(position, tolerance, except: node);
        if (other is { } nearby)
        {
            return MergeNodes(node, nearby);
        }

        // Walls already attached to the node are ignored, since the node always lies on them and
        // would otherwise split its own wall.
        var wall = FindWallThrough(position, tolerance, ignore: w => w.Start == node || w.End == node);
        // The split creates a fresh node at the projected point, which is then merged away so the
        // original node survives under the split node's position.
        return wall is { } through ? SplitWall(through, position, out var splitNode).MergeNodes(node, splitNode) : this;
    }

    /// <summary>Moves a node only — its walls follow by their shared endpoint. The caller keeps it a clean point (see <see cref="SettleNode"/>).</summary>
    public WallGraph MoveNode(NodeId node, PlanPoint position)
        => this with { Nodes = Nodes.SetItem(node, Nodes[node] with { Position = position }) };

    /// <summary>
    /// Changes a wall's properties. The endpoints of a wall are not changed here — a wall is
    /// moved through its nodes, so that neighbouring walls follow it.
    /// </summary>
    public WallGraph UpdateWall(WallId wall, Func<Wall, Wall> change)
    {
        var updated = change(Walls[wall]);
        // Id and endpoints are the wall's identity in the graph; letting a change rewrite them
        // would leave openings and neighbouring walls pointing at a stale topology.
        if (updated.Id != wall || updated.Start != Walls[wall].Start || updated.End != Walls[wall].End)
        {
            throw new InvalidOperationException("Use MoveNode or AddWall to change where a wall runs.");
        }

        return this with { Walls = Walls.SetItem(wall, updated) };
    }

    /// <summary>Removes a wall, its openings, and any nodes no wall still uses.</summary>
    public WallGraph RemoveWall(WallId wall)
    {
        var removed = Walls[wall];
        var walls = Walls.Remove(wall);

        var openings = Openings.RemoveRange(
            Openings.Values.Where(opening => opening.Wall == wall).Select(opening => opening.Id));

        var nodes = Nodes;
        // A node shared with another wall stays, so removing one wall never detaches its
        // neighbours.
        foreach (var node in new[] { removed.Start, removed.End })
        {
            if (!walls.Values.Any(other => other.Start == node || other.End == node))
            {
                nodes = nodes.Remove(node);
            }
        }

        return new WallGraph(nodes, walls, openings);
    }

    /// <summary>Adds an opening. It must belong to a wall that exists; whether it fits beside its neighbours is checked separately.</summary>
    public WallGraph AddOpening(Opening opening)
    {
        if (!Walls.ContainsKey(opening.Wall))
        {
            throw new ArgumentException("The opening refers to a wall that is not in the plan.", nameof(opening));
        }

        return this with { Openings = Openings.Add(opening.Id, opening) };
    }

    /// <summary>Changes an opening's properties.</summary>
    public WallGraph UpdateOpening(OpeningId opening, Func<Opening, Opening> change)
        => this with { Openings = Openings.SetItem(opening, change(Openings[opening])) };

    /// <summary>Removes an opening from the plan.</summary>
    public WallGraph RemoveOpening(OpeningId opening)
        => this with { Openings = Openings.Remove(opening) };

    /// <summary>
    /// Splits a wall at a point along it, which becomes a new node. Openings on the far side move
    /// onto the new piece.
    /// </summary>
    public WallGraph SplitWall(WallId wall, PlanPoint point, out NodeId newNode)
    {
        var value = Walls[wall];
        var start = PositionOf(value.Start).ToVec2();
        var end = PositionOf(value.End).ToVec2();
        var parameter = Vec2.ProjectionParameter(point.ToVec2(), start, end);
        // A projection at or beyond either end would make a zero-length or reversed piece, so only
        // points strictly between the endpoints are accepted.
        if (parameter <= 0 || parameter >= 1)
        {
            throw new ArgumentException("The split point must fall strictly inside the wall.", nameof(point));
        }

        // The split node is placed on the centreline at the projected point, not at the raw point,
        // so both pieces stay collinear with the original wall.
        var snapped = PlanPoint.FromComputed(start + (end - start) * parameter);
        // Offsets are measured from the wall's start; with a 4 m wall split at 1.5 m, an opening
        // centred at 3 m moves to the new piece at 1.5 m.
        var splitDistance = PositionOf(value.Start).DistanceTo(snapped);

        newNode = NodeId.New();
        var second = WallId.New();
        var openings = Openings;
        // An opening centred exactly on the split point stays on the first piece, because only
        // offsets strictly greater move.
        foreach (var opening in Openings.Values.Where(opening => opening.Wall == wall && opening.CenterOffset > splitDistance))
        {
            openings = openings.SetItem(opening.Id, opening with
            {
                Wall = second,
                CenterOffset = opening.CenterOffset - splitDistance,
            });
        }

        var nodes = Nodes.Add(newNode, new WallNode(newNode, snapped));
        // The first piece keeps the original id and start, so openings before the split and
        // references to the id stay valid.
        var walls = Walls.SetItem(wall, value with { End = newNode });
        walls = walls.Add(second, value with { Id = second, Start = newNode });
        return new WallGraph(nodes, walls, openings);
    }

    /// <summary>The node nearest a point within a tolerance, if any.</summary>
    public NodeId? FindNode(PlanPoint point, Length tolerance, NodeId? except = null)
    {
        NodeId? found = null;
        var best = double.PositiveInfinity;
        var position = point.ToVec2();
        foreach (var node in Nodes.Values.Where(node => except is null || node.Id != except.Value))
        {
            var distance = Vec2.Distance(node.Position.ToVec2(), position);
            // Strict less-than keeps the first of equally distant nodes, and the tolerance test is
            // inclusive.
            if (distance <= tolerance.ToDouble() && distance < best)
            {
                found = node.Id;
                best = distance;
            }
        }

        return found;
    }

    /// <summary>The wall whose centreline passes within a tolerance of a point, excluding ones ignored.</summary>
    // Curved walls are skipped; only straight runs are considered.
    public WallId? FindWallThrough(PlanPoint point, Length tolerance, Func<Wall, bool>? ignore = null)
    {
        var position = point.ToVec2();
        foreach (var wall in Walls.Values.Where(wall => !wall.IsArc && ignore?.Invoke(wall) != true))
        {
            var start = PositionOf(wall.Start).ToVec2();
            var end = PositionOf(wall.End).ToVec2();
            var parameter = Vec2.ProjectionParameter(position, start, end);
            // The parameter test excludes the endpoints, so a point near a wall's end matches the
            // node there through FindNode rather than this wall.
            if (parameter > 0 && parameter < 1 && Vec2.DistanceToSegment(position, start, end) <= tolerance.ToDouble())
            {
                return wall.Id;
            }
        }

        return null;
    }

    private WallGraph MergeNodes(NodeId from, NodeId into)
    {
        var walls = Walls;
        var openings = Openings;
        // Pairs of walls not touching the merged node are recorded first, so a moved wall that
        // would duplicate an existing wall between the same two nodes can be detected.
        var seen = new HashSet<(NodeId, NodeId)>(Walls.Values
            .Where(wall => wall.Start != from && wall.End != from)
            .Select(wall => Unordered(wall.Start, wall.End)));

        foreach (var wall in Walls.Values.Where(wall => wall.Start == from || wall.End == from))
        {
            var moved = wall with
            {
                Start = wall.Start == from ? into : wall.Start,
                End = wall.End == from ? into : wall.End,
            };

            // A wall that collapses onto a single node, or that would duplicate another wall, is
            // dropped together with its openings.
            if (moved.Start == moved.End || !seen.Add(Unordered(moved.Start, moved.End)))
            {
                walls = walls.Remove(wall.Id);
                openings = openings.RemoveRange(
                    openings.Values.Where(opening => opening.Wall == wall.Id).Select(opening => opening.Id));
            }
            else
            {
                walls = walls.SetItem(wall.Id, moved);
            }
        }

        // The merged node is removed only after every wall that used it has been moved to the
        // surviving node or dropped.
        return new WallGraph(Nodes.Remove(from), walls, openings);
    }

    /// <summary>
    /// Splits every straight wall that a new straight wall crosses, and the new wall with it, so both
    /// meet at a shared node. Crossings are processed in order of position along the new wall.
    /// </summary>
    private WallGraph SplitAtCrossings(WallId wall, Length tolerance)
    {
        if (Walls[wall].IsArc)
        {
            return this;
        }

        var start = PositionOf(Walls[wall].Start).ToVec2();
        var end = PositionOf(Walls[wall].End).ToVec2();

        var crossings = new List<(WallId Wall, Vec2 Point, double Parameter)>();
        // Curved walls are neither split nor used to split, matching FindWallThrough.
        foreach (var other in Walls.Values.Where(other => other.Id != wall && !other.IsArc))
        {
            if (Vec2.TryCrossSegments(
                    start, end, PositionOf(other.Start).ToVec2(), PositionOf(other.End).ToVec2(), tolerance.ToDouble(),
                    out var point, out var parameter))
            {
                crossings.Add((other.Id, point, parameter));
            }
        }

        var result = this;
        var current = wall;
        // Walking crossings in order along the new wall means each split falls on the remaining
        // far piece, which current always tracks.
        foreach (var (other, crossing, _) in crossings.OrderBy(crossing => crossing.Parameter))
        {
            result = result.SplitWall(other, PlanPoint.FromComputed(crossing), out var crossingNode);
            // The other wall is split first to create the shared node, and the new wall then joins
            // that same node rather than creating a second one.
            result = result.SplitWallAt(current, crossingNode, out current);
        }

        return result;
    }

    /// <summary>
    /// Splits a wall at an existing node rather than a new one, so the wall joins that node. Openings
    /// beyond the node move onto the second part.
    /// </summary>
    private WallGraph SplitWallAt(WallId wall, NodeId node, out WallId secondPart)
    {
        var value = Walls[wall];
        // The distance is a straight line from the start, which equals the distance along the wall
        // only because curved walls never reach this point.
        var splitDistance = PositionOf(value.Start).DistanceTo(PositionOf(node));

        secondPart = WallId.New();
        var second = secondPart;
        var openings = Openings;
        foreach (var opening in Openings.Values.Where(opening => opening.Wall == wall && opening.CenterOffset > splitDistance))
        {
            openings = openings.SetItem(opening.Id, opening with
            {
                Wall = second,
                CenterOffset = opening.CenterOffset - splitDistance,
            });
        }

        // No node is added: the split point already exists, unlike in SplitWall.
        var nodes = Nodes;
        var walls = Walls.SetItem(wall, value with { End = node });
        walls = walls.Add(second, value with { Id = second, Start = node });
        return new WallGraph(nodes, walls, openings);
    }

    /// <summary>
    /// The normalised (ordered) pair for an unordered relationship between two nodes, so both
    /// orderings of the same pair compare equal.
    /// </summary>
    internal static (NodeId A, NodeId B) Unordered(NodeId a, NodeId b)
        => a.Value.CompareTo(b.Value) <= 0 ? (a, b) : (b, a);

    private NodeId ResolveNode(PlanPoint point, Length tolerance, out WallGraph graph)
    {
        // An existing node wins over a wall passing nearby, the same priority SettleNode uses.
        var existing = FindNode(point, tolerance);
        if (existing is { } node)
        {
            graph = this;
            return node;
        }

        var through = FindWallThrough(point, tolerance);
        if (through is { } wall)
        {
            graph = SplitWall(wall, point, out var split);
            return split;
        }

        // A point matching neither a node nor a wall becomes a new free-standing node at exactly
        // that position.
        var created = NodeId.New();
        graph = this with { Nodes = Nodes.Add(created, new WallNode(created, point)) };
        return created;
    }
}
