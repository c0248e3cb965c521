/*
 * Checks that RoomDetection finds closed rooms in WallGraphs built from 200 mm centred block walls
 * and measures them between wall faces, not on the wall axes. Each test builds a plan, detects its
 * rooms and compares the areas rounded to three places.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using Xunit;

namespace ZenriZo.Tests.Domain;

public sealed class RoomDetectionTests
{
    [Fact]
    public void A_closed_outline_of_walls_is_found_as_a_room_measured_between_the_wall_faces()
    {
        // 4000 × 3000 mm on the wall axes with 200 mm walls leaves 3800 × 2800 mm inside.
        var graph = DomainPlan.Rectangle(4000, 3000, out _);

        var room = Assert.Single(RoomDetection.Detect(graph, PlanView.ToBe));

        // 3800 × 2800 mm is 10 640 000 mm², or 10.64 m².
        Assert.Equal(10.64m, Math.Round(room.Area.SquareMetres, 3));
        // 2 × (3800 + 2800) = 13200 mm around the inner faces.
        Assert.Equal(13200m, Math.Round(room.Perimeter.Millimetres));
    }

    [Fact]
    public void A_partition_splits_the_outline_into_two_rooms()
    {
        var graph = DomainPlan.Rectangle(6000, 3000, out _)
            .AddWall(ZenriZo.Domain.Units.PlanPoint.Mm(3000, 0), ZenriZo.Domain.Units.PlanPoint.Mm(3000, 3000),
                DomainPlan.Block, ZenriZo.Domain.Units.Length.Mm(20), out _);

        var rooms = RoomDetection.Detect(graph, PlanView.ToBe);

        // Each half spans the 100 mm to 2900 mm faces, so 2800 × 2800 mm = 7.84 m². The areas are
        // equal, so the order of the rooms does not matter.
        Assert.Equal([7.84m, 7.84m], rooms.Select(room => Math.Round(room.Area.SquareMetres, 3)));
    }

    [Fact]
    public void A_free_standing_walled_box_is_cut_out_whole_and_its_inside_is_a_room_of_its_own()
    {
        // A 2000 × 2000 mm box of 200 mm walls inside an 8000 × 6000 mm outline: its 2200 mm
        // footprint leaves the room around it, and the 1800 mm space inside it is another room.
        var graph = DomainPlan.Rectangle(8000, 6000, out _);
        (int X, int Y)[] corners = [(3000, 2000), (5000, 2000), (5000, 4000), (3000, 4000)];
        for (var index = 0; index < 4; index++)
            graph = graph.AddWall(ZenriZo.Domain.Units.PlanPoint.Mm(corners[index].X, corners[index].Y),
                ZenriZo.Domain.Units.PlanPoint.Mm(corners[(index + 1) % 4].X, corners[(index + 1) % 4].Y),
                DomainPlan.Block, ZenriZo.Domain.Units.Length.Mm(20), out _);

        var rooms = RoomDetection.Detect(graph, PlanView.ToBe);

        // Order makes the check independent of Detect's order. The outer room is 7800 × 5800 =
        // 45.24 m² less the 2200 × 2200 = 4.84 m² footprint, leaving 40.4 m². The box's inside is
        // 1800 × 1800 = 3.24 m².
        Assert.Equal([3.24m, 40.4m], rooms.Select(room => Math.Round(room.Area.SquareMetres, 3)).Order());
    }
}
