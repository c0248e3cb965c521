using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>The explication of a plan variant. Each row is a space actually enclosed by walls in the variant, so the table matches what the plan depicts.</summary>
public sealed record Explication(ImmutableArray<ExplicationRow> Rows)
{
    /// <summary>
    /// Label points are grouped into horizontal bands 1000 units tall, so rooms in the same band
    /// sort by X. Y 1200 and 1900 both fall in band 1.
    /// </summary>
    private const double RowHeight = 1000d;

    /// <summary>
    /// Rows without a room record are never living area, but Total still counts them.
    /// </summary>
    public Area Living => Sum(row => row.Room is not null && RoomAreas.IsLiving(row.Room.Type));

    /// <summary>The area of all rows that are not outdoor spaces.</summary>
    public Area Total => Sum(row => row.Room is null || !RoomAreas.IsOutdoor(row.Room.Type));

    /// <summary>
    /// Unlike Living and Total, this sums the factored Counted value, not the raw Area.
    /// </summary>
    public Area TotalWithOutdoor => Rows.Aggregate(Area.Zero, (sum, row) => sum + row.Counted);

    public int RoomsWithoutType => Rows.Count(row => (row.Room?.Type ?? RoomType.Unspecified) is RoomType.Unspecified);

    /// <summary>Reads the enclosed areas of <paramref name="plan"/>'s to-be walls, names them from its room records and numbers them in reading order, the same order <see cref="NumbersOf"/> uses.</summary>
    public static Explication Of(PlanVariant plan) => new(
        ImmutableCollectionsMarshal.AsImmutableArray(RoomDetection.Detect(plan.Walls, PlanView.ToBe)
            .OrderBy(detected => Math.Floor(detected.LabelPoint.Y / RowHeight))
            .ThenBy(detected => detected.LabelPoint.X)
            .Select((detected, index) =>
            {
                // Null when no room record matches the detected space; the row then counts with
                // the Unspecified factor.
                var room = RoomDetection.RecordOf(detected, plan.Rooms.Values);

                // Numbers start at 1 and follow the sorted order.
                return new ExplicationRow(index + 1, room, detected.Area, RoomAreas.TotalAreaFactor(room?.Type ?? RoomType.Unspecified));
            })
            .ToArray()));

    /// <summary>Draws the plan's room numbers from the same derived table that the totals read.</summary>
    public static ImmutableDictionary<RoomId, int> NumbersOf(Project project) => project.Floors
        .SelectMany(floor => Of(floor.Active).Rows)
        .Where(row => row.Room is not null)
        .GroupBy(row => row.Room!.Id)
        .ToImmutableDictionary(group => group.Key, group => group.First().Number);

    private Area Sum(Func<ExplicationRow, bool> include) =>
        Rows.Where(include).Aggregate(Area.Zero, (sum, row) => sum + row.Area);
}
