namespace ZenriZo.Domain.Estimating;

/// <summary>What one catalog version changed against the one before it.</summary>
public sealed record CatalogChanges(
    int WorksAdded,
    int WorksRemoved,
    int MaterialsAdded,
    int MaterialsRemoved,
    int NormsChanged,
    int FinishesAdded)
{
    /// <summary>
    /// Records compare by value, so this is true only when every count is zero.
    /// </summary>
    public bool IsEmpty => this == new CatalogChanges(0, 0, 0, 0, 0, 0);

    /// <summary>Work codes are the identity — a catalog version that renamed one without removing it is a different work.</summary>
    public static CatalogChanges Between(Catalog older, Catalog newer)
    {
        // ToDictionary throws on a repeated work code, so both catalogs must hold each code once.
        var oldWorks = older.Works.ToDictionary(work => work.Code);
        var newWorks = newer.Works.ToDictionary(work => work.Code);
        var oldMaterials = older.Materials.Select(material => material.Code).ToHashSet();
        var newMaterials = newer.Materials.Select(material => material.Code).ToHashSet();

        // A quantity change is a norm change — the words around it then don't matter.
        var changed = newWorks.Values.Count(work =>
            oldWorks.TryGetValue(work.Code, out var before) && Norms(before) != Norms(work));

        return new CatalogChanges(
            WorksAdded:       newWorks.Keys.Count(code => !oldWorks.ContainsKey(code)),
            WorksRemoved:     oldWorks.Keys.Count(code => !newWorks.ContainsKey(code)),
            MaterialsAdded:   newMaterials.Count(code => !oldMaterials.Contains(code)),
            MaterialsRemoved: oldMaterials.Count(code => !newMaterials.Contains(code)),
            NormsChanged:     changed,
            FinishesAdded:    newer.Finishes.Count(finish => older.Finish(finish.Code) is null));
    }

    /// <summary>
    /// Compares formula source text, so "2*a" and "a*2" count as different norms.
    /// </summary>
    private static string Norms(CatalogWork work)
    {
        // The norm text starts with the work's own quantity, then the material amounts.
        var parts = new List<string> { work.Quantity.Text };
        parts.AddRange(
            work.Materials.Select(use => use.Material + "=" + use.Amount.Text).Order(StringComparer.Ordinal));
        // Example: quantity "a" with uses y=2 and x=1 gives "a|x=1|y=2".
        return string.Join('|', parts);
    }
}
