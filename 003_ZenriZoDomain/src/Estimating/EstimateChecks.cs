/*
 * Collects estimate and catalog problems into one list, grouped by kind in a fixed order: unpriced
 * works, unpriced materials, works without materials, then catalog materials that no work uses.
 * The used set built first serves only the last check.
 */
using System.Linq;

namespace ZenriZo.Domain.Estimating;

public sealed record EstimateProblem(EstimateProblemKind Kind, string Code, string Name);

public static class EstimateChecks
{
    public static IReadOnlyList<EstimateProblem> Run(Estimate estimate, Catalog catalog)
    {
        var used = catalog.Works.SelectMany(work => work.Materials).Select(use => use.Material).ToHashSet();
        var problems = new List<EstimateProblem>();
        // Works priced as own are exempt. Repeated lines of one work code give one problem, taken
        // from the first such line.
        problems.AddRange(estimate.Works.Where(line => line.BasePrice == 0m && !line.IsOwn).DistinctBy(line => line.Work.Code)
            .Select(line => new EstimateProblem(EstimateProblemKind.WorkWithoutPrice, line.Work.Code, line.Work.Name)));
        // Material lines are not deduplicated, so each unpriced line adds its own entry.
        problems.AddRange(estimate.Materials.Where(line => line.PackagePrice == 0m)
            .Select(line => new EstimateProblem(EstimateProblemKind.MaterialWithoutPrice, line.Material.Code, line.Material.Name)));
        problems.AddRange(estimate.Works.Where(line => line.Work.Materials.IsEmpty).DistinctBy(line => line.Work.Code)
            .Select(line => new EstimateProblem(EstimateProblemKind.WorkWithoutMaterials, line.Work.Code, line.Work.Name)));
        // A catalog material counts as used when its Code appears among the Material values of any
        // catalog work's material uses.
        problems.AddRange(catalog.Materials.Where(material => !used.Contains(material.Code))
            .Select(material => new EstimateProblem(EstimateProblemKind.MaterialNotUsed, material.Code, material.Name)));
        return problems.AsReadOnly();
    }
}
