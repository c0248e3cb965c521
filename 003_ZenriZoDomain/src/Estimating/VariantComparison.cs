/*
 * Builds comparable totals for each variant of one floor: area, fixture count, estimated cost and
 * the number of plan-check problems. The catalogs are loaded once and shared by every variant.
 */
namespace ZenriZo.Domain.Estimating;

using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

/// <summary>Comparable totals for an alternative plan.</summary>
public sealed record VariantTotals(
    string Name, decimal Area, int Fixtures, decimal Cost, int Problems);

/// <summary>Compares variants without changing the stored active variant.</summary>
public static class VariantComparison
{
    /// <summary>Estimates and checks each variant in the floor.</summary>
    public static IReadOnlyList<VariantTotals> Of(Project project, FloorId floorId)
    {
        var floor = project.Floor(floorId);
        var catalog = CatalogFile.Of(project);
        var fixtures = FixtureCatalog.Of(project);
        return [.. floor.Variants.Select(variant =>
        {
            // The estimate runs on a project with this variant active, so the cost covers this
            // variant alone.
            var isolated = project.UpdateFloor(floor.Id,
                item => item with { ActiveVariant = variant.Id });
            // Square millimetres divided by 1,000,000 give square metres; for example, a 3000 ×
            // 4000 mm room gives 12.
            var area = (decimal)RoomDetection.Detect(variant.Walls, PlanView.ToBe)
                .Sum(room => room.AreaSquareMillimetres) / 1000000m;
            return new VariantTotals(variant.Name, area, variant.Fixtures.Count,
                Estimate.Of(isolated, catalog, project.Estimate).Total,
                PlanChecks.Run(variant, fixtures, catalog,
                    floor.CeilingHeight).Count);
        })];
    }
}
