using System.Collections.Immutable;
using NetTopologySuite.Algorithm.Construct;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using ZenriZo.Domain.Model;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// A space the walls of a drawing enclose, with no name, type or height of its own.
/// </summary>
/// <param name="Islands">
/// The wall masses standing free inside the room. They are not part of the room's area,
/// so they are recorded here and subtracted from <see cref="Area"/>.
/// </param>
/// <param name="LabelPoint">Where the room is at its widest, which is where its label belongs.</param>
public sealed record DetectedRoom(
    ImmutableArray<Vec2> Outline,
    ImmutableArray<ImmutableArray<Vec2>> Islands,
    Vec2 LabelPoint,
    double AreaSquareMillimetres,
    double PerimeterMillimetres)
{
    /// <summary>Room space net of the islands in it.</summary>
    public Units.Area Area => Units.Area.FromComputed(AreaSquareMillimetres);

    /// <summary>The length of the outline.</summary>
    public Units.Length Perimeter => Units.Length.FromComputed(PerimeterMillimetres);

    public bool Contains(Vec2 point) =>
        RingContains(Outline, point) && !Islands.Any(island => RingContains(island, point));

    /// <summary>
    /// Whether <paramref name="point"/> lies inside <paramref name="ring"/>, by even-odd ray casting.
    /// </summary>
    private static bool RingContains(ImmutableArray<Vec2> ring, Vec2 point)
    {
        var inside = false;
        // Each pass pairs a vertex with the one before it, starting from the last, so the closing
        // edge is included.
        for (int current = 0, previous = ring.Length - 1; current < ring.Length; previous = current++)
        {
            // Only edges that straddle the point's Y are tested, which also keeps the division
            // from ever being by zero.
            if (((ring[current].Y > point.Y) != (ring[previous].Y > point.Y))
                && (point.X < (ring[previous].X - ring[current].X) * (point.Y - ring[current].Y)
                                / (ring[previous].Y - ring[current].Y) + ring[current].X))
            {
                inside = !inside;
            }
        }
        return inside;
    }
}

/// <summary>
/// Finds the rooms a wall graph encloses, and reconciles the rooms a person has already
/// drawn against what is actually there.
/// </summary>
public static class RoomDetection
{
    /// <summary>
    /// The smallest enclosed space, in square millimetres (0.1 m²), that counts as a room.
    /// </summary>
    private const double SmallestRoom = 100000d;

    private static readonly GeometryFactory Factory = new();

    /// <summary>
    /// Every closed space the walls of <paramref name="graph"/> enclose in <paramref name="view"/>.
    /// </summary>
    public static IReadOnlyList<DetectedRoom> Detect(WallGraph graph, PlanView view)
    {
        // Walls are built with zero extra length, so the footprint holes are the rooms as the
        // walls themselves bound them.
        var geometry = WallGeometry.Build(graph, view, Units.Length.Zero);
        var polygons = geometry.Walls.Values.Select(shape => shape.Outline)
            .Concat(geometry.Junctions.Select(junction => junction.Outline))
            .Select(ToPolygon)
            .Where(polygon => polygon is not null)
            .Cast<NtsGeometry>()
            .ToList();
        // With no usable wall or junction outline there is nothing to union, so the result is
        // empty.
        if (polygons.Count == 0)
        {
            return [];
        }

        // The union of every wall and junction footprint; walls that meet join into one face.
        var footprint = CascadedPolygonUnion.Union(polygons);
        var faces = Enumerable.Range(0, footprint.NumGeometries)
            .Select(footprint.GetGeometryN)
            .OfType<Polygon>()
            .ToArray();
        var rooms = new List<DetectedRoom>();
        // Every hole in the footprint is a space walls box in entirely; any face standing
        // free inside it is cut back out of it as an island.
        foreach (var hole in faces.SelectMany(polygon => polygon.Holes))
        {
            // The hole is rebuilt as its own polygon so that faces lying wholly inside it can be
            // found and subtracted.
            var floor = Factory.CreatePolygon(hole.Coordinates);
            var islands = faces.Where(floor.Contains).ToArray();
            // Area comes from the space net of islands, while the stored perimeter is the hole's
            // outer length only.
            var space = islands.Aggregate<Polygon, NtsGeometry>(floor, (current, island) => current.Difference(Factory.CreatePolygon(island.Shell)));
            if (space.Area < SmallestRoom)
            {
                continue;
            }
            // The label point is the centre of the largest circle that fits, found to within 10
            // mm, so it falls in the widest part even of an L-shaped room.
            var anchor = MaximumInscribedCircle.GetCenter(space, tolerance: 10).Coordinate;
            rooms.Add(new DetectedRoom(
                Ring(hole),
                [.. islands.Select(island => Ring(island.Shell))],
                new Vec2(anchor.X, anchor.Y),
                space.Area,
                hole.Length));
        }
        return rooms;
    }

