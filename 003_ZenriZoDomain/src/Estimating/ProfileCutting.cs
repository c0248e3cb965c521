/*
 * Lays out cut lists from each floor's active variant on stock bars, material by material. Lists
 * are checked first. Lists with the same material code and kerf are merged across floors, and
 * their details are renamed with floor and variant. The merged details are then packed by a
 * first-fit-decreasing optimizer. Each part is labelled with its detail index so that placed and
 * unplaced pieces map back to names.
 */
namespace ZenriZo.Domain.Estimating;

using System.Collections.Immutable;
using System.Globalization;
using CutPlanner.Domain;
using CutPlanner.Optimization;
using ZenriZo.Domain.Model;
using CutLength = CutPlanner.Domain.Length;

/// <summary>Restores profile cuts for original continuous-length materials.</summary>
public static class ProfileCutting
{
    /// <summary>Profile cutting is defined only for linear materials.</summary>
    public static bool Supports(CatalogMaterial material) =>
        material.Unit == "м" && material.Package is > 0m and <= 100m;

    /// <summary>Validates imported lists and their resource counts.</summary>
    /// <param name="lists">Persisted lightweight cut lists.</param>
    public static ImmutableArray<ProfileCutList> Validate(
        IEnumerable<ProfileCutList>? lists)
    {
        // Taking 51 is enough to detect more than 50 lists without reading further; a null
        // argument counts as empty.
        var checkedLists = (lists ?? []).Take(51).ToImmutableArray();
        // The whole batch is rejected for any null or invalid list, a material code repeated under
        // ordinal comparison, or more than 2000 pieces in total; quantities are summed as long so
        // the totals cannot overflow int.
        if (checkedLists.Length > 50
            || checkedLists.Any(list => list?.IsValid != true)
            || checkedLists.Select(list => list.MaterialCode)
                .Distinct(StringComparer.Ordinal).Count() != checkedLists.Length
            || checkedLists.Sum(list => list.Details.Sum(detail => (long)detail.Quantity)) > 2000)
            throw new InvalidDataException("Invalid or excessive profile cutting details.");
        return checkedLists;
    }

    /// <summary>Validates cut details across every saved calculation variant.</summary>
    public static void Validate(Project project)
    {
        foreach (var variant in project.Floors.SelectMany(floor => floor.Variants))
            Validate(variant.ProfileCuts);
        // On top of the per-variant limits, pieces across all floors and variants together are
        // capped at 10000.
        if (project.Floors.SelectMany(floor => floor.Variants)
                .Sum(variant => variant.ProfileCuts.Sum(list => list.Details.Sum(
                    detail => (long)detail.Quantity))) > 10000)
            throw new InvalidDataException(
                "Project profile cutting exceeds the piece limit.");
    }

    /// <summary>Groups cut details by material and kerf and lays them out on stock lengths.</summary>
    public static ImmutableArray<MaterialCut> Of(Project project, Catalog catalog)
    {
        Validate(project);
        var cuts = new List<MaterialCut>();
        // Only each floor's active variant contributes, and the floor is kept with each list for
        // naming.
        var lists = project.Floors
            .SelectMany(floor => floor.Active.ProfileCuts.Select(list => (floor, list)));
        // The same material with a different kerf gets a separate layout.
        foreach (var group in lists.GroupBy(
            item => (item.list.MaterialCode, item.list.KerfMillimetres)))
        {
            // For example, detail "Post" in variant "A" on floor "Ground" becomes "Ground / A /
            // Post".
            var details = group.SelectMany(item => item.list.Details
                    .Select(detail => detail with { Name =
                        $"{item.floor.Name} / {item.floor.Active.Name} / {detail.Name}" }))
                .ToArray();
            var source = string.Join(Environment.NewLine,
                group.Select(item => item.floor.Name + ": " + item.list.Source).Distinct());
            var material = catalog.Materials.FirstOrDefault(
                item => item.Code == group.Key.MaterialCode);
            if (material is null || !Supports(material))
            {
                // A code missing from the catalog still produces a material built from the code,
                // so its pieces are reported as unplaced.
                cuts.Add(new MaterialCut(
                    material ?? new CatalogMaterial(group.Key.MaterialCode,
                        group.Key.MaterialCode, "м", 1m, null, 0m),
                    new LinearCut(0m, [])) {
                    IsExplicit = true, Source = source,
                    Unplaced = details.Select(detail => new UncutPiece(
                        detail.Name, detail.Millimetres, detail.Quantity)).ToImmutableArray() });
                continue;
            }
            // The package is read as metres, so a package of 6 gives 6000 mm bars.
            var task = new CuttingTask {
                Settings = new CuttingSettings {
                    Kerf = CutLength.FromMillimetres(group.Key.KerfMillimetres),
                    MinUsableRemnant = CutLength.Zero,
                    Effort = OptimizationEffort.Balanced,
                    Goal = OptimizationGoal.FewestStocksThenLeast },
                Parts = [.. details.Select((detail, index) => new Part {
                    Length = CutLength.FromMillimetres(detail.Millimetres),
                    Quantity = detail.Quantity, Label = index.ToString(CultureInfo.InvariantCulture) })],
                Stock = [new StockItem { Length = CutLength.FromMillimetres(
                    material.Package * 1000m) }] };
            var result = new FirstFitDecreasingOptimizer().Optimize(task);
            // Kerf per bar is cuts times kerf, capped at the free length, and the remnant is what
            // is left after that; for example, 6000 mm stock with 5990 used and 3 cuts at 4 mm
            // gives kerf 10 rather than 12, and a remnant of 0.
            var bars = result.Layouts.Select(layout => new CutBar(
                layout.Parts.Select(placed => new LinearPiece(null,
                    placed.Part.Length.Millimetres) { Label =
                        details[int.Parse(placed.Part.Label,
                            CultureInfo.InvariantCulture)].Name }).ToImmutableArray(),
                layout.Stock.Length.Millimetres - layout.UsedLength.Millimetres
                    - Math.Min(layout.Stock.Length.Millimetres - layout.UsedLength.Millimetres,
                        layout.Cuts * group.Key.KerfMillimetres), layout.Repetitions) {
                KerfMillimetres = Math.Min(
                    layout.Stock.Length.Millimetres - layout.UsedLength.Millimetres,
                    layout.Cuts * group.Key.KerfMillimetres) }).ToImmutableArray();
            cuts.Add(new MaterialCut(material, new LinearCut(
                material.Package * 1000m, bars)) { IsExplicit = true, Source = source,
                Unplaced = result.Unplaced.Select(item => new UncutPiece(
                    details[int.Parse(item.Part.Label,
                        CultureInfo.InvariantCulture)].Name,
                    item.Part.Length.Millimetres, item.Quantity)).ToImmutableArray() });
        }
        return [.. cuts];
    }
}
