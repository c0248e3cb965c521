using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>One fixture, placed in the room it sits in.</summary>
/// <remarks>Number is the running explication number of the room.</remarks>
public sealed record FixtureLine(FloorId Floor, int? Number, Room? Room, Fixture Fixture, FixtureType Type);

/// <summary>The per-trade explication of built-in fixtures from the active plan.</summary>
public static class FixtureSchedule
{
    /// <summary>The fixture schedule of a project, in floor, room, catalogue order.</summary>
    /// <remarks>A fixture's room is the detected room that contains its position, absent when it sits outside all rooms.</remarks>
    public static ImmutableArray<FixtureLine> Of(Project project, FixtureCatalog catalog, IReadOnlySet<FixtureDiscipline> trades)
    {
        var numbers = Explication.NumbersOf(project);
        var lines = project.Floors.SelectMany(floor =>
        {
            var plan = floor.Active;
            // Rooms are detected from the to-be walls of the active plan, not from stored room
            // records.
            var rooms = RoomDetection.Detect(plan.Walls, PlanView.ToBe);
            return plan.Fixtures.Values
                .Select(fixture => (fixture, type: catalog.Type(fixture.Type)))
                .Where(entry => trades.Contains(entry.type?.Discipline ?? FixtureDiscipline.Furniture))
                .Select(entry =>
                {
                    var room = rooms.FirstOrDefault(room => room.Contains(entry.fixture.Position.ToVec2()));
                    var recordOfRoom = room is not null ? RoomDetection.RecordOf(room, plan.Rooms.Values) : null;
                    // Number stays null when the containing room has no stored record or no
                    // explication number, so the line sorts last.
                    return new FixtureLine(floor.Id, recordOfRoom is not null && numbers.TryGetValue(recordOfRoom.Id, out var number) ? number : null, recordOfRoom, entry.fixture, entry.type);
                })
                .OrderBy(line => line.Number ?? int.MaxValue)
                .ThenBy(line => catalog.Types.IndexOf(line.Type))
                .ThenBy(line => line.Fixture.Label, StringComparer.CurrentCulture);
        });
        // Wrapping the fresh array without copying is fine because nothing else holds a reference
        // to it.
        return ImmutableCollectionsMarshal.AsImmutableArray(lines.ToArray());
    }
}
