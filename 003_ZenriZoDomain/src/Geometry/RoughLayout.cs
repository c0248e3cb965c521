/*
 * Turns a room's rough work zones into clipped geometry and material quantities: area, volume, and
 * minimum and maximum layer thickness. Of builds the floor footprint and the wall elevations, then
 * resolves each zone against them. A later zone of the same kind and place cuts its shape out of
 * earlier ones, and slivers are dropped. Whole-wall plaster and whole-floor screed quantities are
 * added when the room defines none, and a quantity is computed for each resolved zone except
 * heating. The local functions share the walls, room settings, catalog and floor profile held by
 * Of, while the static helpers work on geometry alone.
 */
using System.Diagnostics.CodeAnalysis;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// Zones keeps heating zones, but Quantities does not. Quantities also holds generated default
/// plaster and screed entries that have no matching zone in Zones.
/// </summary>
public sealed record RoughLayout(
    IReadOnlyList<ResolvedWorkZone> Zones,
    IReadOnlyList<RoughQuantity> Quantities,
    FloorLevelProfile FloorLevels)
{
    public static RoughLayout Of(PlanVariant plan, Room room, DetectedRoom outline, Length ceiling, Catalog catalog)
    {
        var footprint = SurfaceLayout.Footprint(outline);
        var walls = WallFinishLayout.OfRoom(plan, room, outline, ceiling, catalog);
        var resolvedZones = new List<ResolvedWorkZone>();
        foreach (var zone in room.Rough.Zones)
        {
            WallElevation? wall = null;
            NetTopologySuite.Geometries.Geometry shape;
            if (zone.Surface == FinishSurface.Walls && zone.Face is { } face)
            {
                // A wall zone whose wall and side match no elevation is skipped rather than
                // failing.
                wall = walls.FirstOrDefault(elevation => elevation.Wall.Id == face.Wall && elevation.Face.Side == face.Side);
                if (wall is null)
                {
                    continue;
                }

                // The usable wall area is the elevation surface with every opening subtracted. The
                // zone's rectangle along the face is then clipped to it.
                var wallZone = wall.Openings.Aggregate(wall.Surface, (current, opening) => current.Difference(opening));
                shape = WallFinishLayout.Rectangle(face.Start.ToDouble(), face.Bottom.ToDouble(), face.End.ToDouble(), face.Top.ToDouble()).Intersection(wallZone);
            }
            else if (zone.Surface is FinishSurface.Floor or FinishSurface.Ceiling)
            {
                // Fewer than three outline points cannot form a polygon, and Polygon would fail on
                // an empty list.
                if (zone.Outline.Length < 3)
                {
                    continue;
                }

                shape = Polygon(zone.Outline).Intersection(footprint);
            }
            else
            {
                continue;
            }

            // For duplicates, the newest zone wins. Its shape is cut out of every earlier zone
            // with the same kind, surface, wall and side. Floor and ceiling zones have no face, so
            // both null comparisons match and only kind and surface decide.
            for (var index = 0; index < resolvedZones.Count; index++)
            {
                var existing = resolvedZones[index];
                if (existing.Zone.Kind == zone.Kind
                    && existing.Zone.Surface == zone.Surface
                    && existing.Zone.Face?.Wall == zone.Face?.Wall
                    && existing.Zone.Face?.Side == zone.Face?.Side)
                {
                    resolvedZones[index] = existing with { Shape = existing.Shape.Difference(shape) };
                }
            }

            resolvedZones.Add(new(zone, shape, wall));
        }
        // Leftover slivers of 0.01 square units or less after clipping and subtraction are
        // dropped.
        resolvedZones = resolvedZones.Where(zone => zone.Shape.Area > 0.01).ToList();
        var profile = FloorLevelProfile.Of(plan, outline, room.Rough.AssumedBaseLevel);
        // With no plaster-beacon material in the catalog the length is 0, which later turns beacon
        // counting off.
        var beaconLength = catalog.Materials.FirstOrDefault(material => material.Code == "plaster-beacon")?.Bar ?? 0;
        var quantities = new List<RoughQuantity>();
        // When the room defines no wall plaster zone, every wall elevation, minus its openings, is
        // plastered by a generated zone with an empty id. These generated zones go into the
        // quantities but not into Zones.
        if (!room.Rough.Zones.Any(zone => zone.Kind == WorkZoneKind.Plaster && zone.Surface == FinishSurface.Walls))
        {
            foreach (var wall in walls)
            {
                var shape = wall.Openings.Aggregate(wall.Surface, (current, opening) => current.Difference(opening));
                var generated = new WorkZone(Guid.Empty, "", WorkZoneKind.Plaster, FinishSurface.Walls, "wall-plaster", []);
                quantities.Add(Quantity(new(generated, shape, wall)));
            }
        }
        // Likewise, a missing screed zone yields a screed over the whole footprint with no
        // thickness. Its thickness then comes from leveling or the room's screed thickness.
        if (!room.Rough.Zones.Any(zone => zone.Kind == WorkZoneKind.Screed))
        {
            var generated = new WorkZone(Guid.Empty, "", WorkZoneKind.Screed, FinishSurface.Floor, "floor-screed", []);
            quantities.Add(Quantity(new(generated, footprint, null)));
        }
        quantities.AddRange(resolvedZones.Where(zone => zone.Zone.Kind != WorkZoneKind.Heating).Select(Quantity));
        return new(resolvedZones, quantities, profile);

        // Geometry is in millimetres, so area times millimetres divided by 1_000_000_000 gives
        // cubic metres. minimum and maximum start at the chosen thickness, or 0 when none is
        // chosen.
        RoughQuantity Quantity(ResolvedWorkZone resolved)
        {
            var zone = resolved.Zone;
            var squareMetres = resolved.SquareMetres;
            var chosenThickness = zone.Thickness?.ToDouble();
            var minimum = chosenThickness.GetValueOrDefault();
            var maximum = chosenThickness.GetValueOrDefault();
            // Screed without a thickness still counts as Fixed because it falls back to the
            // room's screed thickness or to leveling; only other kinds are marked Assumed.
            var basis = chosenThickness is null && zone.Kind != WorkZoneKind.Screed ? RoughBasis.Assumed : RoughBasis.Fixed;
            double volumeMetres;
            // Wall plaster uses the survey of whichever face side the zone sits on. A chosen
            // thickness takes precedence over the survey.
            if (zone.Kind == WorkZoneKind.Plaster && resolved.Wall is { } wall)
            {
                var survey = wall.Face.Side == WallSide.Left ? wall.Wall.LeftSurvey : wall.Wall.RightSurvey;
                if (chosenThickness is { } chosen)
                {
                    volumeMetres = resolved.Shape.Area * chosen / 1_000_000_000;
                }
                else if (survey is null)
                {
                    minimum = room.Rough.AssumedPlasterLayer.ToDouble();
                    volumeMetres = resolved.Shape.Area * minimum / 1_000_000_000;
                }
                else
                {
                    // The survey gives wall deviations at bottom, middle and top. Thickness is the
                    // gap from each point up to a plumb target: the deepest deviation plus the
                    // minimum layer. It varies linearly within the lower half and within the upper
                    // half of the wall height.
                    basis = RoughBasis.WallSurvey;
                    var height = Math.Max(wall.Face.Height.ToDouble(), wall.Face.EndHeight.ToDouble());
                    var deepest = Math.Max(survey.Bottom.ToDouble(), Math.Max(survey.Middle.ToDouble(), survey.Top.ToDouble()));
                    minimum = room.Rough.MinimumPlasterLayer.ToDouble();
                    // Splitting at half height keeps each part linear. It also adds vertices on
                    // the kink line, so the vertex-based minimum and maximum below catch it.
                    var lower = resolved.Shape.Intersection(WallFinishLayout.Rectangle(0, 0, wall.Face.Length.ToDouble(), height / 2));
                    var upper = resolved.Shape.Difference(lower);
                    // For a linear thickness, area times the thickness at the centroid equals the
                    // exact volume of each half. Prism reads minimum while it still holds the
                    // minimum layer, so these calls must stay above the reassignment of minimum.
                    volumeMetres = (Prism(lower, survey.Bottom.ToDouble(), survey.Middle.ToDouble(), 0, height / 2)
                        + Prism(upper, survey.Middle.ToDouble(), survey.Top.ToDouble(), height / 2, height / 2)) / 1_000_000_000;
                    // For example, with Bottom 10, Middle 20, Top 5, minimum layer 6 and height
                    // 2000, the target is 26. Thickness is 16 at the base, 6 at 1000 and 21 at
                    // 2000, giving a minimum of 6 and a maximum of 21.
                    var target = deepest + minimum;
                    var thicknesses = lower.Coordinates
                        .Select(point => target - survey.Bottom.ToDouble() - (survey.Middle - survey.Bottom).ToDouble() * point.Y / (height / 2))
                        .Concat(upper.Coordinates
                            .Select(point => target - survey.Middle.ToDouble() - (survey.Top - survey.Middle).ToDouble() * (point.Y - height / 2) / (height / 2)))
                        .ToArray();
                    // Maximum is taken first because the next line overwrites minimum, the value
                    // DefaultIfEmpty falls back to.
                    maximum = thicknesses.DefaultIfEmpty(minimum).Max();
                    minimum = thicknesses.DefaultIfEmpty(minimum).Min();

                    double Prism(NetTopologySuite.Geometries.Geometry shape, double low, double high, double bottom, double span) =>
                        shape.IsEmpty || span <= 0 ? 0 : shape.Area * (deepest + minimum - low - (high - low) * (shape.Centroid.Y - bottom) / span);
                }
            }
            else if (zone.Kind == WorkZoneKind.Screed && chosenThickness is null && room.Rough.ScreedToLevel)
            {
                // Leveling screed is poured up to the level under the covering and any extra
                // layers. The basis records whether the floor profile is a plane, an average of
                // samples, or assumed.
                basis = profile.IsPlane ? RoughBasis.FloorPlane : profile.Samples > 0 ? RoughBasis.FloorAverage : RoughBasis.FloorAssumed;
                var target = (room.Rough.FinishedFloorLevel - room.Rough.CoveringThickness - room.Rough.AdditionalLayers).ToDouble();
                var thicknesses = resolved.Shape.Coordinates.Select(point => target - profile.At(new(point.X, point.Y))).ToArray();
                minimum = thicknesses.DefaultIfEmpty(0).Min();
                maximum = thicknesses.DefaultIfEmpty(0).Max();
                // Only the part where the target lies above the floor counts toward volume. Its
                // area is multiplied by the thickness at its centroid.
                var positive = PositiveThickness(resolved.Shape, point => target - profile.At(point));
                volumeMetres = positive.IsEmpty ? 0 : positive.Area * (target - profile.At(new(positive.Centroid.X, positive.Centroid.Y))) / 1_000_000_000;
            }
            else
            {
                // Fallback order is: chosen thickness, then the room's screed thickness for
                // screed, then the assumed layer for plaster, otherwise 0.
                minimum = chosenThickness is { } thickness ? thickness : zone.Kind == WorkZoneKind.Screed ? room.Rough.ScreedThickness.ToDouble()
                    : zone.Kind == WorkZoneKind.Plaster ? room.Rough.AssumedPlasterLayer.ToDouble() : 0;
                volumeMetres = resolved.Shape.Area * minimum / 1_000_000_000;
            }
            // A floor waterproofing zone also runs up the walls. The upturn area is added in
            // square metres, and metres squared times millimetres divided by 1000 gives cubic
            // metres.
            if (zone.Kind == WorkZoneKind.Waterproofing && zone.Surface == FinishSurface.Floor && zone.WallUpturn.IsPositive)
            {
                var measured = WallUpturnBoard(resolved.Shape, zone.WallUpturn.ToDouble());
                squareMetres += measured;
                volumeMetres += (double)measured * minimum / 1000;
            }
            var plaster = zone.Kind == WorkZoneKind.Plaster && zone.Surface == FinishSurface.Walls;
            // The last constructor argument flags screed with no positive thickness.
            // MaximumThickness is at least minimum, because in the fallback branches maximum stays
            // at the chosen value or 0. Beacons, mesh and the under-tile minimum apply only to
            // wall plaster, and beacons also need a positive catalog bar length.
            return new(zone.Code, zone.Kind, zone.Surface, squareMetres, (decimal)volumeMetres, (decimal)minimum, zone.Kind == WorkZoneKind.Screed && minimum <= 0)
            {
                MaximumThickness = (decimal)Math.Max(maximum, minimum),
                Zone = zone.Id,
                BeaconProfiles = plaster && room.Rough.WithBeacons && beaconLength > 0
                    ? Beacons(resolved.Shape, room.Rough.BeaconPitch.ToDouble(), (double)beaconLength) : 0,
                MeshArea = plaster && room.Rough.PlasterMesh ? squareMetres : 0,
                UnderTileMinimum = plaster && resolved.Wall is { } hostingWall ? UnderTileMinimum(hostingWall, resolved.Shape, chosenThickness) : null,
                Basis = basis
            };
        }

        // Gives the thinnest plaster under regions finished with wall tile, or null when no tiled
        // region overlaps the zone. It is computed only from vertices of the overlap, split at
        // half height as in Quantity.
        decimal? UnderTileMinimum(WallElevation wall, NetTopologySuite.Geometries.Geometry shape, double? fixedThickness)
        {
            var parts = wall.Finishes
                .Where(CarriesWallTile)
                .Select(region => region.Shape.Intersection(shape))
                .Where(part => part.Area > 0)
                .ToArray();
            if (parts.Length == 0)
            {
                return null;
            }

            if (fixedThickness is { } fixedValue)
            {
                return (decimal)fixedValue;
            }

            var survey = wall.Face.Side == WallSide.Left ? wall.Wall.LeftSurvey : wall.Wall.RightSurvey;
            if (survey is null)
            {
                return room.Rough.AssumedPlasterLayer.Millimetres;
            }

            var height = Math.Max(wall.Face.Height.ToDouble(), wall.Face.EndHeight.ToDouble());
            var target = Math.Max(survey.Bottom.ToDouble(), Math.Max(survey.Middle.ToDouble(), survey.Top.ToDouble())) + room.Rough.MinimumPlasterLayer.ToDouble();
            return (decimal)parts
                .SelectMany(part => new[]
                {
                    part.Intersection(WallFinishLayout.Rectangle(0, 0, wall.Face.Length.ToDouble(), height / 2)),
                    part.Intersection(WallFinishLayout.Rectangle(0, height / 2, wall.Face.Length.ToDouble(), height))
                })
                .Where(part => part.Area > 0)
                .SelectMany(part => part.Coordinates)
                .Select(point => point.Y <= height / 2
                    ? target - survey.Bottom.ToDouble() - (survey.Middle - survey.Bottom).ToDouble() * point.Y / (height / 2)
                    : target - survey.Middle.ToDouble() - (survey.Top - survey.Middle).ToDouble() * (point.Y - height / 2) / (height / 2))
                .Min();
        }

        // A finish counts as tiled when any of its catalog works uses a material whose amount
        // measures include WallTilePurchase.
        bool CarriesWallTile(WallFinishRegion region) =>
            catalog.Finish(region.Finish) is { } finish && finish.Works.Any(HoldsWallTile);

        bool HoldsWallTile(string code) =>
            catalog.Works.FirstOrDefault(work => work.Code == code) is { } catalogWork
            && catalogWork.Materials.Any(use => use.Amount.Measures.Contains("WallTilePurchase"));

        // Measures the wall strip behind a floor zone's upturn, in square metres.
        decimal WallUpturnBoard(NetTopologySuite.Geometries.Geometry area, double height)
        {
            var total = 0d;
            foreach (var elevation in walls)
            {
                foreach (var (start, end, position, _) in elevation.Face.Segments())
                {
                    var along = (end - start).Normalized();
                    // The gauge line runs one unit off the face segment toward the face's side, so
                    // it crosses the floor zone rather than running along its edge.
                    var offset = along.LeftNormal() * (elevation.Face.Side == WallSide.Left ? 1 : -1);
                    var gauge = new GeometryFactory().CreateLineString(
                        [new(start.X + offset.X, start.Y + offset.Y), new(end.X + offset.X, end.Y + offset.Y)]);
                    foreach (var piece in Lines(gauge.Intersection(area)))
                    {
                        // Each piece of the gauge inside the zone is projected onto the distance
                        // along the whole face. This gives the span of the upturn strip.
                        var positions = piece.Coordinates
                            .Select(point => position + Vec2.Dot(new Vec2(point.X, point.Y) - start, along))
                            .ToArray();
                        // The strip is clipped to the elevation and its openings are removed, so
                        // upturns stop at doors and at the wall's outline.
                        var strip = WallFinishLayout.Rectangle(positions.Min(), 0, positions.Max(), height).Intersection(elevation.Surface);
                        strip = elevation.Openings.Aggregate(strip, (current, opening) => current.Difference(opening));
                        total += strip.Area;
                    }
                }
            }
            return (decimal)total / 1_000_000;
        }
    }
    /// <summary>
    /// Closes the ring by repeating the first point. The caller must supply at least three points.
    /// </summary>
    public static Polygon Polygon(IReadOnlyList<PlanPoint> points) =>
        new GeometryFactory().CreatePolygon(points.Append(points[0])
            .Select(point => new Coordinate((double)point.X, (double)point.Y)).ToArray());

    /// <summary>
    /// Counts beacon profiles for a wall zone. Vertical gauges are spaced about one pitch apart
    /// across the zone's bounding box, and each vertical run needs enough whole profiles to cover
    /// its length.
    /// </summary>
    private static decimal Beacons(NetTopologySuite.Geometries.Geometry shape, double pitch, double profileLength)
    {
        if (shape.IsEmpty)
        {
            return 0;
        }

        var envelope = shape.EnvelopeInternal;
        // A zero pitch over a nonzero width gives an infinite count and throws here, as does any
        // count above 10,000.
        var slotCount = Math.Ceiling(envelope.Width / pitch);
        if (slotCount > 10_000)
        {
            throw new ArgumentException("A plaster zone has too many beacon positions.");
        }
        var intervals = Math.Max(1, (int)slotCount);
        decimal profiles = 0;
        for (var index = 0; index <= intervals; index++)
        {
            // There are intervals + 1 gauges. The outermost ones are pulled 0.01 inside the box so
            // they cross the shape instead of touching its edge. For example, width 3000 and pitch
            // 1500 give gauges at 0.01, 1500 and 2999.99.
            var x = envelope.MinX + Math.Clamp(index * envelope.Width / intervals, .01, Math.Max(.01, envelope.Width - .01));
            var gauge = new GeometryFactory().CreateLineString([new(x, envelope.MinY), new(x, envelope.MaxY)]);
            // A 2700-long run with 3000-long profiles needs 1 profile, and a 3500-long run needs
            // 2.
            profiles += Lines(gauge.Intersection(shape))
                .Sum(piece => (decimal)Math.Ceiling(piece.Length / profileLength));
        }
        return profiles;
    }

    /// <summary>
    /// Flattens an intersection result into its non-empty line strings, recursing into collections
    /// such as multi-line strings. Points and polygons are ignored.
    /// </summary>
    private static IEnumerable<LineString> Lines(NetTopologySuite.Geometries.Geometry geometry)
    {
        if (geometry is LineString line && !line.IsEmpty)
        {
            yield return line;
        }
        else if (geometry is GeometryCollection collection)
        {
            foreach (var piece in collection.Geometries.SelectMany(Lines))
            {
                yield return piece;
            }
        }
    }
    /// <summary>
    /// Clips the shape's bounding box to where thickness is zero or more, one corner at a time.
    /// Each edge whose ends differ in sign gets a crossing point by linear interpolation, and the
    /// result is intersected with the shape.
    /// </summary>
    private static NetTopologySuite.Geometries.Geometry PositiveThickness(NetTopologySuite.Geometries.Geometry shape, Func<Vec2, double> thickness)
    {
        var envelope = shape.EnvelopeInternal;
        Vec2[] corners =
        [
            new(envelope.MinX, envelope.MinY), new(envelope.MaxX, envelope.MinY),
            new(envelope.MaxX, envelope.MaxY), new(envelope.MinX, envelope.MaxY)
        ];
        var corridor = new List<Vec2>();
        var previous = corners[^1];
        var previousThickness = thickness(previous);
        foreach (var point in corners)
        {
            var value = thickness(point);
            if (previousThickness >= 0 != value >= 0)
            {
                // For example, corner values 10 and -10 put the crossing at 10 / 20, halfway along
                // the edge.
                corridor.Add(previous + (point - previous) * (previousThickness / (previousThickness - value)));
            }
            if (value >= 0)
            {
                corridor.Add(point);
            }
            previous = point;
            previousThickness = value;
        }
        // When fewer than three corners or crossings remain, nothing is positive, and an empty
        // polygon is returned.
        return corridor.Count < 3
            ? new GeometryFactory().CreatePolygon()
            : new GeometryFactory().CreatePolygon(corridor.Append(corridor[0])
                .Select(point => new Coordinate(point.X, point.Y)).ToArray()).Intersection(shape);
    }

}
