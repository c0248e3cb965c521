using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// One line of the opening schedules: the openings standing in the to-be plan, grouped by
/// kind, size and finish, with how many there are and which rooms they stand beside.
/// </summary>
public sealed record OpeningMark(
    // The schedule's prefix and the group's number, as "О-1".
    string Mark,
    OpeningKind Kind,
    Length Width,
    Length Height,
    Length Sill,
    int Count,
    // The rooms the openings are geometrically beside, deduplicated by identity — an opening
    // on an interior wall stands between two rooms. Empty when neither side lies inside a
    // detected room.
    ImmutableArray<Room> Rooms,
    // The compass bearing each window of the group faces — empty for doors. Several values
    // mean the group spans different facades.
    ImmutableArray<double> Bearings,
    // The finishes the group's openings share.
    WindowFinish Window,
    DoorFinish Door,
    // The door lining's extension for the group's wall thickness; zero for all but doors.
    Length Extension
);

public static class OpeningSchedule
{
    /// <summary>
    /// Distance along the wall normal from an opening's face to where the room on that side is
    /// read: beside the opening, clear of the frame.
    /// </summary>
    private const double Beside = 50d;

    /// <summary>The project's windows in the to-be plan: window numbers, schedule order.</summary>
    public static IReadOnlyList<OpeningMark> Windows(Project project) =>
        Marks(project, kind => kind == OpeningKind.Window, prefix: "О");

    /// <summary>
    /// The project's doors in the to-be plan: door numbers, schedule order.
    /// </summary>
    public static IReadOnlyList<OpeningMark> Doors(Project project) =>
        Marks(project, kind => kind is OpeningKind.Door or OpeningKind.ExteriorDoor, prefix: "Д");

    /// <summary>
    /// The rooms on either side of an opening: the one just past its left face and the one
    /// just past its right face. Either slot may be empty (the exterior side of a facade
    /// opening, a void the probe falls into) and the two sides may be the same room.
    /// </summary>
    public static (Room? Left, Room? Right) RoomsBeside(OpeningGeometry shape,
        IReadOnlyList<DetectedRoom> rooms, IEnumerable<Room> records)
    {
        // Both probes are offset along the same left normal: added at the left face and subtracted
        // at the right. Each therefore lands 50 units outside its own face, on opposite sides of
        // the wall.
        var normal = shape.Direction.LeftNormal() * Beside;
        return (At((shape.LeftStart + shape.LeftEnd) / 2 + normal),
                At((shape.RightStart + shape.RightEnd) / 2 - normal));

        Room? At(Vec2 point)
        {
            // When detected rooms overlap at the probe point, the first one in detection order
            // wins.
            var room = rooms.FirstOrDefault(room => room.Contains(point));
            // A detected room with no matching record yields whatever RecordOf returns for it,
            // possibly null.
            return room is null ? null : RoomDetection.RecordOf(room, records);
        }
    }

    /// <summary>
    /// Marks are numbered from 1 in order of descending area, with kind as the tie-break. For
    /// example, a 900×2100 group becomes "-1" ahead of an 800×2100 group.
    /// </summary>
    private static List<OpeningMark> Marks(Project project, Func<OpeningKind, bool> include, string prefix)
    {
        var members = new List<(Opening Opening, Wall Wall, Floor Floor, ImmutableArray<Room> Rooms, double? Bearing)>();
        foreach (var floor in project.Floors)
        {
            var graph = floor.Active.Walls;
            // Geometry and rooms are rebuilt per floor for the to-be view, so probes only see
            // rooms standing after the renovation.
            var geometry = WallGeometry.Build(graph, PlanView.ToBe, floor.CeilingHeight);
            var rooms = RoomDetection.Detect(graph, PlanView.ToBe);
            // Openings without built geometry are skipped. RoomsBeside needs their faces, and the
            // indexer at the next step would otherwise throw.
            foreach (var opening in graph.Openings.Values
                         .Where(opening => include(opening.Kind)
                                        && opening.Status.IsVisibleIn(PlanView.ToBe)
                                        && geometry.Openings.ContainsKey(opening.Id)))
            {
                var (left, right) = RoomsBeside(geometry.Openings[opening.Id], rooms, floor.Active.Rooms.Values);
                // Deduplicating by Id collapses the case where both faces open into the same room
                // into one entry.
                var beside = ImmutableArray.ToImmutableArray(new[] { left, right }.OfType<Room>().DistinctBy(room => room.Id));
                // Only windows get a bearing. Exterior doors carry null like interior doors, so
                // their Bearings stay empty.
                members.Add((opening, graph.Walls[opening.Wall], floor, beside,
                    opening.Kind != OpeningKind.Window ? null
                        : Compass.Bearing(Compass.OutwardNormal(graph, opening.Id), floor.NorthAngle)));
            }
        }
        // Grouped by kind, size and finish; largest area first, then by kind.
        return members
            .GroupBy(entry => (entry.Opening.Kind, entry.Opening.Width, entry.Opening.Height,
                entry.Opening.SillHeight, entry.Opening.Window, entry.Opening.Door,
                Extension: entry.Opening.Door.ExtensionWidth(entry.Wall.Thickness)))
            .OrderByDescending(group => group.Key.Width.Millimetres * group.Key.Height.Millimetres)
            .ThenBy(group => group.Key.Kind)
            .Select((group, index) => new OpeningMark(
                $"{prefix}-{index + 1}",
                group.Key.Kind, group.Key.Width, group.Key.Height, group.Key.SillHeight,
                group.Count(), ImmutableCollectionsMarshal.AsImmutableArray(group.SelectMany(entry => entry.Rooms).DistinctBy(room => room.Id).ToArray()),
                ImmutableCollectionsMarshal.AsImmutableArray(group.Select(entry => entry.Bearing).OfType<double>().ToArray()),
                group.Key.Window, group.Key.Door, group.Key.Kind == OpeningKind.Door ? group.Key.Extension : Length.Zero))
            .ToList();
    }
}
