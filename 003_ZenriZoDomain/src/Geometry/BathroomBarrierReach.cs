/*
 * Decides whether a person standing in a seed area can reach a target within a radius when
 * barriers block only part of the height band, and draws the area they can reach. The constructor
 * splits nearby barriers into those spanning the whole band, which share one visibility graph, and
 * partial ones, each with its own graph plus a straight distance from the seed. MayReach and Cover
 * both rely on MinimumDistance, and Cover refines a grid of square cells against it. Step is
 * called on the shared barrier set at each unit of work, and each graph calls ExceedLimit above
 * 128 nodes.
 */
using NetTopologySuite.Algorithm;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

using NetTopologySuite.Geometries;

/// <summary>Follows a connected route through where a person can stand around every partial barrier with bounded work.</summary>
public sealed class BathroomBarrierReach
{
    private static readonly GeometryFactory Factory = new();
    private readonly BathroomBarrierSet barriers;
    private readonly Geometry seed;
    private readonly double radius;
    private readonly double bottom;
    private readonly double top;
    private readonly PlanarDistance complete;
    /// <summary>
    /// One entry per partial barrier: Distance routes around that barrier alone, and Reach is the
    /// barrier's straight distance from the seed.
    /// </summary>
    private readonly (BathroomBarrier Barrier, Geometry Shape, PlanarDistance Distance, double Reach)[] partial;

    internal BathroomBarrierReach(
        BathroomBarrierSet barriers, Geometry seed, double radius, double bottom, double top, Geometry boundary)
    {
        this.barriers = barriers;
        this.seed = seed;
        this.radius = radius;
        this.bottom = bottom;
        this.top = top;
        // Keeps barriers within radius + 1 of the seed whose height range overlaps the band; the
        // extra 1 matches the tolerance of the radius tests below.
        var nearby = barriers.Items.Where(item =>
            item.Shape.Distance(seed) <= radius + 1
            && (double)item.Barrier.BottomMillimetres <= top && (double)item.Barrier.TopMillimetres >= bottom).ToArray();
        // Complete means spanning the whole band. For a band of 100 to 2000, a barrier from 0 to
        // 2400 is complete, while one from 0 to 1200 stays partial.
        var complete = nearby.Where(item =>
            (double)item.Barrier.BottomMillimetres <= bottom && (double)item.Barrier.TopMillimetres >= top).ToArray();
        this.complete = new(barriers, seed, boundary, complete.Select(item => item.Shape));
        partial = nearby.Except(complete).Select(item => (item.Barrier, item.Shape,
            new PlanarDistance(barriers, seed, boundary, new[] { item.Shape }), item.Shape.Distance(seed))).ToArray();
    }

    /// <summary>Whether a person can reach anything capable of touching the bounded target.</summary>
    /// <param name="target">A possible contact shape for one object.</param>
    /// <param name="targetBottom">The height band in which that contact can happen.</param>
    /// <param name="targetTop">The top of that height band.</param>
    /// <returns>True when the route is unknown, had enough standing space, or passes over/under partial walls.</returns>
    public bool MayReach(Geometry target, double targetBottom, double targetTop) =>
        barriers.Bounded(() =>
        {
            // When a barrier in the target's height band touches the target, the target is widened
            // by 60. A contact across that barrier's face then still counts, matching the 60 halo
            // Cover adds to the display.
            var contact = barriers.Items.Any(item =>
                (double)item.Barrier.BottomMillimetres <= targetTop && (double)item.Barrier.TopMillimetres >= targetBottom
                && item.Shape.Intersects(target))
                ? target.Buffer(60)
                : target;
            // Only the overlap of the zone's band and the target's band is measured.
            return MinimumDistance(
                contact, Math.Max(bottom, targetBottom), Math.Min(top, targetTop)) <= radius + 1;
        }, true, false);

    /// <summary>Finds the shortest practical walking distance to where the object can touch.</summary>
    private double MinimumDistance(Geometry target, double targetBottom, double targetTop)
    {
        barriers.Step();
        // Starts from the route around every complete barrier, which is a lower bound on the walk.
        var best = complete.Of(target);
        foreach (var barrier in partial)
        {
            // Practical candidate distance never exceeds the walking route distance, so using it does
            // not miss the best walk or make reach greater than it actually is.
            var direct = barrier.Distance.Of(target);
            var leaveDistance = target.Distance(barrier.Shape);
            // Crossing over is impossible when the barrier reaches the band top. Otherwise it
            // costs the seed-to-barrier distance plus the hypotenuse of the remaining horizontal
            // gap and the climb above the target top. For example, Reach 200, leaveDistance 300
            // and barrier top 400 above the target top give 200 + 500 = 700.
            var over = (double)barrier.Barrier.TopMillimetres >= top ? double.PositiveInfinity
                : barrier.Reach + Math.Sqrt(leaveDistance * leaveDistance
                    + Math.Pow(Math.Max(0, (double)barrier.Barrier.TopMillimetres - targetTop), 2));
            var under = (double)barrier.Barrier.BottomMillimetres <= bottom ? double.PositiveInfinity
                : barrier.Reach + Math.Sqrt(leaveDistance * leaveDistance
                    + Math.Pow(Math.Max(0, targetBottom - (double)barrier.Barrier.BottomMillimetres), 2));
            // Each partial barrier yields its own lower bound, the cheapest of going around it,
            // over it or under it. Taking the largest keeps the tightest bound: with complete 500
            // and this barrier 700, best becomes 700.
            best = Math.Max(best, Math.Min(direct, Math.Min(over, under)));
        }
        return best;
    }

