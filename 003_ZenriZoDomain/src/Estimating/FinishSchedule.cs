using System.Collections.Immutable;

using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// What every room of a project is finished in, measured: floor, walls, skirting and
/// ceiling for each, read off the active plan of every floor.
/// </summary>
/// <remarks>
/// <para>
/// The rooms are taken in the explication's order, each with its number there; a room
/// that detection finds no outline for measures no finish.
/// </para>
/// <para>
/// Areas read off the rooms' geometry (<see cref="Measures.OfRoom"/>); when the room has
/// ceiling zones, the wall area is the sum of the wall finish layout's regions instead.
/// </para>
/// </remarks>
public static class FinishSchedule
{
    /// <summary>Everything every room of the project is finished in, read off its current plan.</summary>
    public static ImmutableArray<RoomFinishLine> Of(Project project, Catalog catalog) =>
        [.. project.Floors.SelectMany(floor =>
        {
            var plan = floor.Active;
            var detected = RoomDetection.Detect(plan.Walls, PlanView.ToBe);

            // Rows without a room, or whose room has no detected outline, are dropped, so a line's
            // number can skip values but always matches the explication's numbering.
            return Explication.Of(plan).Rows
                .Where(row => row.Room is not null)
                .Select(row => (row.Number, row.Room!, Outline: RoomDetection.OutlineOf(row.Room!, detected)))
                .Where(entry => entry.Outline is not null)
                .Select(entry =>
                {
                    var (number, room, outline) = entry;
                    // Detection runs once per floor and the result is passed in here, so every
                    // room on the floor is measured against the same set of outlines.
                    var measures = Measures.OfRoom(plan, outline!, room, floor.CeilingHeight, detected);

                    // With ceiling zones, the wall area is the sum of the layout regions' square
                    // metres rather than the measured WallArea.
                    return new RoomFinishLine(floor.Id, number, room, catalog.FinishOf(room, FinishSurface.Floor),
                        catalog.FinishOf(room, FinishSurface.Walls), catalog.FinishOf(room, FinishSurface.Skirting),
                        measures["FloorArea"],
                        room.Finish.CeilingZones.IsEmpty
                            ? measures["WallArea"]
                            : WallFinishLayout.OfRoom(plan, room, outline!, floor.CeilingHeight, catalog)
                                .Sum(wall => wall.Finishes.Sum(region => region.SquareMetres)),
                        measures["SkirtingLength"]) {
                        // The ceiling, cornice and floor-region values go in as init properties,
                        // not constructor arguments; each is read for the same room and outline as
                        // the positional measures.
                        CeilingFinish = catalog.FinishOf(room, FinishSurface.Ceiling),
                        CeilingLayout = CeilingFinishLayout.OfRoom(plan, room, outline!, floor.CeilingHeight, catalog),
                        Cornice = catalog.FinishOf(room, FinishSurface.Cornice),
                        CeilingArea = measures["CeilingArea"],
                        FloorRegions = FloorFinishLayout.OfRoom(room, outline!, catalog),
                        CorniceLength = measures["CorniceLength"] };
                });
        })];
}