    /// <summary>
    /// Reconciles what has been drawn with what the walls now enclose. Each detected space,
    /// largest first, keeps the first record whose seed falls in it, preferring records a
    /// person has named, typed or given a height to; a detected space with no record in it
    /// is minted a new one. Records whose seed falls in no detected space are dropped.
    /// </summary>
    public static ImmutableDictionary<RoomId, Room> Reconcile(WallGraph graph, ImmutableDictionary<RoomId, Room> rooms)
    {
        var reconciled = ImmutableDictionary.CreateBuilder<RoomId, Room>();
        // Records with a name, type or height sort before blank ones and ties break by id, so
        // which record survives a shared space does not depend on dictionary order.
        var remaining = rooms.Values.OrderBy(room => IsBlank(room)).ThenBy(room => room.Id.Value).ToList();

        // Larger spaces choose first; a seed that lies in a nested space is claimed by the larger
        // one before the smaller one is looked at.
        foreach (var detected in Detect(graph, PlanView.ToBe).OrderByDescending(room => room.AreaSquareMillimetres))
        {
            var existing = remaining.FirstOrDefault(room => detected.Contains(room.Seed.ToVec2()));
            if (existing is null)
            {
                // A new record is seeded at the label point, so detecting the same walls again
                // finds it in the same space.
                var minted = new Room(RoomId.New(), Units.PlanPoint.FromComputed(detected.LabelPoint), null, RoomType.Unspecified);
                reconciled.Add(minted.Id, minted);
                continue;
            }
            // Every other record whose seed falls in the same space is dropped.
            remaining.RemoveAll(room => detected.Contains(room.Seed.ToVec2()));
            reconciled.Add(existing.Id, existing);
        }
        return reconciled.ToImmutable();
    }

    private static bool IsBlank(Room room) =>
        room.Name is null && room.Type == RoomType.Unspecified && room.CeilingHeight is null;

    /// <summary>
    /// The first of <paramref name="rooms"/> whose seed point falls in <paramref name="detected"/>,
    /// and <c>null</c> where none does.
    /// </summary>
    public static Room? RecordOf(DetectedRoom detected, IEnumerable<Room> rooms) =>
        rooms.FirstOrDefault(room => detected.Contains(room.Seed.ToVec2()));

    /// <summary>The outline <paramref name="room"/>'s seed falls in, and <c>null</c> where it falls in none.</summary>
    public static DetectedRoom? OutlineOf(Room room, IReadOnlyList<DetectedRoom> detected) =>
        detected.FirstOrDefault(outline => outline.Contains(room.Seed.ToVec2()));

    private static Polygon? ToPolygon(ImmutableArray<Vec2> outline)
    {
        // Fewer than three points enclose no area, so that outline is left out of the union.
        if (outline.Length < 3)
        {
            return null;
        }
        var ring = outline.Select(point => new Coordinate(point.X, point.Y))
            .Append(new Coordinate(outline[0].X, outline[0].Y))
            .ToArray();
        var polygon = Factory.CreatePolygon(ring);
        // Buffer(0) repairs a self-crossing outline; when the repair yields several pieces the
        // result is not a Polygon, and the outline is dropped.
        return polygon.IsValid ? polygon : polygon.Buffer(0) as Polygon;
    }

    /// <summary>The same outline with the closing point <see cref="LinearRing"/> adds removed.</summary>
    private static ImmutableArray<Vec2> Ring(LineString ring) =>
        [.. ring.Coordinates.SkipLast(1).Select(c => new Vec2(c.X, c.Y))];
}