    /// <summary>Shows only the continuous space that a person can stand in around partial barriers.</summary>
    public Geometry DisplayShape(Geometry envelope, double displayBottom, double displayTop) =>
        barriers.Bounded(() => Cover(envelope, displayBottom, displayTop), envelope, true);

    /// <summary>
    /// Builds the displayed area by recursively splitting a square into quarters. A cell is kept
    /// once it is proven reachable or is no larger than 40.
    /// </summary>
    private Geometry Cover(Geometry envelope, double displayBottom, double displayTop)
    {
        var pieces = new List<Geometry>();
        void Empty(double x, double y, double size)
        {
            barriers.Step();
            var cell = Factory.ToGeometry(new Envelope(x, x + size, y, y + size));
            // Cells outside the envelope, or farther than radius + 1 from the seed, are dropped
            // with no route search.
            if (!envelope.Intersects(cell) || seed.Distance(cell) > radius + 1) return;
            if (MinimumDistance(cell, displayBottom, displayTop) > radius + 1) return;
            var centre = Factory.CreatePoint(new Coordinate(x + size / 2, y + size / 2));
            // A barrier-free cell is kept whole when the centre's distance plus the half-diagonal
            // fits the radius. For example, size 100 gives a half-diagonal of 70.7, so a centre at
            // 200 passes a radius of 300.
            if (size <= 40
                || (!barriers.Items.Any(item => item.Shape.Intersects(cell))
                    && MinimumDistance(centre, displayBottom, displayTop) + size / Math.Sqrt(2) <= radius))
            {
                pieces.Add(cell);
                return;
            }
            // Each split halves the side, so a root of 1000 reaches 31.25 after five levels, and
            // cells that size are accepted.
            var half = size / 2;
            Empty(x, y, half); Empty(x + half, y, half); Empty(x, y + half, half); Empty(x + half, y + half, half);
        }
        var bounds = envelope.EnvelopeInternal;
        // The root square starts at the envelope's lower corner, with a side equal to the
        // envelope's larger extent, so it covers the whole envelope.
        Empty(bounds.MinX, bounds.MinY, Math.Max(bounds.Width, bounds.Height));
        // Snaps the union to a 0.001 grid. The 0.01 buffer then fuses cells that only touch along
        // edges.
        var covered = pieces.Count == 0 ? Factory.CreatePolygon()
            : UnaryUnionNG.Union(pieces, new PrecisionModel(1000)).Buffer(0.01);
        var reaches = barriers.Items
            .Where(item => (double)item.Barrier.BottomMillimetres <= displayTop && (double)item.Barrier.TopMillimetres >= displayBottom)
            .Select(item => item.Shape).ToArray();
        if (reaches.Length != 0 && !covered.IsEmpty)
        {
            // Adds back the parts of barriers in the display band that lie within 60 of the
            // covered area, the same contact margin used in MayReach.
            var reachHalo = OverlayNGRobust.Overlay( covered.Buffer(60), OverlayNGRobust.Union(reaches), SpatialFunction.Intersection);
            covered = OverlayNGRobust.Overlay(covered, reachHalo, SpatialFunction.Union);
        }
        return OverlayNGRobust.Overlay(covered, envelope, SpatialFunction.Intersection);
    }

    /// <summary>Measures a walking route for one sampled contact shape at one height band.</summary>
    private sealed class PlanarDistance
    {
        private readonly BathroomBarrierSet budget;
        private readonly Geometry source;
        private readonly Geometry free;
        private readonly Coordinate[] nodes;
        private readonly double[] distances;

