/*
 * Holds three parts of a project model: a hydraulic path description with a metadata range check,
 * a builder that lays kitchen modules along a line, and lighting planning inputs with their own
 * range check. KitchenLayout reads fixture types from a catalog by key and returns new Fixture
 * instances. Cabinets come first in the result, each followed by the countertop and backsplash
 * that are attached to it.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Routes must be a non-default array of 1 to 128 distinct, non-empty ids, and both pressures must
/// lie between 0 and 1,000,000 kPa.
/// </summary>
public sealed record HydraulicPath(
    Guid Id, string Name, ImmutableArray<ServiceRouteId> Routes,
    decimal AvailablePressureKPa, decimal RequiredOutletPressureKPa, string Source)
{
    /// <summary>Connection distance used by the local path validator.</summary>
    public decimal ConnectionToleranceMillimetres { get; init; } = 20m;

    /// <summary>Checks metadata integrity; route and element existence is checked by the project validation.</summary>
    [JsonIgnore]
    public bool IsValid =>
        Id != Guid.Empty &&
        Name is { Length: > 0 and <= 200 } &&
        !Routes.IsDefault &&
        Routes.Length is > 0 and <= 128 &&
        Routes.All(route => route.Value != Guid.Empty) &&
        Routes.Distinct().Count() == Routes.Length &&
        AvailablePressureKPa is >= 0 and <= 1000000 &&
        RequiredOutletPressureKPa is >= 0 and <= 1000000 &&
        ConnectionToleranceMillimetres is >= 0 and <= 1000 &&
        !string.IsNullOrWhiteSpace(Source) &&
        Source.Length <= 2000;
}

public static class KitchenLayout
{
    /// <summary>Creates editable element instances along the line from the given module widths.</summary>
    public static ImmutableArray<Fixture> Build(
        FixtureCatalog catalog, PlanPoint start, PlanPoint end, IReadOnlyList<Length> widths,
        bool wallMounted, bool withCountertop, bool withBacksplash, bool frontOnRight)
    {
        var totalLength = start.DistanceTo(end);
        // Rejects an empty width list, any non-positive width, a zero-length line, and widths
        // whose total exceeds the line, so widths 600 and 600 on a 1000 mm line throw.
        if (widths.Count == 0 || widths.Any(width => !width.IsPositive) || !totalLength.IsPositive ||
            widths.Sum(width => width.Millimetres) > totalLength.Millimetres)
        {
            throw new ArgumentException("The modules do not fit the chosen line.");
        }

        var type = catalog.Type(wallMounted ? "kitchen-wall" : "kitchen-base")
                   ?? throw new InvalidOperationException("The fixture reference has no kitchen module.");
        var lineDirection = (end.ToVec2() - start.ToVec2()).Normalized();
        // Turns the line direction a quarter-turn, or the opposite way when frontOnRight is false;
        // for start (0,0) and end (1000,0) with frontOnRight true, the normal is (0,1).
        var normal = new Vec2(-lineDirection.Y, lineDirection.X) * (frontOnRight ? 1 : -1);
        // Gives degrees in [0,360), where adding 360 before the modulo lifts negative angles; for
        // direction (0,-1) with frontOnRight false, -90+180+360 = 450, which gives 90.
        var rotation = (Math.Atan2(lineDirection.Y, lineDirection.X) * 180 / Math.PI + (frontOnRight ? 0 : 180) + 360) % 360;
        var result = ImmutableArray.CreateBuilder<Fixture>();
        double distance = 0;

        foreach (var width in widths)
        {
            // Centres each module at half its width past the running distance and half the type
            // depth off the line, so widths 600 and 400 give centres at 300 and 800 along the
            // line.
            var center = start.ToVec2() + lineDirection * (distance + width.ToDouble() / 2) + normal * (type.Depth.ToDouble() / 2);
            var fixture = Fixture.Create(type, PlanPoint.FromComputed(center)) with { Width = width, Rotation = rotation };
            result.Add(fixture);
            // The countertop sits on the cabinet top and then raises top, so a backsplash rests on
            // the countertop when one exists and on the cabinet otherwise.
            var top = fixture.Elevation + fixture.Height;
            // Only base modules get add-ons, and a catalog without the type skips them silently.
            if (!wallMounted && withCountertop && catalog.Type("kitchen-countertop") is { } countertop)
            {
                var countertopInstance = Fixture.Create(countertop, fixture.Position) with
                { Width = width, Depth = fixture.Depth, Elevation = top, Rotation = rotation, AttachedTo = fixture.Id };
                result.Add(countertopInstance);
                top += countertopInstance.Height;
            }
            if (!wallMounted && withBacksplash && catalog.Type("kitchen-backsplash") is { } backsplash)
            {
                // Shifts back by half the depth difference so the backsplash's back edge lines up
                // with the cabinet's back edge on the line.
                var splashCenter = center - normal * ((fixture.Depth.ToDouble() - backsplash.Depth.ToDouble()) / 2);
                result.Add(Fixture.Create(backsplash, PlanPoint.FromComputed(splashCenter)) with
                { Width = width, Elevation = top, Rotation = rotation, AttachedTo = fixture.Id });
            }
            distance += width.ToDouble();
        }
        return result.ToImmutable();
    }
}

public sealed record LightingDesign
{
    public bool UseReferenceTarget { get; init; } = true;
    public decimal TargetLux { get; init; } = 200m;
    /// <summary>
    /// May stay empty only while UseReferenceTarget is true, because IsValid requires a non-blank
    /// source otherwise.
    /// </summary>
    public string TargetSource { get; init; } = "";
    public decimal WorkingPlaneMillimetres { get; init; }
    /// <summary>
    /// Null passes validation; a set factor must lie in (0,1].
    /// </summary>
    public decimal? UtilizationFactor { get; init; }
    public decimal? MaintenanceFactor { get; init; }
    public decimal SampleLumens { get; init; }
    public decimal SampleWatts { get; init; }

    /// <summary>Checks ranges used by the local planning calculation.</summary>
    public bool IsValid =>
        TargetLux is > 0 and <= 100000 &&
        TargetSource is { Length: <= 2000 } &&
        (UseReferenceTarget || !string.IsNullOrWhiteSpace(TargetSource)) &&
        WorkingPlaneMillimetres is >= 0 and <= 10000 &&
        UtilizationFactor is null or > 0 and <= 1 &&
        MaintenanceFactor is null or > 0 and <= 1 &&
        SampleLumens is >= 0 and <= 1000000000 &&
        SampleWatts is >= 0 and <= 1000000;
}
