/*
 * Builds the low-voltage schedule for a plan variant: one summary per line, cable totals, and
 * point counts per panel. Of produces the per-line summaries. Each one counts the line's consumers
 * that still exist among the plan's fixtures and sums the length and purchase metres of the routes
 * on the line's circuit. ByCable regroups those same summaries by cable label, so its totals
 * always agree with Of.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace ZenriZo.Domain.Model;

public sealed partial record LowVoltageLine(CircuitId Id, string Name, LowVoltageSystem System)
{
    public ImmutableHashSet<FixtureId> Consumers { get; init; } = [];
    public PlanObjectId? Panel { get; init; }
    /// <summary>Человеческое обозначение или спецификация кабеля для закупа.
    /// Для 25 В указывается витая пара явно; внутренний идентификатор не обязан совпадать с маркой.</summary>
    public string Cable { get; init; } = "";

    /// <summary>
    /// A 25 V line counts as twisted pair whatever its cable text says. Other lines count only if
    /// the text holds a separate token such as FTP, U/UTP, "cat 6" or "кат.5e". The word boundaries
    /// keep matching letters inside a longer cable name from counting.
    /// </summary>
    public bool IsTwistedPair => System is LowVoltageSystem.LowVoltage25
                                 || TwistedPairLabel().IsMatch(Cable);

    /// <summary>Отдельное обозначение витой пары, а не включение совпадающих букв внутри названия кабеля.</summary>
    [GeneratedRegex(@"\b[USF]{0,2}/?[USF]TP\b|\bcat\.?\s*\d|кат\.?\s*\d", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex TwistedPairLabel();
}

public sealed record LowVoltageLineSummary(LowVoltageLine Line, int Points, int Routes,
                                           decimal CableMetres, decimal PurchaseMetres);

public sealed record LowVoltageCableTotal(string Cable, int Routes,
                                          decimal CableMetres, decimal PurchaseMetres);

public static class LowVoltageSchedule
{
    /// <summary>Ограничение длины трассы для витой пары.</summary>
    public const decimal MaximumTwistedPairRouteMetres = 90m;

    /// <summary>
    /// Lines are ordered by system, then by name with ordinal comparison, so the schedule order
    /// does not depend on culture.
    /// </summary>
    public static ImmutableArray<LowVoltageLineSummary> Of(PlanVariant plan)
        => plan.Electrical.LowVoltageLines.Values
            .OrderBy(line => line.System).ThenBy(line => line.Name, StringComparer.Ordinal)
            .Select(line =>
            {
                // Each line scans every route of the plan. A line with no routes gets Routes 0 and
                // zero metres, because Sum of an empty sequence is 0.
                var routes = plan.Electrical.Routes.Values.Where(route => route.Circuit == line.Id).ToArray();
                // Consumer ids that no longer exist in plan.Fixtures are not counted as points.
                return new LowVoltageLineSummary(line, line.Consumers.Count(plan.Fixtures.ContainsKey),
                    routes.Length, routes.Sum(route => route.LengthMetres(plan)),
                    routes.Sum(route => route.PurchaseMetres(plan)));
            }).ToImmutableArray();

    /// <summary>
    /// Labels are trimmed and compared case-insensitively, so "UTP cat5e " and "utp CAT5E" add into
    /// one total. The displayed label is the first summary's trimmed text in Of order. Lines with
    /// an empty cable fall into one group keyed "".
    /// </summary>
    public static ImmutableArray<LowVoltageCableTotal> ByCable(PlanVariant plan)
        => Of(plan)
            .GroupBy(summary => summary.Line.Cable.Trim(), StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(group => group.Key, StringComparer.CurrentCulture)
            .Select(group => new LowVoltageCableTotal(group.First().Line.Cable.Trim(),
                group.Sum(summary => summary.Routes),
                group.Sum(summary => summary.CableMetres),
                group.Sum(summary => summary.PurchaseMetres)))
            .ToImmutableArray();

    /// <summary>Число присоединённых низковольтных точек конкретного распределительного щитка.</summary>
    public static int PanelPoints(PlanVariant plan, PlanObjectId panel)
        => plan.Electrical.LowVoltageLines.Values.Where(line => line.Panel == panel)
            .Sum(line => line.Consumers.Count(plan.Fixtures.ContainsKey));
}