        /// <summary>
        /// Builds a visibility graph over the space left after removing the obstacles, and runs
        /// Dijkstra once from the seed.
        /// </summary>
        public PlanarDistance(BathroomBarrierSet budget, Geometry source, Geometry boundary, IEnumerable<Geometry> obstacles)
        {
            this.budget = budget;
            var walls = obstacles.ToArray();
            var passable = walls.Length == 0 ? boundary
                : OverlayNGRobust.Overlay(boundary, OverlayNGRobust.Union(walls), SpatialFunction.Difference);
            // The tiny outward buffer lets a segment that runs along a wall edge still be covered
            // by free space.
            free = passable.Buffer(0.01);
            this.source = OverlayNGRobust.Overlay(source, free, SpatialFunction.Intersection);
            // Uses reflex outer-ring corners and every hole vertex as graph nodes. Distinct
            // removes repeated coordinates such as a ring's closing point.
            nodes = Enumerable.Range(0, passable.NumGeometries).Select(passable.GetGeometryN).OfType<Polygon>()
                .SelectMany(polygon => ReflexVertices(polygon.ExteriorRing).Concat(
                    polygon.Holes.SelectMany(hole => hole.Coordinates)))
                .Distinct().ToArray();
            if (nodes.Length > 128) BathroomBarrierSet.ExceedLimit();
            // A node the seed cannot see directly starts at infinity.
            distances = nodes.Select(node => Direct(this.source, Factory.CreatePoint(node))).ToArray();
            var done = new bool[nodes.Length];
            for (var count = 0; count < nodes.Length; count++)
            {
                // This is a quadratic Dijkstra: each pass finishes the closest unfinished node.
                var current = Enumerable.Range(0, nodes.Length).Where(index => !done[index])
                    .MinBy(index => distances[index]);
                // The remaining nodes are unreachable, so they keep infinite distances.
                if (double.IsPositiveInfinity(distances[current])) break;
                done[current] = true;
                for (var next = 0; next < nodes.Length; next++)
                {
                    if (done[next]) continue;
                    var distance = distances[current] + nodes[current].Distance(nodes[next]);
                    // The cheap length test comes first, so the costly visibility check runs only
                    // for improving edges.
                    if (distance < distances[next] && Visible(nodes[current], nodes[next])) distances[next] = distance;
                }
            }
            // Sorts nodes by distance. In Of, once one node is skipped for being no shorter than
            // best, every later node is skipped too.
            Array.Sort(distances, nodes);
        }

        // Only a reflex corner of the outer ring can be a bend in a shortest route around it.
        private static IEnumerable<Coordinate> ReflexVertices(LineString ring)
        {
            var points = ring.Coordinates;
            // The ring is closed, so its last coordinate repeats the first and is excluded from
            // the count.
            var count = points.Length - 1;
            var ccw = Orientation.IsCCW(points);
            for (var index = 0; index < count; index++)
            {
                var turn = Orientation.Index(
                    points[(index + count - 1) % count], points[index], points[(index + 1) % count]);
                // On a counter-clockwise ring a clockwise turn marks a corner pointing into free
                // space, and the reverse holds on a clockwise ring.
                if (ccw ? turn == OrientationIndex.Clockwise : turn == OrientationIndex.CounterClockwise)
                    yield return points[index];
            }
        }

        /// <summary>Finds the shortest visible route to any part of the target shape.</summary>
        public double Of(Geometry target)
        {
            var passable = OverlayNGRobust.Overlay(target, free, SpatialFunction.Intersection);
            // An unreachable seed, or a target lying wholly inside obstacles, gives infinity.
            if (passable.IsEmpty || source.IsEmpty) return double.PositiveInfinity;
            var best = Direct(source, passable);
            for (var index = 0; index < nodes.Length; index++)
            {
                // A route through this node cannot beat best, because the remaining leg is never
                // negative.
                if (distances[index] >= best) continue;
                best = Math.Min(best, distances[index] + Direct(Factory.CreatePoint(nodes[index]), passable));
            }
            return best;
        }

        /// <summary>Measures a visible straight-line distance between two shapes.</summary>
        private double Direct(Geometry from, Geometry to)
        {
            budget.Step();
            if (from.IsEmpty || to.IsEmpty) return double.PositiveInfinity;
            var best = double.PositiveInfinity;
            foreach (var component in Components(from))
                foreach (var destination in Components(to))
                {
                    budget.Step();
                    // Only the segment between each pair's nearest points is tested. A pair whose
                    // segment leaves free space adds nothing here.
                    var pair = NetTopologySuite.Operation.Distance.DistanceOp.NearestPoints(component, destination);
                    var distance = pair[0].Distance(pair[1]);
                    if (distance < best && Visible(pair[0], pair[1])) best = distance;
                }
            return best;
        }

        /// <summary>Breaks a shape into its separate movable parts.</summary>
        private static IEnumerable<Geometry> Components(Geometry geometry)
        {
            if (geometry is GeometryCollection collection)
                foreach (var nested in collection.Geometries.SelectMany(Components)) yield return nested;
            else if (!geometry.IsEmpty) yield return geometry;
        }

        /// <summary>Checks that a simple straight connection stays inside free bathroom space.</summary>
        private bool Visible(Coordinate start, Coordinate end)
        {
            budget.Step();
            // Two coincident points count as visible without a geometry test.
            return start.Equals2D(end)
                || free.Covers(Factory.CreateLineString(new[] { start, end }));
        }
    }
}
