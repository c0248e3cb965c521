/*
 * Builds and refills one CanvasScene for a plan sheet. The constructor creates every named layer
 * once, and each call to the main Show refills them from a plan variant. Show first rebuilds wall
 * fills, walls and openings through the private wall overload, which returns the PlanGeometry
 * later used to resolve dimensions. It then fills the room, finish, bathroom and work-zone layers,
 * and then routes, access zones, fixtures, objects, marks, notes and dimensions, each batch inside
 * Scene.DeferChanges. Most layers are cleared before the sheet flags are checked, so a
 * switched-off layer ends up empty. ShowElevation empties every layer for a single projected page,
 * and ShowJournal replaces only the journal marks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Services;
using ZenriZo.Domain.Units;
using Room = ZenriZo.Domain.Model.Room;
using ZenriZo.Export;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>Builds the canvas scene for a plan sheet: one layer per kind of plan content,
/// filled from the plan variant and the sheet's presentation settings.</summary>

public sealed class PlanSceneBuilder
{
    /// <summary>
    /// The single scene whose layers this builder owns; every layer property below is one of its
    /// layers, created once and reused across calls.
    /// </summary>
    public CanvasScene Scene { get; } = new();

    /// <summary>
    /// Creates all layers in one fixed sequence, from underlay and CAD reference first to the
    /// elevation layer last, so Scene.Layers always holds the same set in the same order.
    /// </summary>
    public PlanSceneBuilder()
    {
        // Fonts are registered before any layer or text item exists, so later text items can rely
        // on them.
        PlanFonts.EnsureRegistered();
        // Underlay and CAD reference wrap their raw layers in dedicated types; the remaining
        // properties expose the plain CanvasLayer.
        Underlay = new UnderlayLayer(Scene.AddLayer("underlay"));
        CadReference = new CadReferenceLayer(Scene.AddLayer("cad reference"));
        Rooms = Scene.AddLayer("rooms");
        BathroomZones = Scene.AddLayer("bathroom zones");
        WallFinishMarks = Scene.AddLayer("wall finish marks");
        WorkZones = Scene.AddLayer("rough work zones");
        ServiceZones = Scene.AddLayer("service zones");
        HeatingZones = Scene.AddLayer("floor heating");
        KitchenPaths = Scene.AddLayer("kitchen paths");
        Fixtures = Scene.AddLayer("fixtures");
        Fills = Scene.AddLayer("wall fills");
        Walls = Scene.AddLayer("walls");
        Objects = Scene.AddLayer("objects");
        Openings = Scene.AddLayer("openings");
        CableRoutes = Scene.AddLayer("cable routes");
        ServiceRoutes = Scene.AddLayer("building services");
        Dimensions = Scene.AddLayer("dimensions");
        HeightMarks = Scene.AddLayer("height marks");
        Notes = Scene.AddLayer("notes");
        JournalMarks = Scene.AddLayer("renovation journal");
        BathroomLabels = Scene.AddLayer("bathroom zone labels");
        Elevation = Scene.AddLayer("elevation");
    }

    public UnderlayLayer Underlay { get; }
    public CadReferenceLayer CadReference { get; }
    public CanvasLayer Rooms { get; }
    public CanvasLayer WallFinishMarks { get; }
    public CanvasLayer WorkZones { get; }
    public CanvasLayer BathroomZones { get; }
    public CanvasLayer BathroomLabels { get; }
    public CanvasLayer Fixtures { get; }
    public CanvasLayer ServiceZones { get; }
    public CanvasLayer HeatingZones { get; }
    public CanvasLayer KitchenPaths { get; }
    public CanvasLayer Fills { get; }
    public CanvasLayer Walls { get; }
    public CanvasLayer Openings { get; }
    public CanvasLayer CableRoutes { get; }
    public CanvasLayer ServiceRoutes { get; }
    public CanvasLayer Objects { get; }
    public CanvasLayer Dimensions { get; }
    public CanvasLayer HeightMarks { get; }
    public CanvasLayer Notes { get; }
    public CanvasLayer JournalMarks { get; }

    /// <summary>Marks open renovation-journal questions at their map references.</summary>
    public void ShowJournal(
        IEnumerable<ZenriZo.Domain.Model.RenovationJournal> entries,
        int drawingScale)
    {
        // The previous marks are dropped, so each call shows exactly the entries passed in.
        JournalMarks.Clear();
        // Entries without a map point cannot be placed and are skipped.
        foreach (var entry in entries.Where(entry => entry.Point is not null))
        {
            var start = WallItem.ToPoint(entry.Point!.Value.ToVec2());
            // The leader's tip sits 8 drawing-scale units right and 8 up (negative Y) from the
            // point; at scale 50 that is an offset of (400, -400).
            var tip = start + new Vector(8 * drawingScale, -8 * drawingScale);
            // Journal leaders are not selectable, so they never take part in hit testing or
            // alignment.
            JournalMarks.Add(new LeaderItem(
                [start, tip], entry.Name, PlanStyles.Dimension,
                new ForgeCanvas.Rendering.TextStyle(
                    PlanStyles.Dimension.Color, 2.5 * drawingScale),
                3 * drawingScale)
            {
                IsSelectable = false,
            });
        }
    }

    /// <summary>
    /// Holds at most one ElevationItem, added only by ShowElevation; the plan Show clears it first.
    /// </summary>
    public CanvasLayer Elevation { get; }

    /// <summary>Shows one projected elevation/section page on a cleared scene; every other
    /// layer is emptied while the page is on screen.</summary>
    public void ShowElevation(IAlbumPage? page)
    {
        // Passing a null source with an empty image dictionary empties the underlay, since the
        // clearing loop below covers only Scene.Layers content.
        Underlay.Show(null, System.Collections.Immutable.ImmutableDictionary<string, System.Collections.Immutable.ImmutableArray<byte>>.Empty);
        CadReference.Clear();
        // Disposing the deferral at the end of the method releases all the clears and the add as
        // one batch of scene changes.
        using var deferred = Scene.DeferChanges();
        // This also clears Elevation, so a previous page is removed before the new one is added.
        foreach (var layer in Scene.Layers) layer.Clear();
        // A null page leaves the whole scene empty.
        if (page is not null)
            Elevation.Add(new ElevationItem(page) { IsSelectable = false });
    }

    /// <summary>Items that respond to hit testing and alignment.</summary>
    public IEnumerable<CanvasItem> SelectableItems =>
        Walls.Items.Concat(Openings.Items).Concat(Objects.Items).Concat(Fixtures.Items)
            .Concat(CableRoutes.Items).Concat(ServiceRoutes.Items)
            .Concat(Dimensions.Items).Concat(HeightMarks.Items).Concat(Notes.Items)
            .Concat(Rooms.Items);

    /// <summary>Dimension rendering settings. The chain is rendered at the drawing scale; text
    /// uses the configured primary unit and states the secondary one beside it where a
    /// different secondary unit is set.</summary>
    public static DimensionStyle DimensionStyleFor(ProjectSettings settings)
    {
        // Every size is a multiple of the drawing scale. At scale 50, text is 125 high, ticks 100,
        // extension overshoot 75, extension gap 50 and text gap 40.
        return new DimensionStyle(
            PlanStyles.Dimension,
            new ForgeCanvas.Rendering.TextStyle(PlanStyles.Dimension.Color, 2.5 * settings.DrawingScale))
        {
            Format = millimetres => DimensionLabel(Length.FromComputed(millimetres), settings),
            ExtensionGap = settings.DrawingScale,
            ExtensionOvershoot = 1.5 * settings.DrawingScale,
            TickSize = 2 * settings.DrawingScale,
            TextGap = 0.8 * settings.DrawingScale,
        };
    }

    /// <summary>
    /// Formats a length in the display unit and, when a different secondary unit is configured,
    /// appends the secondary reading in parentheses, giving a label of the form "A (B)".
    /// </summary>
    public static string DimensionLabel(Length length, ProjectSettings settings)
    {
        var secondary = settings.SecondaryUnit;
        // An unset secondary unit, or one equal to the display unit, gives a single label, so the
        // same value is never printed twice.
        if (secondary is null || secondary == settings.DisplayUnit) return LengthLabel.Of(length, settings.DisplayUnit);
        return LengthLabel.Of(length, settings.DisplayUnit) + " (" +
               LengthLabel.Of(length, secondary.Value) + ")";
    }

    public void Show(
        PlanVariant plan,
        SheetPresentation sheet,
        Length ceilingHeight,
        ProjectSettings settings,
        ZenriZo.Domain.Estimating.Catalog catalog,
        FixtureCatalog? fixtureCatalog = null)
    {
        // The elevation page is removed first because the plan layers are about to be refilled.
        Elevation.Clear();
        // Walls are rebuilt in their own deferred batch. The returned geometry is kept for
        // resolving dimensions at the end of this method.
        var geometry = Show(plan.Walls, sheet, ceilingHeight);
        using (Scene.DeferChanges())
        {
            Rooms.Clear();
            WallFinishMarks.Clear();
            WorkZones.Clear();
            BathroomZones.Clear();
            BathroomLabels.Clear();
            // Bathroom legend lines are stacked in a column to the right of the plan, built from
            // wall node extents rather than from room geometry.
            if (sheet.ShowBathroomZones)
            {
                // Right edge of the plan plus the thickest wall's half thickness plus 5 scale
                // units. With nodes up to X 6000, a 300 wall and scale 50, that is 6000 + 150 +
                // 250 = 6400. DefaultIfEmpty(0) keeps Max from throwing on an empty graph.
                var notesX = plan.Walls.Nodes.Values.Select(node => (double)node.Position.X).DefaultIfEmpty(0).Max()
                    + (plan.Walls.Walls.Values.Select(wall => wall.Thickness.ToDouble() / 2d).DefaultIfEmpty(0).Max())
                    + 5 * settings.DrawingScale;
                // The column starts 4 scale units below the smallest node Y, and each later line
                // moves notesY further by a fixed step.
                var notesY = plan.Walls.Nodes.Values.Select(node => (double)node.Position.Y).DefaultIfEmpty(0).Min()
                    + 4 * settings.DrawingScale;
                // When no fixture catalog is passed in, the built-in catalog supplies fixture
                // types for the bathroom layout.
                foreach (var bathroom in BathroomLayout.Of(plan, fixtureCatalog ?? FixtureCatalog.BuiltIn(), ceilingHeight))
                {
                    BathroomLabels.Add(new TextItem(
                        new Point(notesX, notesY), RoomPropertiesViewModel.DisplayName(bathroom.Room),
                        new ForgeCanvas.Rendering.TextStyle(SKColors.DarkSlateGray, 2.5 * settings.DrawingScale),
                        vertical: VerticalAnchor.Top)
                    { IsSelectable = false });
                    // Each legend line advances the column by 5 scale units; after the whole
                    // bathroom block a larger 8-unit gap separates rooms.
                    notesY += 5 * settings.DrawingScale;
                    BathroomLabels.Add(new TextItem(
                        new Point(notesX, notesY), ZenriZo.App.Resources.Strings.BathPlanLegend,
                        new ForgeCanvas.Rendering.TextStyle(SKColors.DarkSlateGray, 2.5 * settings.DrawingScale),
                        vertical: VerticalAnchor.Top)
                    { IsSelectable = false });
                    // The slice height line appears only for bathrooms whose configuration sets
                    // ZoneSliceMillimetres.
                    if (bathroom.Room.Bathroom?.ZoneSliceMillimetres is { } sliceMillimetres)
                    {
                        notesY += 5 * settings.DrawingScale;
                        BathroomLabels.Add(new TextItem(
                            new Point(notesX, notesY),
                            string.Format(CultureInfo.CurrentCulture,
                                ZenriZo.App.Resources.Strings.BathZoneSliceLabel, sliceMillimetres),
                            new ForgeCanvas.Rendering.TextStyle(SKColors.DarkSlateGray, 2.5 * settings.DrawingScale),
                            vertical: VerticalAnchor.Top)
                        { IsSelectable = false });
                    }
                    var allZones = bathroom.DisplayZones();
                    // A barrier failure and a review flag only produce a log warning; the zones
                    // are still drawn from whatever DisplayZones returned.
                    if (bathroom.Barriers?.Failure is { } failure)
                    {
                        AppLog.Warning(failure,
                            "Bathroom barrier geometry fallback for room {Room}", bathroom.Room.Id.Value);
                    }
                    else if (bathroom.Barriers?.NeedsReview == true)
                    {
                        AppLog.Warning("Bathroom barrier geometry requires review for room {Room}",
                            bathroom.Room.Id.Value);
                    }
                    if (bathroom.Room.Bathroom is { } configuration)
                    {
                        // Each configured barrier is drawn with its name and its bottom–top height
                        // range in millimetres, in a fixed translucent grey.
                        foreach (var barrier in configuration.Barriers)
                        {
                            BathroomLabels.Add(new SurfaceZoneItem(
                                BathroomBarrierSet.ShapeOf(barrier), [barrier.Name,
                                    $"{barrier.BottomMillimetres:0}–{barrier.TopMillimetres:0} мм"],
                                "#66708090", settings.DrawingScale));
                        }
                    }
                    // Zones sharing a number are merged into one shape. Groups are added from the
                    // highest number down, so zone 0 is added last of all.
                    foreach (var group in allZones.GroupBy(zone => zone.Number).OrderByDescending(group => group.Key))
                    {
                        // The robust overlay union merges overlapping pieces of the same zone
                        // number into one geometry before it is filled and outlined.
                        var shape = NetTopologySuite.Operation.OverlayNG.OverlayNGRobust
                            .Union(group.Select(zone => zone.Shape).ToArray());
                        // Zones 0, 1 and 2 have their own fills; every higher number shares the
                        // last colour.
                        var fill = group.Key switch
                        {
                            0 => "#66F28B82",
                            1 => "#55FFCC66",
                            2 => "#55FFEAAA",
                            _ => "#3382ABF2",
                        };
                        // The height range spans the lowest bottom and the highest top in the
                        // group. Pieces at 0–600 and 0–2250 give "0–2250 мм".
                        var bottom = group.Min(zone => zone.Bottom);
                        var top = group.Max(zone => zone.Top);
                        var vertical = $"{bottom:0}–{top:0} мм";
                        // The fill goes to the zones layer, while outlines and text go to the
                        // labels layer.
                        BathroomZones.Add(new SurfaceZoneItem(shape, [], fill, settings.DrawingScale));
                        notesY += 5 * settings.DrawingScale;
                        var text = string.Format(CultureInfo.CurrentCulture,
                            ZenriZo.App.Resources.Strings.BathZoneLabel, group.Key) + ": " + vertical;
                        // The outline and legend colour follows the same number rule as the fill:
                        // 0, 1, 2, then one shared colour.
                        var color = group.Key switch
                        {
                            0 => SKColors.Firebrick,
                            1 => SKColors.DarkOrange,
                            2 => SKColors.Olive,
                            _ => SKColors.SteelBlue,
                        };
                        // Every ring of the merged shape, including any holes, gets its own closed
                        // dashed outline.
                        foreach (var ring in GeometryDrawing.Rings(shape))
                            BathroomLabels.Add(new PolylineItem(ring.Coordinates.Select(
                                    point => new Point(point.X, point.Y)).ToList(), true,
                                new StrokeStyle(color, LineWeight.PaperMillimetres(0.15),
                                    new[] { 2.0, 1.0 }))
                            { IsSelectable = false });
                        BathroomLabels.Add(new TextItem(
                            new Point(notesX, notesY), text,
                            new ForgeCanvas.Rendering.TextStyle(color, 2.5 * settings.DrawingScale),
                            vertical: VerticalAnchor.Top)
                        { IsSelectable = false });
                    }
                    notesY += 8 * settings.DrawingScale;
                }
            }
            // The floor, work-zone, ceiling and wall-finish blocks below all sit inside this
            // branch, because they reuse detectedRooms. With ShowRooms off, none of them draw,
            // even when their own settings are on.
            if (sheet.ShowRooms)
            {
            // Rooms are detected from the wall graph in the to-be view, whatever view the sheet
            // itself shows.
            var detectedRooms = RoomDetection.Detect(plan.Walls, PlanView.ToBe);
            var labels = new RoomLabels(plan, detectedRooms, ceilingHeight, catalog);
            // One RoomItem is produced per detected outline. An outline without a matching room
            // record still gets an item, with a null room.
            Rooms.AddRange(detectedRooms.Select(outline =>
            {
                var room = RoomDetection.RecordOf(outline, plan.Rooms.Values);
                // A sheet with a finish surface labels rooms by that finish; otherwise rooms are
                // labelled by type.
                var label = sheet.Finishes is { } finish
                    ? labels.ByFinish(outline, room, finish)
                    : labels.ByType(outline, room);
                // The tile layout is computed only on floor-finish sheets and only for rooms whose
                // finish defines a floor layout.
                var floorLayout = sheet.Finishes == FinishSurface.Floor ? room?.Finish.FloorLayout : null;
                // The region with no Zone is the room's main floor region; zoned regions are drawn
                // separately as FloorZoneItems below.
                var floorRegion = floorLayout is null ? null
                    : ZenriZo.Domain.Geometry.FloorFinishLayout.OfRoom(room!, outline, catalog)
                        .FirstOrDefault(region => region.Zone is null);
                var layout = floorRegion is null ? null
                    : ZenriZo.Domain.Geometry.SurfaceLayout.Of(floorRegion.Shape, floorLayout!, room!.Id);
                // The placement point is the interior point of the main floor region. It is
                // computed for any floor-finish sheet with a room record, even without a floor
                // layout.
                var floorPlacement = sheet.Finishes == FinishSurface.Floor && room is not null
                    ? ZenriZo.Domain.Geometry.FloorFinishLayout.OfRoom(room, outline, catalog)
                        .FirstOrDefault(region => region.Zone is null)?.Shape.InteriorPoint
                    : null;
                return new RoomItem(
                    outline, room, RoomPropertiesViewModel.DisplayName(room!), label,
                    settings.DrawingScale, layout,
                    floorPlacement is null ? null : new Vec2(floorPlacement.X, floorPlacement.Y));
            }));
            // Plan tile face is painted before rough marks so both remain readable to trades.
            if (sheet.Finishes == FinishSurface.Floor)
            {
                // Zoned floor regions, the ones skipped for the tile layout above, are drawn one
                // by one into the work-zone layer.
                foreach (var outline in detectedRooms)
                {
                    var room = RoomDetection.RecordOf(outline, plan.Rooms.Values);
                    // Outlines that match no room record have no finish data and are skipped here
                    // and in the blocks below.
                    if (room is null) continue;
                    foreach (var region in ZenriZo.Domain.Geometry.FloorFinishLayout.OfRoom(room, outline, catalog)
                        .Where(region => region.Zone is not null))
                        WorkZones.Add(new FloorZoneItem(region, catalog, settings.DrawingScale));
                }
            }
            if (sheet.ShowWorkZones)
            {
                foreach (var outline in detectedRooms)
                {
                    var room = RoomDetection.RecordOf(outline, plan.Rooms.Values);
                    if (room is null) continue;
                    var rough = RoughLayout.Of(plan, room, outline, ceilingHeight, catalog);
                    // Heating zones, where no furniture may stand, are not drawn. A zone's number is its 1-based position in
                    // the room's own rough zone list, so numbering stays stable when zones are
                    // filtered out.
                    WorkZones.AddRange(rough.Zones
                        .Where(zone => zone.Zone.Kind != WorkZoneKind.Heating)
                        .Select(zone => new WorkZoneItem(zone, room.Rough.Zones.IndexOf(zone.Zone) + 1,
                            settings.DrawingScale)));
                }
            }
            // Ceiling regions are computed only for rooms that define at least one ceiling zone.
            if (sheet.Finishes == FinishSurface.Ceiling)
            {
                foreach (var outline in detectedRooms)
                {
                    var room = RoomDetection.RecordOf(outline, plan.Rooms.Values);
                    if (room is null || room.Finish.CeilingZones.IsEmpty) continue;
                    var layout = ZenriZo.Domain.Geometry.CeilingFinishLayout.OfRoom(
                        plan, room, outline, ceilingHeight, catalog);
                    WorkZones.AddRange(layout.Regions.Select(region => new CeilingZoneItem(
                        region, catalog, settings.DrawingScale, RoomPropertiesViewModel.DisplayName(room))));
                }
            }
            // Each wall face of a room gets a short arrow parallel to the face, set off on the
            // face's side, plus its 1-based number in the order WallFinishLayout returned.
            if (sheet.Finishes == FinishSurface.Walls)
            {
                foreach (var outline in detectedRooms)
                {
                    var room = RoomDetection.RecordOf(outline, plan.Rooms.Values);
                    if (room is null) continue;
                    var faces = WallFinishLayout.OfRoom(plan, room, outline, ceilingHeight, catalog);
                    for (var number = 0; number < faces.Count; number++)
                    {
                        var face = faces[number].Face;
                        // The normal points to the side the face is on: the left normal for a left
                        // face, the opposite for any other side.
                        var direction = (face.End - face.Start).Normalized();
                        var normal = face.Side == WallSide.Left ? direction.LeftNormal() : -direction.LeftNormal();
                        // The arrow's centre sits 4 scale units off the face midpoint. At scale 50
                        // that is 200 units.
                        var anchor = (face.Start + face.End) / 2 + normal * 4 * settings.DrawingScale;
                        // Half the arrow's length; the shaft runs 6 scale units in total, 300 at
                        // scale 50.
                        var tick = direction * 3 * settings.DrawingScale;
                        var start = WallItem.ToPoint(anchor - tick);
                        var end = WallItem.ToPoint(anchor + tick);
                        var markStyle = new StrokeStyle(SKColors.DarkSlateBlue,
                            LineWeight.PaperMillimetres(0.2));
                        WallFinishMarks.Add(new LineItem(start, end, markStyle) { IsSelectable = false });
                        // The two head strokes run from the shaft end 1 unit back along the face
                        // and 1 unit to either side, so the arrow points in the face's direction.
                        WallFinishMarks.Add(new LineItem(end, WallItem.ToPoint(anchor + tick - direction * settings.DrawingScale + normal * settings.DrawingScale), markStyle) { IsSelectable = false });
                        WallFinishMarks.Add(new LineItem(end, WallItem.ToPoint(anchor + tick - direction * settings.DrawingScale - normal * settings.DrawingScale), markStyle) { IsSelectable = false });
                        // The number is moved 2 more units outward, 6 scale units off the face in
                        // total, so it clears the arrow.
                        anchor += normal * 2 * settings.DrawingScale;
                        WallFinishMarks.Add(new TextItem(WallItem.ToPoint(anchor), (number + 1).ToString(System.Globalization.CultureInfo.CurrentCulture),
                            new ForgeCanvas.Rendering.TextStyle(SKColors.DarkSlateBlue, 2.5 * settings.DrawingScale),
                            vertical: VerticalAnchor.Top)
                        { IsSelectable = false });
                    }
                }
            }
            }
        }
        // The style is built once so notes and dimensions share the same text settings.
        var dimensionStyle = DimensionStyleFor(settings);
        var drawingScale = settings.DrawingScale;
        using (Scene.DeferChanges())
        {
            CableRoutes.Clear();
            ServiceRoutes.Clear();
            // Building-service routes are drawn only on plumbing sheets that do not also show
            // furniture.
            if (sheet.Fixtures.Contains(FixtureDiscipline.Plumbing) &&
                !sheet.Fixtures.Contains(FixtureDiscipline.Furniture))
            {
                // Ordering on IsGravity puts pressure routes before gravity routes, while each
                // route keeps its original index for staggering its label.
                foreach (var (route, index) in plan.Services.Routes
                    .Select((route, index) => (route, index))
                    .OrderBy(entry => entry.route.IsGravity))
                {
                    var points = route.ResolvedPoints(plan).Select(point => WallItem.ToPoint(point.PlanPoint)).ToArray();
                    var color = ServiceColor.Of(route.System);
                    // Gravity routes get a heavier 0.45 mm dashed line; the others get a solid 0.3
                    // mm line.
                    var stroke = new StrokeStyle(color, LineWeight.PaperMillimetres(route.IsGravity ? 0.45 : 0.3))
                    {
                        Dashes = route.IsGravity ? new[] { 4.0, 2.0 } : null,
                    };
                    // The route id is stored as the tag, so a hit on the line can be traced back
                    // to its route.
                    ServiceRoutes.Add(new PolylineItem(points, false, stroke) { Tag = route.Id });
                    // Names longer than 24 characters are cut to 24 and marked with an ellipsis.
                    var name = route.Name.Length > 24 ? route.Name[..24] + "…" : route.Name;
                    var label = $"{name} · DN{route.Diameter:0.##} · {route.LengthMetres(plan):0.##} м";
                    var first = route.ResolvedPoints(plan)[0].PlanPoint;
                    // The second point is the first later point more than 1 unit from the start,
                    // so duplicate or near-duplicate points do not give a zero-length direction.
                    var second = route.ResolvedPoints(plan).Skip(1).Select(point => point.PlanPoint)
                        .FirstOrDefault(point => Vec2.Distance(first, point) > 1, first);
                    var direction = (second - first).Normalized();
                    var normal = direction.LeftNormal();
                    // Labels are pushed off the first segment by 3, 6, 9 or 12 scale units,
                    // cycling by original index. Route index 5 gives 5 % 4 + 1 = 2, so 6 units.
                    var anchor = (first + second) / 2 + normal * ((index % 4 + 1) * 3 * drawingScale);
                    ServiceRoutes.Add(new TextItem(WallItem.ToPoint(anchor), label,
                        new ForgeCanvas.Rendering.TextStyle(color, 2.5 * drawingScale),
                        vertical: VerticalAnchor.Top) { IsSelectable = false });
                }
                // Service components are added after all routes and their labels.
                ServiceRoutes.AddRange(plan.Services.Components.Select(component => new ServiceComponentItem(component, drawingScale)));
            }
            if (sheet.ShowsElectrical)
            {
                // All cable routes share one steel-blue stroke; only the lighting links below
                // change its colour and dashes.
                var stroke = new StrokeStyle(SKColors.SteelBlue, LineWeight.PaperMillimetres(0.25));
                foreach (var route in plan.Electrical.Routes.Values)
                {
                    var points = route.ResolvedPoints(plan)
                        .Select(point => WallItem.ToPoint(point.ToVec2())).ToArray();
                    CableRoutes.Add(new PolylineItem(points, false, stroke) { Tag = route.Id });
                    // A label needs both a resolved point and a known circuit. It sits on the
                    // middle point: with 5 points, points[2].
                    if (points.Length > 0 &&
                        plan.Electrical.Circuits.TryGetValue(route.Circuit, out var circuit))
                    {
                        var label = string.Format(CultureInfo.CurrentCulture,
                            "{0} · {1:0.##} м", circuit.Name, route.LengthMetres(plan));
                        CableRoutes.Add(new TextItem(points[points.Length / 2], label,
                            new ForgeCanvas.Rendering.TextStyle(stroke.Color, 2 * drawingScale),
                            vertical: VerticalAnchor.Top) { IsSelectable = false });
                    }
                }
                // Lighting links are drawn as straight dashed purple lines from the source fixture
                // to each target; links whose fixtures no longer exist are skipped.
                foreach (var (source, targets) in plan.Electrical.LightingLinks)
                {
                    if (!plan.Fixtures.TryGetValue(source, out var start)) continue;
                    foreach (var target in targets.Where(plan.Fixtures.ContainsKey))
                        CableRoutes.Add(new LineItem(
                            WallItem.ToPoint(start.Position.ToVec2()),
                            WallItem.ToPoint(plan.Fixtures[target].Position.ToVec2()),
                            stroke with { Color = SKColors.MediumPurple, Dashes = [3, 2] })
                        { IsSelectable = false });
                }
            }
            // Unknown fixture types fall back to the built-in catalog here as well; the same
            // catalog is used for heating, access zones and fixtures below.
            var fixtureTypes = fixtureCatalog ?? FixtureCatalog.BuiltIn();
            HeatingZones.Clear();
            KitchenPaths.Clear();
            // Each enabled kitchen contributes its ergonomic legs, drawn between the fronts of the
            // fixtures and labelled with the leg length in whole millimetres.
            if (sheet.ShowKitchenTriangles)
                foreach (var kitchen in plan.CheckSettings.Kitchens.Where(kitchen => kitchen.Enabled))
                    foreach (var leg in ErgonomicGeometry.Kitchen(
                        plan, kitchen, fixtureCatalog ?? FixtureCatalog.BuiltIn(), ceilingHeight).Legs)
                    {
                        var start = WallItem.ToPoint(leg.From.Front);
                        var end = WallItem.ToPoint(leg.To.Front);
                        var colour = SKColors.SlateBlue;
                        KitchenPaths.Add(new PolylineItem([start, end], false, new StrokeStyle(
                            colour, LineWeight.PaperMillimetres(0.35), [4, 2])) { IsSelectable = false });
                        // The length label is offset 3 scale units to the left of the leg
                        // direction, so it does not sit on the dashed line.
                        var normal = (leg.To.Front - leg.From.Front).Normalized().LeftNormal()
                            * 3 * settings.DrawingScale;
                        KitchenPaths.Add(new TextItem(
                            WallItem.ToPoint((leg.From.Front + leg.To.Front) / 2 + normal),
                            leg.Millimetres.ToString("0", CultureInfo.CurrentCulture),
                            new ForgeCanvas.Rendering.TextStyle(colour, 2.5 * settings.DrawingScale),
                            vertical: VerticalAnchor.Top) { IsSelectable = false });
                    }
            // Only rooms with climate data are calculated. A null calculation yields no zones, and
            // shapes of area 1 or less are skipped.
            if (sheet.ShowHeatingZones)
                foreach (var room in plan.Rooms.Values.Where(room => room.Climate is not null))
                    foreach (var heating in ClimateCalculation.OfRoom(
                        plan, room, ceilingHeight, fixtureTypes)?.FloorHeating
                        ?? Array.Empty<FloorHeatingResult>())
                        if (heating.Shape.Area > 1)
                        HeatingZones.Add(new SurfaceZoneItem(heating.Shape, [heating.Zone.Name,
                            $"{heating.SquareMetres:0.##} м² · {heating.Watts:0.##} Вт"], "#FCEADB",
                            drawingScale));
            ServiceZones.Clear();
            // The base access style is reused with different colours: orange for fixture openings,
            // teal for passages, and the unchanged goldenrod for service zones.
            var accessStyle = new StrokeStyle(SKColors.DarkGoldenrod,
                LineWeight.PaperMillimetres(0.18)) { Dashes = [3, 2] };
            // A fixture whose type is not in the catalog counts as furniture when deciding whether
            // its openings are shown.
            foreach (var fixture in plan.Fixtures.Values.Where(fixture =>
                sheet.Fixtures.Contains(fixtureTypes.Type(fixture.Type)?.Discipline ?? FixtureDiscipline.Furniture)))
                foreach (var opening in fixture.Openings)
                    ServiceZones.Add(new PolylineItem(
                        FurnitureAccessGeometry.Opening(fixture, opening)
                            .Select(WallItem.ToPoint).ToArray(), true,
                        accessStyle with { Color = SKColors.DarkOrange })
                    { IsSelectable = false });
            // Passages appear only when furniture is among the sheet's fixtures. Each gets its
            // corridor outline, its centre line and a name and width label in millimetres.
            if (sheet.Fixtures.Contains(FixtureDiscipline.Furniture))
                foreach (var passage in plan.Passages)
                {
                    ServiceZones.Add(new PolylineItem(
                        FurnitureAccessGeometry.Corridor(passage).Select(WallItem.ToPoint).ToArray(),
                        true, accessStyle with { Color = SKColors.Teal })
                    { IsSelectable = false });
                    ServiceZones.Add(new LineItem(WallItem.ToPoint(passage.Start.ToVec2()),
                        WallItem.ToPoint(passage.End.ToVec2()),
                        accessStyle with { Color = SKColors.Teal }) { IsSelectable = false });
                    ServiceZones.Add(new TextItem(WallItem.ToPoint(
                        (passage.Start.ToVec2() + passage.End.ToVec2()) / 2),
                        (passage.Name.Length > 24 ? passage.Name[..24] + "…" : passage.Name) +
                        " · " + passage.Width.ToString("0.##", CultureInfo.CurrentCulture) + " мм",
                        new ForgeCanvas.Rendering.TextStyle(SKColors.Teal, 3 * drawingScale),
                        vertical: VerticalAnchor.Top) { IsSelectable = false });
                }
            // Service zones are drawn only for fixtures with a positive service depth whose
            // discipline the sheet shows.
            foreach (var fixture in plan.Fixtures.Values.Where(fixture =>
                fixture.ServiceDepth.IsPositive && sheet.Fixtures.Contains(
                    fixtureTypes.Type(fixture.Type)?.Discipline ?? FixtureDiscipline.Furniture)))
                ServiceZones.Add(new PolylineItem(fixture.ServiceZone()
                    .Select(point => WallItem.ToPoint(point)).ToArray(), true, accessStyle)
                { IsSelectable = false });
            Fixtures.Clear();
            // Fixtures of background disciplines are added first and flagged as background. A
            // discipline listed in both sets is treated as foreground.
            Fixtures.AddRange(plan.Fixtures.Values.Select(fixture =>
                    (fixture, type: fixtureTypes.Type(fixture.Type)))
                .Select(entry => (entry.fixture, entry.type,
                    discipline: entry.type?.Discipline ?? FixtureDiscipline.Furniture))
                .Where(entry => sheet.Fixtures.Contains(entry.discipline) ||
                    sheet.BackgroundFixtures.Contains(entry.discipline))
                .OrderBy(entry => sheet.Fixtures.Contains(entry.discipline))
                .Select(entry => new FixtureItem(entry.fixture, entry.type,
                    drawingScale, !sheet.Fixtures.Contains(entry.discipline))));
            Objects.Clear();
            // Objects are filtered by whether their status is visible in the sheet's view.
            Objects.AddRange(plan.Objects.Values
                .Where(item => item.Status.IsVisibleIn(sheet.View))
                .Select(item => new PlanObjectItem(item, drawingScale)));
            HeightMarks.Clear();
            if (sheet.ShowSurveyMarks)
                HeightMarks.AddRange(plan.HeightMarks.Values.Select(mark => new HeightMarkItem(mark, drawingScale)));
            Notes.Clear();
            // Notes become leaders from target to shelf, tagged with the note id and using the
            // dimension text style.
            Notes.AddRange(plan.Notes.Values
                .Where(sheet.ShowsNote)
                .Select(note => new LeaderItem([
                    WallItem.ToPoint(note.Target.ToVec2()),
                    WallItem.ToPoint(note.Shelf.ToVec2()),
                ], note.Text, PlanStyles.Dimension, dimensionStyle.Text, 3 * drawingScale)
                { Tag = note.Id }));
            Dimensions.Clear();
            // Each dimension is resolved against the wall geometry built at the start of Show;
            // dimensions that do not resolve are dropped by OfType.
            Dimensions.AddRange(plan.Dimensions.Values
                .Select(dimension => DimensionGeometry.Resolve(dimension, geometry))
                .OfType<ResolvedDimension>()
                .Select(resolved => new DimensionItem(
                    WallItem.ToPoint(resolved.From), WallItem.ToPoint(resolved.To),
                    resolved.Offset, dimensionStyle)
                { Tag = resolved.Id }));
        }
    }

/// <summary>
/// Rebuilds wall fills, walls and openings for the sheet's view in one deferred batch and returns
/// the geometry, so the caller can resolve dimensions against it.
/// </summary>
private PlanGeometry Show(
        WallGraph graph,
        SheetPresentation sheet,
        Length ceilingHeight)
    {
        var geometry = WallGeometry.Build(graph, sheet.View, ceilingHeight);
        // Only walls in the sheet's view are drawn; the geometry above is built for the same view.
        var records = graph.WallsIn(sheet.View).ToArray();

        // Counts how many of these walls meet at each node. A count of 1 marks a free wall end,
        // which is passed to WallItem for both the start and the end.
        var degree = records.SelectMany(wall => new[] { wall.Start, wall.End })
            .CountBy(node => node).ToDictionary();

        // Junction polygons are filled in the style of their dominant wall.
        var junctionFills = geometry.Junctions.Select(junction => (
            PlanStyles.FillFor(graph.Walls[junction.Dominant], sheet.Emphasised),
            (IReadOnlyList<Vec2>)junction.Outline));
        // Wall solids and junction outlines form one list of (fill style, polygon) pairs.
        var fillShapes = records.SelectMany(wall => geometry.Walls[wall.Id].Solids.Select(
            solid => (PlanStyles.FillFor(wall, sheet.Emphasised), (IReadOnlyList<Vec2>)solid)))
            .Concat(junctionFills);
        using (Scene.DeferChanges())
        {
            Fills.Clear();
            // Grouping by fill style gives one WallFillItem per distinct style, holding all
            // polygons of that style.
            Fills.AddRange(fillShapes
                .GroupBy(entry => entry.Item1)
                .Select(group => new WallFillItem(group.Key, group.Select(entry => entry.Item2))));

            Walls.Clear();
            Walls.AddRange(records.Select(wall => new WallItem(
                wall, geometry.Walls[wall.Id], graph.PathOf(wall.Id),
                degree[wall.Start] == 1, degree[wall.End] == 1,
                PlanStyles.FaceFor(wall, sheet.Emphasised))));

            Openings.Clear();
            Openings.AddRange(geometry.Openings.Values.Select(shape =>
            {
                // Each opening shape is matched back to its opening record and host wall in the
                // graph; the host wall's end positions are passed along with them.
                var opening = graph.Openings[shape.Opening];
                var wall = graph.Walls[opening.Wall];
                return new OpeningItem(
                    opening, shape, wall,
                    WallItem.ToPoint(graph.PositionOf(wall.Start).ToVec2()),
                    WallItem.ToPoint(graph.PositionOf(wall.End).ToVec2()));
            }));
        }
        return geometry;
    }
}
