using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// Which faces of the drawing's walls a room is actually bounded by.
/// </summary>
public static class RoomFaces
{
    /// <summary>
    /// How far off a <see cref="WallFace"/>, in millimetres, the point tested against a room is taken.
    /// </summary>
    private const double Probe = 20d;

    /// <summary>
    /// Every <see cref="WallFace"/> of <paramref name="graph"/>, in <see cref="PlanView.ToBe"/>, whose
    /// wall has a shape in <paramref name="geometry"/> and whose point just off its middle lies inside
    /// <paramref name="room"/>. Both faces of each wall are tested.
    /// </summary>
    public static IReadOnlyList<(Wall Wall, WallFace Face)> Of(
        WallGraph graph, PlanGeometry geometry, DetectedRoom room)
    {
        // Each wall is tested on both faces because which face looks into a given room depends on
        // where the room lies.
        var bounding = new List<(Wall, WallFace)>();
        bounding.AddRange(
            from wall in graph.WallsIn(PlanView.ToBe)
            where geometry.Walls.ContainsKey(wall.Id)
            from face in new[] { geometry.Walls[wall.Id].Left, geometry.Walls[wall.Id].Right }
            where room.Contains(Inside(face))
            select (wall, face));
        return [.. bounding];
    }

    /// <summary>A point <see cref="Probe"/> off <paramref name="face"/>, midway along it.</summary>
    private static Vec2 Inside(WallFace face) =>
        face.PointAt(face.Length.ToDouble() / 2, face.Side == WallSide.Left ? Probe : -Probe);
}
