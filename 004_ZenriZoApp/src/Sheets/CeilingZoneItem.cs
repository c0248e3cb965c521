namespace ZenriZo.App.Sheets;

using System.Globalization;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

/// <summary>
/// A patch of a room's ceiling on the ceilings sheet — the room's own or a ceiling zone's — in
/// its finish's colour, with its name, finish and height.
/// </summary>
public sealed class CeilingZoneItem(CeilingRegion region, ZenriZo.Domain.Estimating.Catalog catalog, int scale, string roomName)
    : SurfaceZoneItem(region.Shape, Legend(region, catalog, roomName), catalog.Finish(region.Finish!)?.Color ?? "", scale)
{
    public CeilingZone? Zone => region.Zone;

    private static string[] Legend(CeilingRegion region, ZenriZo.Domain.Estimating.Catalog catalog, string roomName) =>
    [
        region.Zone?.Name ?? roomName,
        catalog.Finish(region.Finish!)?.Name ?? Strings.FinishNotChosen,
        string.Format(CultureInfo.CurrentCulture, Strings.FinishCeilingHeight, region.Height.In(LengthUnit.Metre)),
    ];
}
