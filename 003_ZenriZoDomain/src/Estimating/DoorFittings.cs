using NetTopologySuite.Geometries;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Estimating;

// Двери плана «после ремонта»: какие комнаты по сторонам проёма, нужен ли
// порог и какие погонные детали наличников и доборов из этого следуют.
public static class DoorFittings
{
    // Нахлёст наличника на стену, мм.
    public const decimal TrimWidth = 70m;

    /// <summary>
    /// Only visible doors and internal openings of the to-be plan that have built geometry are
    /// returned, so the indexer on geometry.Openings below cannot miss.
    /// </summary>
    public static IReadOnlyList<PlanDoor> Of(PlanVariant plan, Length floorCeiling)
    {
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, floorCeiling);
        var rooms = RoomDetection.Detect(plan.Walls, PlanView.ToBe);

        return plan.Walls.Openings.Values
            .Where(opening => opening.Kind is OpeningKind.Door or OpeningKind.Doorway && opening.Status.IsVisibleIn(PlanView.ToBe) && geometry.Openings.ContainsKey(opening.Id))
            .Select(opening =>
            {
                var (left, right) = OpeningSchedule.RoomsBeside(geometry.Openings[opening.Id], rooms, plan.Rooms.Values);
                var outline = geometry.Openings[opening.Id];

                // Фронты проёма, сдвинутые на 50 по нормали стены:
                // левый — влево, правый — вправо.
                var inward = outline.Direction.LeftNormal() * 50;

                return new PlanDoor(opening, plan.Walls.Walls[opening.Wall], left, right)
                {
                    LeftFront = (outline.LeftStart + inward, outline.LeftEnd + inward),
                    RightFront = (outline.RightStart - inward, outline.RightEnd - inward),
                };
            })
            .ToArray();
    }

    // Есть ли на проёме порог.
    public static bool NeedsThreshold(PlanDoor door, Catalog catalog)
    {
        // A threshold is judged only between two rooms; an opening onto one room or none never
        // gets one.
        if (door is not ({ Left: { } left, Right: { } right }))
            return false;

        // Без фронтов проёма сравниваются основные покрытия пола комнат.
        if (door is not { LeftFront: { } one, RightFront: { } other })
        {
            var floorLeft = catalog.FinishOf(left, FinishSurface.Floor);
            var floorRight = catalog.FinishOf(right, FinishSurface.Floor);
            // A missing finish on either side counts as no difference, so no threshold.
            return floorLeft is not null && floorRight is not null && floorLeft.Code != floorRight.Code;
        }

        // Cut points along the opening: its ends plus every crossing of a floor zone boundary on
        // either front, so each span between neighbours has one finish per side.
        var edges = new[] { 0.0, 1.0 }
            .Concat(Spans(left, one))
            .Concat(Spans(right, other))
            .Distinct().Order().ToArray();

        // Порог нужен, если хоть на одном участке проёма покрытия пола
        // по разные стороны различаются.
        return edges.Zip(edges.Skip(1), (from, to) => (from + to) / 2)
            .Any(station =>
            {
                var here = FloorFinishLayout.At(left, one.Item1 + (one.Item2 - one.Item1) * station, catalog);
                var there = FloorFinishLayout.At(right, other.Item1 + (other.Item2 - other.Item1) * station, catalog);
                return here is not null && there is not null && here != there;
            });
    }

    /// <summary>
    /// Only doors get trim; internal openings are skipped, and a door with no trimmed faces yields
    /// nothing.
    /// </summary>
    public static IEnumerable<LinearPiece> TrimPieces(IEnumerable<PlanDoor> doors) =>
        doors.Where(door => door.Opening.Kind == OpeningKind.Door)
            .SelectMany(door => TrimmedFaces(door).SelectMany(room => Surround(room, door, TrimWidth)));

    // Доборы — только у дверей, где коробка уже стены; ставятся с дальней стороны.
    public static IEnumerable<LinearPiece> ExtensionPieces(IEnumerable<PlanDoor> doors) =>
        doors.Where(door => door.Opening.Kind == OpeningKind.Door && door.Opening.Door.ExtensionWidth(door.Wall.Thickness) > Length.Zero)
            .SelectMany(door => Surround(door.FarSide, door, 0m));

    // С каких сторон проёма ставится наличник.
    static IEnumerable<Room?> TrimmedFaces(PlanDoor door) => door.Opening.Door.Trim switch
    {
        DoorTrimSides.One => [door.SwingSide],
        DoorTrimSides.Both => [door.SwingSide, door.FarSide],
        _ => [],
    };

    // Два вертикальных элемента и перекладина; нахлёст добавляется к высоте
    // один раз, к ширине — с обеих сторон.
    static IEnumerable<LinearPiece> Surround(Room? room, PlanDoor door, decimal overlap)
    {
        // A 2000 by 800 door with 70 overlap gives two 2070 jambs and a 940 head.
        var jamb = new LinearPiece(room?.Id, door.Opening.Height.Millimetres + overlap);
        return [jamb, jamb, new LinearPiece(room?.Id, door.Opening.Width.Millimetres + 2 * overlap)];
    }

    // Доли 0..1 отрезка, в которых его пересекают границы зон покрытия пола комнаты.
    internal static IEnumerable<double> Spans(Room room, (Vec2 Start, Vec2 End) edge)
    {
        // Start and end coordinates must differ in the two-point line, or the projection fraction
        // is undefined.
        var line = new GeometryFactory().CreateLineString(new[]
        {
            new Coordinate(edge.Start.X, edge.Start.Y),
            new Coordinate(edge.End.X, edge.End.Y),
        });

        return room.Finish.FloorZones
            .SelectMany(zone => RoughLayout.Polygon(zone.Outline).Intersection(line).Coordinates)
            .Select(point => Math.Clamp(Vec2.ProjectionParameter(new Vec2(point.X, point.Y), edge.Start, edge.End), 0d, 1d));
    }
}
