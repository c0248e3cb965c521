/*
 * Builds the fill colour and text lines shown inside each room on a plan sheet, either by room
 * type or by the finish chosen for one surface. ByType pairs the display name with the room's
 * area. ByFinish puts the room's plan number before its name, then picks the fill and quantity
 * lines by surface: walls, ceiling, or otherwise floor. Quantities come from one Measures call per
 * label, read by string keys, while floor and wall breakdowns come from the finish layout classes.
 */
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Units;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

public sealed record RoomLabel(SKColor Fill, IReadOnlyList<string> Lines);

/// <summary>
/// The two kinds of room label on a sheet: by type, the room's name over its area; by finish, the
/// chosen finish with its quantities.
/// </summary>
public sealed class RoomLabels(PlanVariant plan, IReadOnlyList<DetectedRoom> detected, Length ceilingHeight, Catalog catalog)
{
    /// <summary>
    /// Built from the plan's explication the first time ByFinish needs it and then reused; rows
    /// without a room are left out.
    /// </summary>
    private readonly Lazy<IReadOnlyDictionary<RoomId, int>> numbers = new(() =>
        Explication.Of(plan).Rows.Where(row => row.Room is not null).ToDictionary(row => row.Room!.Id, row => row.Number));

    public RoomLabel ByType(DetectedRoom outline, Room? room)
    {
        var name = ViewModels.RoomPropertiesViewModel.DisplayName(room);
        return new RoomLabel(FillFor(room?.Type ?? RoomType.Unspecified), [name, Area(outline.Area.SquareMetres)]);
    }

    /// <summary>The numbered name and the finish, filled with the finish's colour, then its quantities.</summary>
    public RoomLabel ByFinish(DetectedRoom outline, Room? room, FinishSurface surface)
    {
        // A null room, or one with no explication row, gets its plain display name without a
        // number.
        var name = room is not null && numbers.Value.TryGetValue(room.Id, out var number)
            ? $"{number}. {ViewModels.RoomPropertiesViewModel.DisplayName(room)}"
            : ViewModels.RoomPropertiesViewModel.DisplayName(room);
        var finish = room is null ? null : catalog.FinishOf(room, surface);
        // When floor zones exist and every floor region belongs to a zone, there is no single
        // floor finish to show, so the label is just the name in the neutral fill.
        if (surface == FinishSurface.Floor && room is not null
            && room.Finish.FloorZones.Length > 0
            && !FloorFinishLayout.OfRoom(room, outline, catalog).Any(region => region.Zone is null))
        {
            return new(FillFor(RoomType.Unspecified), [name]);
        }

        // A null room always ends here, because its finish is null, so the room! uses further down
        // never see null.
        if (finish is null)
        {
            return new(FillFor(RoomType.Unspecified), [name, Strings.FinishNotChosen]);
        }

        var quantities = Measures.OfRoom(plan, outline, room!, ceilingHeight, detected);
        var lines = new List<string> { name, finish.Name };
        if (surface == FinishSurface.Walls)
        {
            lines.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FinishWallArea, quantities["WallArea"]));
            if (room is not null)
            {
                // The per-finish breakdown appears only when a lower wall band or wall sections
                // split the walls. Regions with the same finish are summed across all elevations,
                // so 4.2 m² and 3.1 m² of one finish show as a single 7.3 m² line.
                if (room.Finish.LowerWallHeight.IsPositive || !room.Finish.WallSections.IsEmpty)
                {
                    lines.AddRange(WallFinishLayout.OfRoom(plan, room, outline, ceilingHeight, catalog)
                        .SelectMany(elevation => elevation.Finishes)
                        .GroupBy(region => region.Finish)
                        .Select(group => string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.WallFinishQuantity,
                            catalog.Finish(group.Key)?.Name ?? Strings.FinishNotChosen, group.Sum(region => region.SquareMetres))));
                }
            }
        }
        else if (surface == FinishSurface.Ceiling)
        {
            lines.Add(Area(quantities["CeilingArea"]));
            lines.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FinishCeilingHeight, quantities["Height"]));
            var cornice = catalog.FinishOf(room!, FinishSurface.Cornice);
            if (cornice is not null && !cornice.Works.IsEmpty)
            {
                lines.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FinishCorniceLength, cornice.Name, quantities["CorniceLength"]));
            }
        }
        else
        {
            var regions = FloorFinishLayout.OfRoom(room!, outline, catalog);
            // Only the region outside every zone counts here; with no such region the area shown
            // is 0.
            lines.Add(Area(regions.FirstOrDefault(region => region.Zone is null)?.SquareMetres ?? 0));
            var skirting = catalog.FinishOf(room!, FinishSurface.Skirting);
            if (skirting is not null && !skirting.Works.IsEmpty)
            {
                lines.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FinishSkirtingLength, quantities["SkirtingLength"]));
            }
        }

        // If the finish's colour string does not parse, the room falls back to the neutral grey
        // fill.
        return new(SKColor.TryParse(finish.Color, out var colour) ? colour : FillFor(RoomType.Unspecified), lines);
    }

    private static string Area(decimal squareMetres) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.FinishArea, squareMetres);

    /// <summary>
    /// Unspecified and any type not listed here share the neutral grey.
    /// </summary>
    private static SKColor FillFor(RoomType type) => type switch
    {
        RoomType.Living or RoomType.Bedroom => new(0xFB, 0xF1, 0xE0),
        RoomType.Kitchen => new(0xFD, 0xEB, 0xD8),
        RoomType.Bathroom or RoomType.Toilet => new(0xE2, 0xF0, 0xFA),
        RoomType.Corridor or RoomType.Storage => new(0xE6, 0xF4, 0xE2),
        _ => new(0xF1, 0xF1, 0xF1),
    };
}
