/*
 * Computes lamp counts and installed power for a room by the lumen method, with target illuminance
 * taken either from the room's own lighting design or from a per-room-type table deserialized from
 * an embedded JSON resource. The calculation selects the general-lighting fixtures that lie inside
 * the room outline and finds each one's mounting height, using suspended-ceiling regions where
 * they apply. It counts fixtures whose flux or height is unusable, then derives average
 * illuminance, required lumens, lamp count and watts, leaving each value null when one of its
 * inputs is missing.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Estimating;

/// <summary>One room type and its target illuminance in lux.</summary>
public sealed record LightingTarget(RoomType Type, decimal Lux, int Row);

/// <summary>Built-in table of target illuminance per room type, read from an embedded resource.</summary>
public sealed record LightingReference(
    string Version, string Source, string MethodSource, LightingTarget[] Targets)
{
    /// <summary>
    /// The resource is read and parsed once, on first use of BuiltIn, and the same instance is
    /// shared afterwards; enum values are matched by name, and property names ignore case.
    /// </summary>
    private static readonly Lazy<LightingReference> Reference = new(() =>
    {
        using var stream = typeof(LightingReference).Assembly.GetManifestResourceStream(
            "ZenriZo.Domain.Estimating.lighting-reference-ru.json")!;
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        options.Converters.Add(new JsonStringEnumConverter());
        return JsonSerializer.Deserialize<LightingReference>(stream, options)!;
    });

    public static LightingReference BuiltIn => Reference.Value;

    /// <summary>
    /// Returns the first entry for the room type, or null when the table has none.
    /// </summary>
    public LightingTarget? Target(RoomType type) =>
        Targets.FirstOrDefault(target => target.Type == type);
}

/// <summary>Lamp count and installed power from average illuminance on a room's working plane.</summary>
public sealed record LightingCalculation(
    decimal AreaSquareMetres, int Fixtures, int MissingData, decimal Lumens,
    decimal? TargetLux, decimal? AverageLux, decimal? RequiredLumens,
    decimal? RequiredCount, decimal? RequiredWatts)
{
    /// <summary>Every light has its data and both the average and the target illuminance are known.</summary>
    public bool IsComplete => MissingData == 0 && AverageLux is not null && TargetLux is not null;

    public static LightingCalculation Of(PlanVariant plan, Room room, DetectedRoom outline,
        FixtureCatalog catalog, Length? ceiling = null, Catalog? finishes = null)
    {
        // Only fixtures flagged for general lighting, whose catalog type is a lighting fixture,
        // and whose position lies inside the outline are counted.
        var fixtures = plan.Fixtures.Values.Where(fixture =>
            fixture.IncludedInGeneralLighting &&
            catalog.Type(fixture.Type)?.Discipline == FixtureDiscipline.Lighting &&
            outline.Contains(fixture.Position.ToVec2())).ToArray();
        var design = room.Lighting;
        var area = outline.Area.SquareMetres;
        var structural = Measures.HeightOf(plan, outline, room, ceiling ?? Length.Mm(2700));
        // The ceiling finish layout is built only when some ceiling light has no positive
        // elevation and the room has ceiling zones; otherwise it stays null.
        var ceilingLayout = fixtures.Any(fixture =>
            !fixture.Elevation.IsPositive &&
            catalog.Type(fixture.Type)?.Symbol == FixtureSymbol.CeilingLight) &&
            !room.Finish.CeilingZones.IsEmpty
                ? CeilingFinishLayout.OfRoom(plan, room, outline,
                    structural, finishes ?? CatalogFile.BuiltIn())
                : null;
        // A fixture with a positive elevation, or one that is not a ceiling light, keeps its own
        // elevation. A ceiling light takes the lowest covering ceiling region, or the structural
        // height when no region covers it.
        decimal Height(Fixture fixture)
        {
            if (fixture.Elevation.IsPositive ||
                catalog.Type(fixture.Type)?.Symbol != FixtureSymbol.CeilingLight)
                return fixture.Elevation.Millimetres;
            var factory = new NetTopologySuite.Geometries.GeometryFactory();
            var point = factory.CreatePoint(new NetTopologySuite.Geometries.Coordinate(
                (double)fixture.Position.X, (double)fixture.Position.Y));
            return ceilingLayout?.Regions
                .Where(region => region.Shape.Covers(point))
                .Select(region => region.Height.Millimetres)
                .DefaultIfEmpty(structural.Millimetres)
                .Min() ?? structural.Millimetres;
        }
        // A fixture counts as missing data when it has no positive flux, or when it sits at or
        // below the working plane.
        var missing = fixtures.Count(fixture => fixture.LuminousFluxLumens <= 0 ||
            (design is not null && Height(fixture) <= design.WorkingPlaneMillimetres));
        var lumens = fixtures.Sum(fixture => fixture.LuminousFluxLumens);
        // Without a valid design or a positive area, only the area, fixture count, missing count
        // and total flux are reported.
        if (design is null || !design.IsValid || area <= 0)
            return new(area, fixtures.Length, missing, lumens,
                null, null, null, null, null);
        var targetLux = design.UseReferenceTarget
            ? design.WorkingPlaneMillimetres == 0
                ? LightingReference.BuiltIn.Target(room.Type)?.Lux
                : null
            : design.TargetLux;
        var utilization = design.UtilizationFactor * design.MaintenanceFactor;
        // For example, 6000 lm with factors 0.5 and 0.8 gives a utilization of 0.4; over 12 m²
        // that is 6000 × 0.4 / 12 = 200 lux.
        var averageLux = utilization > 0 && missing == 0
            ? lumens * utilization / area
            : null;
        var required = targetLux is { } target && utilization > 0
            ? target * area / utilization
            : (decimal?)null;
        // Rounded up. For example, 300 lux over 12 m² at a utilization of 0.4 needs 9000 lm, so
        // 1000 lm samples give a count of 9.
        var count = required is { } lumensNeeded && design.SampleLumens > 0
            ? Math.Ceiling(lumensNeeded / design.SampleLumens)
            : (decimal?)null;
        // Watts are the lamp count times the sample wattage, such as 9 × 10 W = 90 W.
        return new(area, fixtures.Length, missing, lumens,
            targetLux, averageLux,
            required, count,
            count is { } number && design.SampleWatts > 0 ? number * design.SampleWatts : null);
    }
}
