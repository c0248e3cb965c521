/*
 * Edits one room's covering settings as text fields, turns them back into TilingSettings, and
 * commits them as an undoable plan edit. The target is the floor layout of the whole room, the
 * layout of one floor zone, or the room's wall tiles. Show loads a room, fills the fields from the
 * stored settings or a default, and writes a summary of the generated layouts. Apply, Clear and
 * Optimize all go through Keep, which builds the layouts before editing so that an
 * ArgumentException stops the edit. The room and zone are read again from the delegates on each
 * call, and only the room id is kept between calls.
 */
using System.Collections.Immutable;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NetTopologySuite.Geometries;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using Strings = ZenriZo.App.Resources.Strings;

namespace ZenriZo.App.ViewModels;

/// <summary>Covering tiles, timber flooring and wall tile layout of a room.</summary>
public sealed partial class TilingViewModel(
    Func<ZenriZo.App.Documents.ProjectDocument> document,
    FinishSurface surface,
    Func<Guid?>? zoneTarget = null) : ObservableObject
{
    private readonly Func<ZenriZo.App.Documents.ProjectDocument> _document = document;
    private readonly FinishSurface _surface = surface;
    private readonly Func<Guid?>? _zoneTarget = zoneTarget;
    private RoomId? roomId;
    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so walls always get Tiles. On the floor, Tiles is chosen
    /// only when a zone target exists and that zone's catalog finish lists the "floor-tile" work; a
    /// floor without a zone target gets Planks.
    /// </summary>
    private TilingSettings Default => !IsFloor
        || roomId is { } id && _zoneTarget is not null
        && CatalogFile.Of(_document().Project).Finish(
            _document().Plan.Rooms[id].Finish.FloorZones.FirstOrDefault(
                zone => zone.Id == _zoneTarget())?.Finish)
            ?.Works.Contains("floor-tile") == true
            ? TilingSettings.Tiles : TilingSettings.Planks;

    public bool IsFloor => _surface == FinishSurface.Floor;

    public IReadOnlyList<Choice<TilingPattern>> Patterns { get; } =
        [new(TilingPattern.Straight, Strings.TilingStraight),
            new(TilingPattern.Staggered, Strings.TilingStaggered),
            new(TilingPattern.Herringbone, Strings.TilingHerringbone)];

    /// <summary>
    /// Field values are text in millimetres unless the user types another unit. Show replaces them
    /// through Fill.
    /// </summary>
    [ObservableProperty] private string pieceLength = "1200";
    [ObservableProperty] private string pieceWidth = "200";
    [ObservableProperty] private string gap = "0";
    [ObservableProperty] private string angle = "0";
    [ObservableProperty] private string rowOffset = "0.5";
    /// <summary>
    /// Both origin fields empty means the layout has no fixed origin.
    /// </summary>
    [ObservableProperty] private string originX = "";
    [ObservableProperty] private string originY = "";
    [ObservableProperty] private string minimumCut = "50";
    [ObservableProperty] private bool reuseOffcuts = true;
    [ObservableProperty] private Choice<TilingPattern>? pattern;
    [ObservableProperty] private string summary = "";
    [ObservableProperty] private string? error;

    /// <summary>
    /// A null room clears the room id, fills the fields from the default and shows the disabled
    /// summary.
    /// </summary>
    public void Show(Room? room)
    {
        roomId = room?.Id;
        var settings = room is null ? null : IsFloor
            ? _zoneTarget is null ? room.Finish.FloorLayout
                : room.Finish.FloorZones.FirstOrDefault(
                    zone => zone.Id == _zoneTarget())?.Layout
            : room.Finish.WallTiles;
        Fill(settings ?? Default);
        // Walls still get a summary when the room has no wall tiles but a wall section carries its
        // own tiles.
        Summary = room is not null && (settings is not null
            || (!IsFloor && room.Finish.WallSections.Any(
                section => section.Tiles is not null)))
            ? Describe(Layouts(room, settings))
            : Strings.TilingDisabled;
        Error = null;
        // IsAvailable depends on the room just selected.
        OnPropertyChanged(nameof(IsAvailable));
    }

    private void Fill(TilingSettings settings)
    {
        PieceLength = settings.Length.Format(LengthUnit.Millimetre, null);
        PieceWidth = settings.Width.Format(LengthUnit.Millimetre, null);
        Gap = settings.Gap.Format(LengthUnit.Millimetre, null);
        Angle = settings.Angle.ToString("0.##",
            CultureInfo.CurrentCulture);
        RowOffset = settings.RowOffset.ToString("0.###",
            CultureInfo.CurrentCulture);
        OriginX = settings.Origin?.X.ToString("0.##",
            CultureInfo.CurrentCulture)
            ?? "";
        OriginY = settings.Origin?.Y.ToString("0.##",
            CultureInfo.CurrentCulture)
            ?? "";
        MinimumCut = settings.MinimumCut.Format(LengthUnit.Millimetre, null);
        ReuseOffcuts = settings.ReuseOffcuts;
        // Single throws if the stored pattern is not one of the three choices.
        Pattern = Patterns.Single(choice => choice.Value == settings.Pattern);
    }

    [RelayCommand]
    private void Apply()
    {
        if (Read() is { } settings)
            Keep(settings);
    }

    [RelayCommand]
    private void Clear() => Keep(null);

    [RelayCommand]
    private void Optimize()
    {
        // Only for floors, and only when the current fields parse; those values are the base
        // layout to shift.
        if (!IsFloor || roomId is not { } id || Read() is not { } baseLayout)
            return;
        var document = _document();
        var room = document.Plan.Rooms[id];
        // The outline comes from the to-be walls. A null outline means no closed room was found,
        // so nothing happens.
        var outline = RoomDetection.OutlineOf(room, RoomDetection.Detect(
            document.Walls, PlanView.ToBe));
        if (outline is null)
            return;
        try
        {
            var shape = FloorFinishLayout.OfRoom(
                room, outline, CatalogFile.Of(document.Project))
                .FirstOrDefault(region => region.Zone?.Id == _zoneTarget?.Invoke())
                ?.Shape;
            if (shape is not null && !shape.IsEmpty)
                Keep(SurfaceLayout.OptimizeOrigin(shape, baseLayout, id));
        }
        catch (ArgumentException exception)
        {
            AppLog.Warning(exception, "Cannot optimize covering layout");
            Error = Strings.TilingInvalid;
        }
    }

    private TilingSettings? Read()
    {
        // Lengths default to millimetres. Angle and row offset accept a comma or a dot as the
        // decimal mark, so "0,5" becomes "0.5" and parses as 0.5.
        if (!Length.TryParse(PieceLength, LengthUnit.Millimetre,
                out var length)
            || !Length.TryParse(PieceWidth, LengthUnit.Millimetre,
                out var width)
            || !Length.TryParse(Gap, LengthUnit.Millimetre, out var gap)
            || !Length.TryParse(MinimumCut, LengthUnit.Millimetre,
                out var minimumCut)
            || !double.TryParse(Angle.Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture,
                out var angle)
            || !decimal.TryParse(RowOffset.Replace(',', '.'),
                NumberStyles.Number, CultureInfo.InvariantCulture,
                out var offset)
            || Pattern is null)
        {
            Error = Strings.TilingInvalid;
            return null;
        }

        PlanPoint? origin = null;
        // Filling either coordinate requires both to parse; leaving both blank keeps the origin
        // null.
        if (!string.IsNullOrWhiteSpace(OriginX)
            || !string.IsNullOrWhiteSpace(OriginY))
        {
            if (!Length.TryParse(OriginX, LengthUnit.Millimetre, out var x)
                || !Length.TryParse(OriginY, LengthUnit.Millimetre,
                    out var y))
            {
                Error = Strings.TilingInvalid;
                return null;
            }
            origin = PlanPoint.Mm(x.Millimetres, y.Millimetres);
        }
        var settings = new TilingSettings(length, width, gap, angle,
            offset, Pattern.Value)
        {
            Origin = origin,
            ReuseOffcuts = ReuseOffcuts,
            MinimumCut = minimumCut
        };
        // Fields that parse can still give settings that IsValid rejects.
        if (!settings.IsValid)
        {
            Error = Strings.TilingInvalid;
            return null;
        }
        return settings;
    }

    private void Keep(TilingSettings? settings)
    {
        // Nothing is stored when no room is loaded, or when a zone delegate exists but currently
        // returns no zone.
        if (roomId is not { } id || _zoneTarget is { } expectedZone
            && expectedZone() is null)
            return;
        var document = _document();
        try
        {
            // The layouts are built only so that invalid settings throw before the document
            // changes. Clearing skips this step.
            if (settings is not null)
                Layouts(document.Plan.Rooms[id], settings);
            // Only the targeted setting is replaced. Zones with other ids keep their layouts, and
            // the edit is recorded under the tiling undo label.
            document.EditPlan(plan => plan with
            {
                Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with
                {
                    Finish = IsFloor
                        ? _zoneTarget is null
                            ? plan.Rooms[id].Finish with
                            {
                                FloorLayout = settings
                            }
                            : plan.Rooms[id].Finish with
                            {
                                FloorZones = plan.Rooms[id].Finish.FloorZones
                                    .Select(zone => zone.Id == _zoneTarget()
                                        ? zone with { Layout = settings }
                                        : zone)
                                    .ToArray().ToImmutableArray()
                            }
                        : plan.Rooms[id].Finish with
                        {
                            WallTiles = settings
                        }
                })
            }, Strings.UndoTiling);
        }
        catch (ArgumentException exception)
        {
            AppLog.Warning(exception, "Cannot apply covering layout");
            Error = Strings.TilingInvalid;
        }
    }

    /// <summary>
    /// Returns an empty list when the room has no detected outline.
    /// </summary>
    private IReadOnlyList<SurfaceLayout> Layouts(
        Room room, TilingSettings? settings)
    {
        var document = _document();
        var outline = RoomDetection.OutlineOf(room, RoomDetection.Detect(
            document.Walls, PlanView.ToBe));
        if (outline is null)
            return [];
        if (IsFloor)
        {
            var shape = FloorFinishLayout.OfRoom(
                room, outline, CatalogFile.Of(document.Project))
                .FirstOrDefault(region => region.Zone?.Id == _zoneTarget?.Invoke())
                ?.Shape;
            // A floor gives at most one layout: none without settings or without a matching
            // region.
            return settings is null || shape is null ? []
                : [SurfaceLayout.Of(shape, settings, room.Id)];
        }
        var catalog = CatalogFile.Of(document.Project);
        // The candidate settings go into a copy of the room, so the wall elevations use values
        // that are not stored yet.
        var preview = room with
        {
            Finish = room.Finish with { WallTiles = settings }
        };
        List<SurfaceLayout> layouts = [];
        // Elevations are measured with the current floor's ceiling height. Each elevation is split
        // into tile regions, and each region is laid out with its own settings.
        layouts.AddRange(WallFinishLayout.OfRoom(
            document.Plan, preview, outline,
            document.Project.Floor(document.Floor).CeilingHeight, catalog)
            .SelectMany(elevation => WallFinishLayout.TileRegions(
                elevation, catalog))
            .Select(region => SurfaceLayout.Of(
                region.Surface, region.Settings, room.Id)));
        return layouts;
    }

    /// <summary>
    /// Sums across all layouts into the summary text: placed pieces, purchased pieces, purchase
    /// area in square metres and narrow cuts. For example, walls with 40 and 25 pieces report 65.
    /// </summary>
    private static string Describe(
        IReadOnlyList<SurfaceLayout> layouts) =>
        string.Format(CultureInfo.CurrentCulture, Strings.TilingSummary,
            layouts.Sum(layout => layout.Pieces.Length),
            layouts.Sum(layout => layout.PurchasedPieces),
            layouts.Sum(layout => layout.PurchaseSquareMetres),
            layouts.Sum(layout => layout.NarrowCuts));
}
