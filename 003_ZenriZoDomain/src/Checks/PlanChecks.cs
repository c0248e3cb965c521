/*
 * Runs every plan check on the to-be state and returns one list, sorted so the most severe
 * problems come first. Run feeds the plan to the local rules in the Rules array and to the
 * specialised check classes. Each optional catalog, fixture set or ceiling height falls back to a
 * built-in default or 2700 mm. The local rules share only the wall graph. Each problem carries the
 * element it concerns and a point where it is shown. Problems whose kind the plan has switched off
 * are removed before sorting.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Checks;

/// <summary>
/// Checker-Regeln. Läuft auf der Soll-Ansicht: Planung ist Soll, was gebaut wird.
/// Jede Meldung verweist auf ihr Element, damit die UI direkt dorthin springt.
/// </summary>
public static class PlanChecks
{
    /// <summary>
    /// Walls shorter than this are flagged by ShortWalls. A wall of exactly 50 mm passes, since the
    /// test is strictly less than.
    /// </summary>
    private static readonly Length ShortestWall = Length.Mm(50);

    /// <summary>
    /// Betonwände ab 14 cm Stärke gelten als potenziell tragend, auch wenn sie
    /// nicht als tragend markiert sind.
    /// </summary>
    private static readonly Length LikelyStructural = Length.Mm(140);

    /// <summary>
    /// The rules run in this order. Because the sort in Run is stable, problems of equal severity
    /// keep this order in the result.
    /// </summary>
    private static readonly ImmutableArray<Func<PlanVariant, IEnumerable<Problem>>> Rules =
    [
        OpenWallEnds,
        ShortWalls,
        OpeningPlacement,
        OverlappingOpenings,
        Demolition,
    ];

    public static IReadOnlyList<Problem> Run(
        PlanVariant plan,
        FixtureCatalog? fixtures = null,
        Catalog? catalog = null,
        Length? ceiling = null)
    {
        // A missing fixtures argument is replaced by a fresh FixtureCatalog.BuiltIn() call at each
        // use. A missing ceiling becomes 2700 mm and a missing catalog becomes
        // CatalogFile.BuiltIn(). The DistinctBy binds only to the CeilingChecks result: it drops
        // that check's repeats of the same kind on the same element, while every other source is
        // kept unchanged.
        List<Problem> problems =
        [
            .. Rules.SelectMany(rule => rule(plan)),
            .. ElectricalChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn()),
            .. FixtureChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn(), ceiling),
            .. ServiceChecks.Run(plan),
            .. HydraulicChecks.Run(plan),
            .. ErgonomicChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn(), ceiling ?? Length.Mm(2700)),
            .. ClimateChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn(), ceiling ?? Length.Mm(2700)),
            .. FurnitureAccessChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn(), ceiling ?? Length.Mm(2700)),
            .. LightingChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn(), ceiling ?? Length.Mm(2700), catalog ?? CatalogFile.BuiltIn()),
            .. BathroomChecks.Run(plan, fixtures ?? FixtureCatalog.BuiltIn(), ceiling ?? Length.Mm(2700)),
            .. RoughChecks.Run(plan, ceiling ?? Length.Mm(2700), catalog ?? CatalogFile.BuiltIn()),
            .. FloorZoneChecks.Run(plan, catalog ?? CatalogFile.BuiltIn()),
            .. CeilingChecks.Run(plan, catalog ?? CatalogFile.BuiltIn(), fixtures ?? FixtureCatalog.BuiltIn(), ceiling ?? Length.Mm(2700))
                .DistinctBy(problem => (problem.Kind, problem.Element)),
        ];

        // Disabled kinds are filtered after collection, so the checks still run for them.
        // OrderByDescending sorts by the numeric Severity value and is stable.
        return problems
        .Where(problem => !plan.CheckSettings.Disabled.Contains(problem.Kind))
        .OrderByDescending(problem => problem.Severity)
        .ToArray();
    }

    /// <summary>
    /// Wände ohne anschließende Wand an einem Ende. Meist Absicht, bei Außenwänden
    /// aber Hinweis auf vergessenen Abschluss — daher nur <see cref="Severity.Notice"/>.
    /// </summary>
    private static IEnumerable<Problem> OpenWallEnds(PlanVariant plan) =>
        plan.Walls
        .WallsIn(PlanView.ToBe)
        .ToArray()
        .SelectMany(wall => new[] { wall.Start, wall.End })
        .CountBy(node => node)
        .Where(entry => entry.Value == 1)
        .Select(entry => new Problem(
            ProblemKind.OpenWallEnd,
            Severity.Notice,
            entry.Key,
            plan.Walls.PositionOf(entry.Key).ToVec2()));

    /// <summary>Sehr kurze Segmente sind meist Zeichenfehler – z.B. gehören sie zu einem geteilten Wandzug.</summary>
    private static IEnumerable<Problem> ShortWalls(PlanVariant plan) =>
        plan.Walls.Walls.Values
            .Where(wall => plan.Walls.LengthOf(wall.Id) < ShortestWall)
            .Select(wall => new Problem(
                ProblemKind.ShortWall,
                Severity.Warning,
                wall.Id,
                Middle(plan.Walls, wall.Id)));

    /// <summary>
    /// Each opening yields at most one problem. An opening that sticks out past a wall end is an
    /// error, and the junction test inside the wall is then skipped.
    /// </summary>
    private static IEnumerable<Problem> OpeningPlacement(PlanVariant plan)
    {
        WallGraph graph = plan.Walls;

        foreach (Opening opening in graph.Openings.Values)
        {
            WallPath path = graph.PathOf(opening.Wall);
            // The offset is clamped to the path, so an opening that sticks out is still marked on
            // the wall. For example, a centre offset of -100 is drawn at position 0.
            Vec2 where = path.PointAt(
                double.Clamp(opening.CenterOffset.ToDouble(), 0, path.Length), 0);

            Wall wall = graph.Walls[opening.Wall];
            // If an opening sticks out at both ends, atStart wins and only the start node is
            // inspected.
            bool atStart = opening.Start < Length.Zero;
            bool atEnd = opening.End > graph.LengthOf(opening.Wall);

            if (atStart || atEnd)
            {
                // Die Öffnung reicht über das Wandende hinaus. Schließt dort eine
                // andere Wand an, liegt sie im Wandstoß.
                NodeId end = atStart ? wall.Start : wall.End;
                // If another wall meets the wall at that node, the opening sits in the junction
                // and is reported as OpeningOverJunction. Otherwise it hangs free and is reported
                // as OpeningBeyondWall.
                bool joined = graph.WallsAt(end).Any(other => other.Id != wall.Id);

                yield return new Problem(
                    joined ? ProblemKind.OpeningOverJunction : ProblemKind.OpeningBeyondWall,
                    Severity.Error,
                    opening.Id,
                    where);
                continue;
            }

            if (JoinsInside(graph, opening))
            {
                // Eine anschließende Wand ragt in die Öffnung hinein.
                yield return new Problem(
                    ProblemKind.OpeningOverJunction, Severity.Warning, opening.Id, where);
            }
        }
    }

    /// <summary>
    /// Ob eine andere Wand am Wandzug anschließt und in die Öffnung hineinragt.
    /// </summary>
    private static bool JoinsInside(WallGraph graph, Opening opening)
    {
        Wall wall = graph.Walls[opening.Wall];
        WallPath path = graph.PathOf(wall.Id);

        // Only endpoints of other walls are tested, and this wall's own end nodes are excluded
        // because OpeningPlacement already handles those. A point counts when it lies within half
        // the wall thickness plus 1 of the path and projects strictly between the opening's start
        // and end. For example, with thickness 240 the tolerance is 121, and an opening spanning
        // 800 to 1200 catches a node projected at 1000.
        return graph.Walls.Values
            .Where(other => other.Id != wall.Id)
            .SelectMany(other => new[] { other.Start, other.End })
            .Where(node => node != wall.Start && node != wall.End)
            .Select(node => graph.PositionOf(node).ToVec2())
            .Any(point =>
                path.DistanceTo(point) <= wall.Thickness.ToDouble() / 2 + 1
                && path.Project(point) > opening.Start.ToDouble()
                && path.Project(point) < opening.End.ToDouble());
    }

    private static IEnumerable<Problem> OverlappingOpenings(PlanVariant plan)
    {
        // Openings are grouped per wall and sorted by start. Each one is paired with the next, so
        // only neighbours in start order are compared. For example, starts 0, 900 and 2000 give
        // the pairs (0, 900) and (900, 2000).
        IEnumerable<(Opening First, Opening Second)> pairs = plan.Walls.Openings.Values
            .GroupBy(opening => opening.Wall)
            .SelectMany(group => group
                .OrderBy(opening => opening.Start)
                .Zip(group.OrderBy(opening => opening.Start).Skip(1)));

        // Nischen an verschiedenen Wandseiten sind zulässig.
        return pairs
            .Where(pair => pair.Second.Start < pair.First.End && SameFace(pair.First, pair.Second))
            .Select(pair => new Problem(
                ProblemKind.OpeningsOverlap,
                Severity.Error,
                pair.Second.Id,
                plan.Walls.PathOf(pair.Second.Wall).PointAt(
                    pair.Second.CenterOffset.ToDouble(), 0)));
    }

    /// <summary>
    /// A through opening conflicts with any opening on the same wall. Two niches conflict only when
    /// they sit on the same side.
    /// </summary>
    private static bool SameFace(Opening first, Opening second) =>
        first.GoesThrough || second.GoesThrough || first.NicheOnLeft == second.NicheOnLeft;

    /// <summary>
    /// Eine entfernte Wand ist oft gewollt (Raumöffnung) – dennoch deutlich melden.
    /// </summary>
    private static IEnumerable<Problem> Demolition(PlanVariant plan)
    {
        // Only walls whose status is Demolished are checked.
        foreach (Wall wall in plan.Walls.Walls.Values.Where(wall => wall.Status == ElementStatus.Demolished))
        {
            if (wall.IsLoadBearing)
            {
                yield return new Problem(
                    ProblemKind.LoadBearingDemolished, Severity.Error, wall.Id,
                    Middle(plan.Walls, wall.Id));
            }
            else if (wall.Material == WallMaterial.Concrete && wall.Thickness >= LikelyStructural)
            {
                yield return new Problem(
                    ProblemKind.MaybeLoadBearingDemolished, Severity.Warning, wall.Id,
                    Middle(plan.Walls, wall.Id));
            }
        }
    }

    private static Vec2 Middle(WallGraph graph, WallId wall)
    {
        WallPath path = graph.PathOf(wall);
        // The point is half the path length along the wall's centre line, at side offset 0.
        return path.PointAt(path.Length / 2, 0);
    }
}
