/*
 * Builds a four-column palette table. It first lists every distinct swatch from the project and
 * from catalog finishes, then, per floor, the swatches used by each room's surface finishes and
 * wall sections. Finishes that cannot be found, or that have no swatch, produce no row.
 */
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

public static class PaletteReport
{
    public static Report Of(Project project)
    {
        var rows = new List<ReportRow> { ReportRow.Heading(Strings.PaletteScope) };
        var catalog = CatalogFile.Of(project);
        // Project swatches come first, then catalog finish swatches with nulls dropped by OfType;
        // Distinct then keeps one of each swatch that compares equal under ColorSwatch's equality.
        foreach (var swatch in project.ColorSwatches.Concat(catalog.Finishes.Select(
                     finish => finish.Swatch).OfType<ColorSwatch>()).Distinct())
        {
            rows.Add(new ReportRow([swatch.ToString()!, swatch.Rgb, swatch.Source, swatch.UsageRights]));
        }
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            foreach (var room in floor.Active.Rooms.Values)
            {
                // Every FinishSurface value is tried for each room, and surfaces with no finish or
                // no swatch are skipped.
                foreach (var surface in Enum.GetValues<FinishSurface>())
                {
                    if (catalog.FinishOf(room, surface) is not { } finish ||
                        finish.Swatch is not { } swatch) continue;
                    rows.Add(new ReportRow([
                        RoomPropertiesViewModel.DisplayName(room), finish.Name,
                        swatch.Rgb, swatch.ToString()!
                    ]));
                }
                // The second cell joins the horizontal range, the vertical range and the finish
                // name; the last cell holds the wall id instead of usage rights.
                foreach (var section in room.Finish.WallSections)
                {
                    if (catalog.Finish(section.Finish) is not { } finish ||
                        finish.Swatch is not { } swatch) continue;
                    rows.Add(new ReportRow([
                        RoomPropertiesViewModel.DisplayName(room),
                        $"{section.Start.Millimetres:0.##}–{section.End.Millimetres:0.##} мм · " +
                        $"{section.Bottom.Millimetres:0.##}–{section.Top.Millimetres:0.##} мм · " +
                        finish.Name, swatch.Rgb, section.Wall.Value.ToString()
                    ]));
                }
            }
        }
        // The column titles describe the first block of swatch rows; the room rows reuse the same
        // four cells with different content.
        return new Report(Strings.PaletteTitle, [
            new ReportColumn(Strings.PaletteColorName, 1.4f),
            new ReportColumn(Strings.PaletteRgb, 1.1f),
            new ReportColumn(Strings.PaletteSource, 1.5f),
            new ReportColumn(Strings.PaletteRights, 1.6f)
        ], rows);
    }
}
