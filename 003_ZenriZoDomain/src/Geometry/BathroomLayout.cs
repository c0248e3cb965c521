/*
 * Works out the numbered bathroom zones (0 to 3) as flat shapes, each with a bottom and top
 * height, and answers which zones a fixture or cable route reaches. Of finds the room outlines
 * from the walls, keeps those tied to a bathroom room record, and hands each one to OfRoom. OfRoom
 * clips every zone to a slightly enlarged room boundary and caps it at the room height. It builds
 * the zones in one of two ways, depending on whether the barrier set has items. DisplayZones,
 * ZonesOf and RouteIntersects only read the finished Zones list.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

using Geometry = NetTopologySuite.Geometries.Geometry;

/// <summary>
/// Simplified bathroom-zone boxes per bathroom room, built from the detected room, its bathing fixtures
/// and the ceiling height. Pure math, holds no geometry provider.
/// </summary>
public sealed record BathroomLayout(Model.Room Room, DetectedRoom Outline, Geometry Boundary,
    IReadOnlyList<BathroomZone> Zones, bool MissingSourceData, Length Ceiling)
{
    /// <summary>
    /// One factory is shared by every polygon and point built here; it keeps no per-layout state.
    /// </summary>
    private static readonly GeometryFactory Factory = new();

    /// <summary>
    /// OfRoom always sets this; a layout built elsewhere may leave it null, and DisplayZones then
    /// returns the reshaped zones.
    /// </summary>
    public BathroomBarrierSet? Barriers { get; init; }

    /// <summary>
    /// The bathroom's zones at its slice height, shaped by the barriers that block them — or, when the barrier set
    /// fell back, the zones as built.
    /// </summary>
    public IReadOnlyList<BathroomZone> DisplayZones()
    {
        // With no slice height, every zone passes the filter, and reach shaping uses each zone's
        // own bottom and top.
        var sliced = Room.Bathroom?.ZoneSliceMillimetres;
        // Both bounds are inclusive. For example, a slice at 1200 keeps a zone from 0 to 2250 but
        // drops one from 2250 to 3000.
        var slab = Zones
            .Where(zone => sliced is not { } height || (double)height >= zone.Bottom && (double)height <= zone.Top)
            .ToArray();
        // With a slice, DisplayShape gets the slice height as both bottom and top. Zones without
        // Reach, or whose Reach returns null, keep their built shape, and zones that end up empty
        // are dropped.
        var visible = slab
            .Select(zone => zone with { Shape = zone.Reach?.DisplayShape(zone.Shape, sliced is { } height ? (double)height : zone.Bottom, sliced is { } topmost ? (double)topmost : zone.Top) ?? zone.Shape })
            .Where(zone => !zone.Shape.IsEmpty)
            .ToArray();
        // A fallen-back barrier set gets the height-filtered zones without any reshaping.
        return Barriers?.FellBack == true ? slab : visible;
    }

    public static IReadOnlyList<BathroomLayout> Of(PlanVariant plan, FixtureCatalog fixtures, Length ceiling)
    {
        // Rooms are detected on the to-be view of the walls.
        var outlines = RoomDetection.Detect(plan.Walls, PlanView.ToBe);
        var layouts = new List<BathroomLayout>();
        // An outline counts when its matched room has bathroom settings, has the bathroom type, or
        // contains a bathing fixture. Outlines with no matching room record are skipped even if
        // they hold a bathtub.
        foreach (var entry in outlines
            .Select(outline => (Outline: outline, Room: RoomDetection.RecordOf(outline, plan.Rooms.Values)))
            .Where(entry => entry.Room is not null && (entry.Room.Bathroom is not null
                || entry.Room.Type == RoomType.Bathroom
                || plan.Fixtures.Values.Any(fixture => entry.Outline.Contains(fixture.Position.ToVec2()) && IsBathing(fixture, fixtures)))))
        {
            // The filter above guarantees the room is not null here.
            layouts.Add(OfRoom(plan, entry.Room!, entry.Outline, fixtures, ceiling));
        }

        return layouts;
    }

    /// <summary>A bathing object: one with bathing settings, or one whose type has a shower or bath symbol.</summary>
    public static bool IsBathing(Fixture fixture, FixtureCatalog fixtures) => fixture.Bathing is not null
        || fixtures.Type(fixture.Type)?.Symbol is FixtureSymbol.Shower or FixtureSymbol.Bath;

    /// <summary>One detected bathroom's zones.</summary>
    public static BathroomLayout OfRoom(PlanVariant plan, Model.Room room, DetectedRoom outline, FixtureCatalog fixtures, Length ceiling)
    {
        // Half the thickest wall plus one. For example, walls 100 and 240 thick give 121, and a
        // plan with no walls gives 1.
        var inset = plan.Walls.Walls.Values.Select(wall => wall.Thickness.ToDouble() / 2).DefaultIfEmpty(0).Max() + 1;
        // The ring is closed by repeating the first point, then grown outward by the inset so
        // clipping keeps zone area reaching into the wall thickness.
        var boundary = Factory.CreatePolygon(outline.Outline
            .Select(point => new Coordinate(point.X, point.Y))
            .Concat([ new Coordinate(outline.Outline[0].X, outline.Outline[0].Y) ])
            .ToArray()).Buffer(inset);
        // This height caps every zone's top in Box and Shape.
        var height = Measures.HeightOf(plan, outline, room, ceiling);
        // Whether this set has items decides which of the two zone-building branches runs for
        // every fixture.
        var barriers = new BathroomBarrierSet(room.Bathroom, boundary);
        var rules = BathroomRules.BuiltIn;
        var zones = new List<BathroomZone>();
        // Box caps the top at the room height and skips empty height ranges. It offsets the seed
        // only for a positive distance, then clips to the boundary. Its Reach is computed from the
        // unclipped seed, so barriers can reshape the zone later.
        void Box(int number, double bottom, double top, Geometry seed, double distance)
        {
            top = Math.Min(top, height.ToDouble());
            if (top <= bottom)
            {
                return;
            }

            var shape = (distance > 0 ? CircularBuffer(seed, distance) : seed).Intersection(boundary);
            if (!shape.IsEmpty)
            {
                zones.Add(new BathroomZone(number, bottom, top, shape) { Reach = distance > 0 ? barriers.Reach(seed, distance, bottom, top, boundary) : null });
            }
        }
        // Shape adds a zone with no offset and no Reach; the barrier-free branch passes in rings
        // it has already computed.
        void Shape(int number, double bottom, double top, Geometry shape)
        {
            top = Math.Min(top, height.ToDouble());
            if (shape.IsEmpty || top <= bottom)
            {
                return;
            }

            var visible = shape.Intersection(boundary);
            if (!visible.IsEmpty)
            {
                zones.Add(new BathroomZone(number, bottom, top, visible));
            }
        }

        // The flag is raised when the room has no bathing fixture, a fixture lacks valid bathing
        // settings, or a fixture has no outlets. The zones that could be built are still returned.
        var missingSource = false;
        var bathingFixtures = plan.Fixtures.Values
            .Where(fixture => outline.Contains(fixture.Position.ToVec2()) && IsBathing(fixture, fixtures))
            .ToArray();
        missingSource |= bathingFixtures.Length == 0;
        foreach (var fixture in bathingFixtures)
        {
            var bathing = fixture.Bathing;
            if (bathing is null || !bathing.IsValid)
            {
                missingSource = true;
                continue;
            }

            missingSource |= bathing.Outlets.IsEmpty;
            // The basin rectangle comes from the fixture position, basin width and depth, and
            // rotation, and is closed like the boundary.
            var basin = Footprint.Corners(fixture.Position.ToVec2(), (double)bathing.BasinWidth, (double)bathing.BasinDepth, fixture.Rotation);
            var footprint = Factory.CreatePolygon(basin.Select(point => new Coordinate(point.X, point.Y)).Concat([ new Coordinate(basin[0].X, basin[0].Y) ]).ToArray());
            // Each outlet becomes a water-radius disc; the wet area is their union, or an empty
            // polygon when there are no outlets.
            var outlets = bathing.Outlets.Select(outlet => CircularBuffer(Factory.CreatePoint(new Coordinate(outlet.Position(fixture).X, outlet.Position(fixture).Y)), rules.WaterRadius)).ToArray();
            var wet = outlets.Length > 0 ? UnaryUnionOp.Union(outlets) : Factory.CreatePolygon();
            // At least the rule zone height, raised to the highest outlet. For example, 2250 with
            // an outlet at 2400 gives 2400.
            var zoneTop = Math.Max((double)rules.ZoneHeight, bathing.Outlets.Select(outlet => (double)outlet.Height).DefaultIfEmpty(0).Max());
            var trayless = bathing.Kind == BathingKind.ShowerWithoutTray;
            // Barrier branch: each zone is a full offset of its seed rather than a ring, so zones
            // of different numbers overlap, and each carries its own Reach.
            if (barriers.Items.Count > 0)
            {
                if (!trayless)
                {
                    Box(0, (double)bathing.BasinBottom, (double)bathing.BasinTop, footprint, 0);
                }

                if (!trayless)
                {
                    Box(1, 0, zoneTop, footprint, 0);
                    Box(2, 0, zoneTop, footprint, rules.ZoneTwoWidth);
                    // Zone 3 is split at the zone height into a lower box and an upper box, both
                    // at the same distance.
                    Box(3, 0, rules.ZoneHeight, footprint, rules.ZoneTwoWidth + rules.ZoneThreeWidth);
                    Box(3, rules.ZoneHeight, rules.UpperLimit, footprint, rules.ZoneTwoWidth + rules.ZoneThreeWidth);
                }

                // Outlet-based zones are added for trayless showers, and whenever the basis is not
                // the figure footprint, including when the room has no bathroom settings.
                if (trayless || room.Bathroom?.Basis != BathroomGeometryBasis.FigureFootprint)
                {
                    foreach (var outlet in bathing.Outlets)
                    {
                        var point = outlet.Position(fixture);
                        var mouth = Factory.CreatePoint(new Coordinate(point.X, point.Y));
                        if (trayless)
                        {
                            Box(0, 0, rules.NoTrayZeroHeight, mouth, rules.WaterRadius);
                        }

                        Box(1, 0, zoneTop, mouth, rules.WaterRadius);
                        if (!trayless)
                        {
                            Box(2, 0, zoneTop, mouth, rules.WaterRadius + rules.ZoneTwoWidth);
                        }

                        // The zone 3 distance skips the zone 2 width for a trayless shower,
                        // because no zone 2 is built around its outlets.
                        var rule = rules.WaterRadius + (trayless ? 0 : rules.ZoneTwoWidth) + rules.ZoneThreeWidth;
                        Box(3, 0, rules.ZoneHeight, mouth, rule);
                        Box(3, rules.ZoneHeight, rules.UpperLimit, mouth, rule);
                    }
                }
            }
            else
            {
                // Barrier-free branch: zones are built as nested rings. A trayless shower seeds
                // from the wet discs; otherwise the footprint is used, joined with the wet area
                // unless the basis is the figure footprint.
                var floorSeed = trayless ? wet : footprint;
                var dryCover = trayless ? wet : room.Bathroom?.Basis == BathroomGeometryBasis.FigureFootprint ? footprint : footprint.Union(wet);
                Shape(0, trayless ? 0 : (double)bathing.BasinBottom, trayless ? rules.NoTrayZeroHeight : (double)bathing.BasinTop, floorSeed);
                Shape(1, 0, zoneTop, dryCover);
                // Zone 2 is the band of the given width around the dry cover; for a trayless
                // shower it stays empty.
                var zoneTwo = trayless ? Factory.CreatePolygon() : CircularBuffer(dryCover, rules.ZoneTwoWidth).Difference(dryCover);
                if (!trayless)
                {
                    Shape(2, 0, zoneTop, zoneTwo);
                }

                var zoneThree = CircularBuffer(trayless ? dryCover : dryCover.Union(zoneTwo), rules.ZoneThreeWidth);
                // Below the zone height, zone 3 excludes the cover and zone 2. Above it, the whole
                // offset counts, up to the upper limit or the room height.
                Shape(3, 0, rules.ZoneHeight, zoneThree.Difference(dryCover.Union(zoneTwo)));
                Shape(3, rules.ZoneHeight, Math.Min(rules.UpperLimit, height.ToDouble()), zoneThree);
            }
        }

        // Barriers are attached so DisplayZones can reshape the zones or detect the fallback.
        return new BathroomLayout(room, outline, boundary, zones, missingSource, height) { Barriers = barriers };
    }

    /// <summary>
    /// An exact circular offset: plain <c>Buffer</c> approximates the arc with chords inscribed on the radius, so
    /// the distance is widened by the chord factor to keep the offset from falling short between the vertices.
    /// </summary>
    private static Geometry CircularBuffer(Geometry shape, double distance)
        => shape.Buffer(distance / Math.Cos(Math.PI / 128), quadrantSegments: 32);

    /// <summary>Whether the fixture's body touches the bathroom's boundary.</summary>
    public bool Contains(Fixture fixture, FixtureCatalog fixtures)
        => Boundary.Intersects(Shape(fixture, fixtures));

    /// <summary>The fixture's footprint as a closed polygon.</summary>
    public static Geometry Shape(Fixture fixture, FixtureCatalog fixtures)
        => Factory.CreatePolygon(fixture.Corners(fixtures.Type(fixture.Type)).Select(p => new Coordinate(p.X, p.Y))
            .Concat([new Coordinate(fixture.Corners(fixtures.Type(fixture.Type))[0].X, fixture.Corners(fixtures.Type(fixture.Type))[0].Y)]).ToArray());

    /// <summary>The zone numbers the fixture's body reaches into at its mounting height; a ceiling light without
    /// a height sits at the ceiling, or at the height of the ceiling zone it stands in.</summary>
    public IReadOnlyList<int> ZonesOf(Fixture fixture, FixtureCatalog fixtures)
    {
        // A positive elevation, or any fixture other than a ceiling light, uses its own elevation.
        // A ceiling light without one starts at the ceiling.
        var elevation = fixture.Elevation.IsPositive || fixtures.Type(fixture.Type)?.Symbol != FixtureSymbol.CeilingLight
            ? fixture.Elevation.ToDouble()
            : Ceiling.ToDouble();
        // Every ceiling zone covering the light's position overrides the height, so the last match
        // in the list wins.
        if (!fixture.Elevation.IsPositive && fixtures.Type(fixture.Type)?.Symbol == FixtureSymbol.CeilingLight)
        {
            foreach (var ceiling in Room.Finish.CeilingZones)
            {
                if (RoughLayout.Polygon(ceiling.Outline).Covers(Factory.CreatePoint(new Coordinate((double)fixture.Position.X, (double)fixture.Position.Y))))
                {
                    elevation = ceiling.Height.ToDouble();
                }
            }
        }
        var shape = Shape(fixture, fixtures);
        // The fixture spans from its elevation up by its height. Several zones share a number, so
        // numbers are made distinct and sorted.
        return Zones.Where(zone => zone.Intersects(shape, elevation, elevation + fixture.Height.ToDouble())).Select(zone => zone.Number).Distinct().Order().ToArray();
    }

    /// <summary>Whether the route crosses a zone of the given number — along its run at its height, or in the
    /// vertical drops at its start and end.</summary>
    public bool RouteIntersects(PlanVariant plan, CableRoute route, int number)
    {
        // Fewer than two points cannot form a line, so the route counts as crossing nothing.
        var points = route.ResolvedPoints(plan);
        if (points.Length < 2)
        {
            return false;
        }

        var line = Factory.CreateLineString(points.Select(point => new Coordinate((double)point.X, (double)point.Y)).ToArray());
        var start = Factory.CreatePoint(new Coordinate((double)points[0].X, (double)points[0].Y));
        var end = Factory.CreatePoint(new Coordinate((double)points[^1].X, (double)points[^1].Y));
        var height = route.Elevation.ToDouble();
        // The run is tested as a flat line at the route elevation. Each end is tested as a
        // vertical drop between its resolved elevation and the run height, with min and max taken
        // so either may be higher.
        return Zones.Where(zone => zone.Number == number).Any(zone => zone.Intersects(line, height, height)
            || zone.Intersects(start, Math.Min(route.ResolvedStartElevation(plan).ToDouble(), height), Math.Max(route.ResolvedStartElevation(plan).ToDouble(), height))
            || zone.Intersects(end, Math.Min(route.ResolvedEndElevation(plan).ToDouble(), height), Math.Max(route.ResolvedEndElevation(plan).ToDouble(), height)));
    }
}
