using System.Collections.Immutable;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

using Geometry = NetTopologySuite.Geometries.Geometry;

/// <summary>One surface patch of the ceiling — the room's own ceiling patch and each ceiling zone's own — together with
/// the finish applied, so we can tell which work each patch carries.</summary>
public sealed record CeilingRegion(CeilingZone? Zone, string? Finish, Length Height, Geometry Shape)
{
    /// <summary>The area of this patch, in square metres.</summary>
    public decimal SquareMetres => (decimal)Shape.Area / 1_000_000m;
}

/// <summary>The finished ceiling, split into the parts that carry their own finishes: every patch with its own finish
/// (the room's ceiling finish and every ceiling zone's own) plus a vertical panel wherever two patches meet at
/// different heights.</summary>
public sealed record CeilingFinishLayout(IReadOnlyList<CeilingRegion> Regions, IReadOnlyList<CeilingStep> Steps)
{
    /// <summary>The volume under the ceiling: each patch's area times its height, in cubic metres.</summary>
    public decimal VolumeCubicMetres => Regions.Sum(region => region.SquareMetres * region.Height.In(LengthUnit.Metre));

    /// <summary>Where the room's ceiling work, and each ceiling zone's, is sized: the whole ceiling at the
    /// room's own finish and ceiling height, plus every zone's patch — cut out of the patches before it and carrying
    /// the zone's own height and finish — with a vertical stepped panel wherever two patches meet at different
    /// heights.</summary>
    public static CeilingFinishLayout OfRoom(PlanVariant plan, Room room, DetectedRoom outline, Length ceiling, Catalog? catalog = null)
    {
        var footprint = SurfaceLayout.Footprint(outline);
        List<CeilingRegion> regions =
        [
            new(null, catalog?.FinishOf(room, FinishSurface.Ceiling)?.Code, Measures.HeightOf(plan, outline, room, ceiling), footprint),
        ];
        foreach (var zone in room.Finish.CeilingZones)
        {
            // Clipping to the footprint keeps a zone drawn past the room's outline from adding
            // area outside the room.
            var patch = RoughLayout.Polygon(zone.Outline).Intersection(footprint);
            // Each zone is cut out of every patch before it, so a later zone overrides earlier
            // ones where they overlap and no area is counted twice.
            regions = regions
                .Select(region => region with { Shape = region.Shape.Difference(patch) })
                .Where(region => region.Shape.Area > 0.01)
                .ToList();
            // A zone lying wholly outside the room adds no patch.
            if (patch.Area > 0.01)
            {
                regions.Add(new CeilingRegion(zone, zone.Finish, zone.Height, patch));
            }
        }

        var steps = new List<CeilingStep>();
        for (var i = 0; i < regions.Count; i++)
        {
            for (var j = i + 1; j < regions.Count; j++)
            {
                // Patches at the same height meet flush, so there is no vertical panel between
                // them.
                if (regions[i].Height == regions[j].Height)
                {
                    continue;
                }

                var join = regions[i].Shape.Boundary.Intersection(regions[j].Shape.Boundary);
                // Patches touching only at a corner share a point, not a run, and give no step.
                if (join.Length > 0.01)
                {
                    var lower = regions[i].Height < regions[j].Height ? regions[i] : regions[j];
                    // Picking upper by reference keeps lower and upper distinct even when both
                    // patches are equal records.
                    var upper = ReferenceEquals(lower, regions[i]) ? regions[j] : regions[i];
                    steps.Add(new CeilingStep(lower, upper, join));
                }
            }
        }

        return new CeilingFinishLayout(regions, steps);
    }

    /// <summary>Square metres of ceiling needing one work: only the patches and steps whose finish calls for it, so a
    /// glue-dab ceiling beside a skimmed one is not wrongly counted.</summary>
    public decimal AreaForWork(Catalog catalog, string code) =>
        Regions.Where(region => catalog.Finish(region.Finish)?.Works.Contains(code) == true).Sum(region => region.SquareMetres)
        + Steps.Where(step => catalog.Finish(step.Finish)?.Works.Contains(code) == true).Sum(step => step.SquareMetres);

