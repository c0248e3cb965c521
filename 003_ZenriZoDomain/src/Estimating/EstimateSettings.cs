using System.Collections.Immutable;

namespace ZenriZo.Domain.Estimating;

// То, что оценщик вводит на каждой позиции сметы:
// включить или исключить, перезаписать цену, вписать количество вручную.
public sealed record EstimateSettings(
    ImmutableDictionary<WorkPlace, bool> Choices,
    ImmutableDictionary<string, decimal> WorkPrices,
    ImmutableDictionary<string, decimal> MaterialPrices,
    ImmutableDictionary<WorkPlace, decimal> ManualQuantities,
    decimal RegionFactor)
{
    /// <summary>
    /// Empty starts with nothing chosen, priced or entered, and a region factor of 1 so prices are
    /// unchanged.
    /// </summary>
    public static readonly EstimateSettings Empty = new(
        Choices: ImmutableDictionary<WorkPlace, bool>.Empty,
        WorkPrices: ImmutableDictionary<string, decimal>.Empty,
        MaterialPrices: ImmutableDictionary<string, decimal>.Empty,
        ManualQuantities: ImmutableDictionary<WorkPlace, decimal>.Empty,
        RegionFactor: 1m);

    public ImmutableDictionary<WorkPlace, bool> Choices { get; init; } = Choices;
    public ImmutableDictionary<string, decimal> WorkPrices { get; init; } = WorkPrices;
    public ImmutableDictionary<string, decimal> MaterialPrices { get; init; } = MaterialPrices;

    // Ручное количество — по помещению.
    public ImmutableDictionary<WorkPlace, decimal> ManualQuantities { get; init; } = ManualQuantities;

    public decimal RegionFactor { get; init; } = RegionFactor;

    // Работы и материалы, добавленные оценщиком сверх сборника.
    public ImmutableHashSet<WorkPlace> OwnWorks { get; init; } = ImmutableHashSet<WorkPlace>.Empty;
    public ImmutableHashSet<string> OwnMaterials { get; init; } = ImmutableHashSet<string>.Empty;

    // Связи между материалами по их кодам. Пустой словарь — связей нет.
    public ImmutableDictionary<string, string> MaterialLinks { get; init; } = ImmutableDictionary<string, string>.Empty;

    // Отменённые нормы.
    public ImmutableHashSet<NormKey> DisabledNorms { get; init; } = ImmutableHashSet<NormKey>.Empty;

    // Работы, которых нет в шаблоне, выключаются: работа плана — один раз,
    // остальные — в каждом помещении.
    public EstimateSettings WithTemplate(Catalog catalog, EstimateTemplate template, IEnumerable<ZenriZo.Domain.Model.Room> rooms)
    {
        // Choices are rebuilt from scratch: any earlier choice, including a work turned back on,
        // is discarded, while every other setting stays.
        var choices = ImmutableDictionary.CreateBuilder<WorkPlace, bool>();
        var inTemplate = template.Works.ToHashSet();

        // Only works missing from the template are written; works in it get no entry at all.
        foreach (var work in catalog.Works.Where(work => !inTemplate.Contains(work.Code)))
        {
            if (work.Scope == WorkScope.Plan)
            {
                // Plan works use a null room, so there is one key per work and no per-room
                // duplicate.
                choices[new WorkPlace(work.Code, null)] = false;
                continue;
            }
            // Rooms are enumerated once per non-plan work, so the sequence must be repeatable; an
            // empty room list leaves such works without entries.
            foreach (var room in rooms) choices[new(work.Code, room.Id)] = false;
        }
        return this with { Choices = choices.ToImmutable() };
    }
}
