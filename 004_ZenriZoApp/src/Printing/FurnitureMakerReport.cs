/*
 * Builds a four-column table for a furniture maker. For each floor it writes a heading with the
 * floor and its active plan name, then rows for every furniture fixture, then rows for the
 * resolved plan dimensions. Fixture rows all share one shape: the fixture's display name, a detail
 * label, a value and a unit. Gaps to walls are measured from the fixture's corner polygon to each
 * wall outline in the to-be wall geometry. That geometry is built once per floor and also resolves
 * the dimensions. All rows go into one list in order, and that list is passed to Report together
 * with the column definitions.
 */
using System.Globalization;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>
/// Строит печатную ведомость изготовителя мебели по активному варианту
/// и каталогу фурнитуры.
/// </summary>
public static class FurnitureMakerReport
{
    /// <summary>
    /// Only each floor's Active plan is read, and floors are visited in project order.
    /// </summary>
    public static Report Of(Project project)
    {
        var rows = new List<ReportRow> { ReportRow.Heading(Strings.MakerScope) };
        // The catalog is resolved once and then queried for each fixture, for filtering, sorting,
        // naming and corner shapes.
        var catalog = FixtureCatalog.Of(project);
        foreach (var floor in project.Floors)
        {
            var plan = floor.Active;
            rows.Add(ReportRow.Heading($"{floor.Name} · {plan.Name}"));
            // The to-be view is built with the floor's ceiling height, and the result feeds both
            // the wall-gap rows and DimensionGeometry.Resolve below.
            var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, floor.CeilingHeight);
            // Only furniture is listed; a fixture whose type is missing from the catalog is
            // dropped, because the null discipline does not match the pattern. Sorting
            // is ordinal by label or catalog name, so the order does not follow the current
            // culture.
            foreach (var fixture in plan.Fixtures.Values
                .Where(item => catalog.Type(item.Type)?.Discipline is FixtureDiscipline.Furniture)
                .OrderBy(item => item.Label ?? catalog.Type(item.Type)?.Name,
                    StringComparer.Ordinal))
            {
                // Falls back from label, to catalog type name, to the raw type string, so the
                // first cell is filled even when the catalog type has no name.
                var name = fixture.Label ?? catalog.Type(fixture.Type)?.Name ?? fixture.Type;
                // A local helper puts the fixture name first in every row, so all of a fixture's
                // values group under one name; the unit defaults to empty.
                void Value(string key, object value, string unit = "") =>
                    rows.Add(new ReportRow([name, key, value, unit]));
                Value(Strings.MakerId, fixture.Id.Value.ToString());
                Value(Strings.MakerType, fixture.Type);
                Value(Strings.MakerWidth, fixture.Width.Millimetres, "мм");
                Value(Strings.MakerDepth, fixture.Depth.Millimetres, "мм");
                Value(Strings.MakerHeight, fixture.Height.Millimetres, "мм");
                Value(Strings.MakerBottom, fixture.Elevation.Millimetres, "мм");
                Value("X", fixture.Position.X, "мм");
                Value("Y", fixture.Position.Y, "мм");
                Value(Strings.MakerRotation, fixture.Rotation, "°");
                // The parent cell holds the id of the fixture this one is attached to, or a dash
                // when AttachedTo is null.
                Value(Strings.MakerParent, fixture.AttachedTo?.Value.ToString() ?? "—");
                // Corners are computed from the catalog type, and contour rows are numbered from
                // 1; four corners give labels 1 to 4, with coordinates shown to at most three
                // decimals.
                var corners = fixture.Corners(catalog.Type(fixture.Type));
                foreach (var (point, index) in corners.Select(
                             (point, index) => (point, index)))
                {
                    Value(string.Format(CultureInfo.CurrentCulture,
                            Strings.MakerContour, index + 1),
                        $"X={point.X:0.###}; Y={point.Y:0.###}", "мм");
                }
                // Walls farther than 3000 from the body polygon are dropped, the rest are sorted
                // nearest first, and at most eight rows are kept; walls at 4000, 1200 and 50 give
                // two rows, 50 then 1200.
                var body = FurnitureAccessGeometry.Polygon(corners);
                foreach (var item in geometry.Walls.Values.Select(wall =>
                             (wall.Wall, Distance: body.Distance(
                                 FurnitureAccessGeometry.Polygon(wall.Outline))))
                             .Where(item => item.Distance <= 3000).OrderBy(item => item.Distance)
                             .Take(8))
                {
                    // The distance is cast to decimal for the value cell, and the wall's id goes
                    // into the label through the MakerWallGap format.
                    Value(string.Format(CultureInfo.CurrentCulture,
                        Strings.MakerWallGap, item.Wall.Value), (decimal)item.Distance, "мм");
                }
                // Each opening becomes one row keyed by its name, with the kind and every size
                // packed into the value text.
                foreach (var opening in fixture.Openings)
                {
                    Value(opening.Name,
                        $"{ViewModels.FixtureOpeningsViewModel.KindName(opening.Kind)}; " +
                        $"{Strings.MakerOffset}={opening.Offset:0.###}; " +
                        $"{Strings.MakerWidth}={opening.Width:0.###}; " +
                        $"{Strings.MakerTravel}={opening.Travel:0.###}; " +
                        $"{Strings.MakerAngle}={opening.Angle:0.###}°; " +
                        $"{Strings.MakerBottom}={opening.Bottom:0.###}; " +
                        $"{Strings.MakerHeight}={opening.Height:0.###}", "мм");
                }
            }
            // Dimensions that Resolve cannot place return null and are skipped silently; each
            // resolved one yields a length row and an endpoints row.
            foreach (var dimension in plan.Dimensions.Values)
            {
                if (DimensionGeometry.Resolve(dimension, geometry) is { } resolved)
                {
                    rows.Add(new ReportRow([Strings.MakerPlanDimension,
                            dimension.Id.Value.ToString(),
                            (decimal)Vec2.Distance(resolved.From, resolved.To), "мм"]));
                    rows.Add(new ReportRow([Strings.MakerPlanDimension,
                            Strings.MakerEndpoints,
                            $"X={resolved.From.X:0.###};Y={resolved
                                    .From.Y:0.###} → X={resolved.To
                                    .X:0.###};Y={resolved.To.Y:0.###}", "мм"]));
                }
            }
        }
        // The column order matches the four cells of each row: name, detail, value, unit.
        return new Report(Strings.MakerTitle, [
            new ReportColumn(Strings.AlbumFixture, 1.1f), new ReportColumn(
                Strings.ControlTableDetails, 1.4f), new ReportColumn(Strings.MakerValue,
                2.5f), new ReportColumn(Strings.EstimateUnit, 0.45f)
        ], rows);
    }
}