    /// <summary>The wall surface with the part above each ceiling zone that sits lower than the face taken off, so a
    /// wall finish stops at that zone's ceiling. Where no zone sits lower, the surface is returned unchanged.</summary>
    public Geometry TrimWall(WallFace face, Geometry surface)
    {
        foreach (var (region, from, to) in WallSpans(face).Where(span => span.Region.Zone is not null))
        {
            // The panel reaches 1 past the taller end of the face so a sloping wall is trimmed all
            // the way to its top; it starts at the zone's height and runs between the span's
            // distances along the face.
            var rises = WallFinishLayout.Rectangle(from, region.Height.ToDouble(), to, Math.Max(face.Height.ToDouble(), face.EndHeight.ToDouble()) + 1);
            // Only a zone lower than either end of the face cuts the wall; a higher zone leaves
            // the surface as it is.
            if (region.Height < face.Height || region.Height < face.EndHeight)
            {
                surface = surface.Difference(rises);
            }
        }

        return surface;
    }

    /// <summary>Where each ceiling surface reaches the wall, along its length: the distances along the face, from
    /// where it begins, between which the surface meets a line just off the face.</summary>
    public IEnumerable<(CeilingRegion Region, double From, double To)> WallSpans(WallFace face)
    {
        foreach (var (start, end, along, _) in face.Segments())
        {
            var direction = (end - start).Normalized();
            // The line sits one unit off the face on the room side, so it crosses the ceiling
            // patches rather than running along their edge.
            var outward = direction.LeftNormal() * (face.Side == WallSide.Left ? 1 : -1);
            var line = new GeometryFactory().CreateLineString(
                [
                    new Coordinate(start.X + outward.X, start.Y + outward.Y),
                    new Coordinate(end.X + outward.X, end.Y + outward.Y),
                ]);
            foreach (var region in Regions)
            {
                foreach (var piece in Lines(line.Intersection(region.Shape)))
                {
                    // Distances are measured from the face's start: the segment's offset along the
                    // face plus the projection onto the segment. For example, a segment starting
                    // 2000 along, with a point 500 further on, gives 2500.
                    var distances = piece.Coordinates.Select(point => along + Vec2.Dot(new Vec2(point.X, point.Y) - start, direction)).ToArray();
                    yield return (region, distances.Min(), distances.Max());
                }
            }
        }
    }

    /// <summary>
    /// Flattens a crossing into its line pieces; points and empty results give nothing.
    /// </summary>
    private static IEnumerable<LineString> Lines(Geometry shape)
    {
        if (shape is LineString line && !line.IsEmpty)
        {
            yield return line;
        }
        else if (shape is GeometryCollection collection)
        {
            foreach (var part in collection.Geometries.SelectMany(Lines))
            {
                yield return part;
            }
        }
    }
}

/// <summary>Where two ceiling surfaces meet at different heights, with the vertical panel between them along that
/// meeting line.</summary>
public sealed record CeilingStep(CeilingRegion Lower, CeilingRegion Upper, Geometry Line)
{
    /// <summary>The height of the panel: from the lower surface up to the higher one.</summary>
    public Length Height => Upper.Height - Lower.Height;

    /// <summary>The area of the panel — its run taken up its height — in square metres.</summary>
    public decimal SquareMetres => (decimal)Line.Length * Height.Millimetres / 1_000_000m;

    /// <summary>The finish of the panel: the lower zone's edge finish, or plasterboard.</summary>
    public string Finish => Lower.Zone?.EdgeFinish ?? "ceiling-plasterboard";
}

/// <summary>The heat lost through one element of the envelope: its area, the watts lost through it and the way it
/// faces, where it has one.</summary>
public sealed record EnvelopeLoss(EnvelopeElement Element, decimal Area, decimal Watts, CompassPoint? Facing);
