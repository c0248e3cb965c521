namespace ZenriZo.App.Sheets;

using System.Globalization;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

/// <summary>
/// A floor finish zone on the flooring sheet: its patch in the finish's colour with its name, finish
/// and area, and its own tile layout where it has one.
/// </summary>
public sealed class FloorZoneItem(FloorFinishRegion region, ZenriZo.Domain.Estimating.Catalog catalog, int scale)
    : SurfaceZoneItem(region.Shape, Legend(region, catalog), catalog.Finish(region.Finish)?.Color ?? "", scale,
        region.Layout is null ? null : SurfaceLayout.Of(region.Shape, region.Layout))
{
    public FloorFinishZone? Zone => region.Zone;

    private static string[] Legend(FloorFinishRegion region, ZenriZo.Domain.Estimating.Catalog catalog) =>
    [
        region.Zone?.Name ?? "",
        catalog.Finish(region.Finish)?.Name ?? Strings.FinishNotChosen,
        string.Format(CultureInfo.CurrentCulture, Strings.FinishArea, region.SquareMetres),
    ];
}
