/*
 * Compares two catalogs by code and counts works and materials added or removed, works whose norms
 * differ, and finishes new to the newer catalog; IsEmpty is true only when all six counts are
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace ZenriZo.Domain.Estimating
{
  public sealed record CatalogChanges(int WorksAdded, int WorksRemoved, int MaterialsAdded, int MaterialsRemoved,
    int NormsChanged, int FinishesAdded)
  {
    public bool IsEmpty => this == new CatalogChanges(0, 0, 0, 0, 0, 0);
    public static CatalogChanges Between(Catalog older, Catalog newer)
    {
      var oldWorks = older.Works.ToDictionary(work => work.Code);
      var newWorks = newer.Works.ToDictionary(work => work.Code);
      var oldMaterials = older.Materials.Select(material => material.Code).ToHashSet();
      var newMaterials = newer.Materials.Select(material => material.Code).ToHashSet();
      // A work counts as changed only when its code exists in both catalogs and the norm strings
      // differ; ToDictionary throws if either catalog repeats a work code.
      int norms = newWorks.Values.Count(work => oldWorks.TryGetValue(work.Code, out var before) && Norms(before) != Norms(work));
      return new CatalogChanges(newWorks.Keys.Count(code => !oldWorks.ContainsKey(code)),
        oldWorks.Keys.Count(code => !newWorks.ContainsKey(code)),
        newMaterials.Count(code => !oldMaterials.Contains(code)),
        oldMaterials.Count(code => !newMaterials.Contains(code)),
        norms, newer.Finishes.Count(finish => older.Finish(finish.Code) is null));
    }

    static string Norms(CatalogWork work)
    {
      var parts = new List<string> { work.Quantity.Text };
      // Material uses are sorted ordinally, so reordering them alone is not a norm change;
      // quantity "a" with uses B=2 then A=1 gives "a|A=1|B=2".
      parts.AddRange(work.Materials.Select(use => use.Material + "=" + use.Amount.Text).Order(StringComparer.Ordinal));
      return string.Join('|', parts);
    }
  }
}
