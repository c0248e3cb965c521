/*
 * Holds one instance of each survey canvas tool and wires each tool's placement event to a method
 * here. Each such method builds the domain element and commits it to the current document through
 * EditPlan or EditWalls, labelled with an undo string. ActiveTool is the shared state: commands
 * and Use set it, null means tapping only selects, and every change re-raises all the
 * Is…ToolActive flags. The chosen thickness and material feed CurrentWallSpec for both drawn walls
 * and dialog rooms. Tool points arrive as Avalonia points and pass through PlanPoint.FromComputed
 * before they are compared or stored.
 */
using Avalonia;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>The survey tab's tools: drawing and placing elements, the choice of wall thickness.</summary>
public sealed partial class SurveyToolsViewModel : ObservableObject
{
    /// <summary>
    /// Source of the current document, the shell dialogs and the selection; nothing here caches
    /// what it returns.
    /// </summary>
    private readonly EditorContext context;
    private readonly WallTool wallTool;
    private readonly OpeningTool windowTool;
    private readonly OpeningTool doorTool;
    private readonly OpeningTool doorwayTool;
    private readonly OpeningTool nicheTool;
    private readonly DimensionTool dimensionTool;
    private readonly PlacePointTool objectTool;
    private readonly PlacePointTool heightMarkTool;
    private readonly TwoPointTool noteTool;

    public SurveyToolsViewModel(EditorContext context)
    {
        this.context = context;

        // The wall tool's error texts are produced here: invalid typed input is formatted into
        // Strings.InvalidInput with the current culture.
        wallTool = new(new DrawingPrompts
        {
            FirstPoint = Strings.PromptWallFirst,
            NextPoint = Strings.PromptWallNext,
        })
        {
            InvalidInputMessage = text => string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, text),
            MissingBasePointMessage = Strings.InputNeedsStartPoint,
        };
        // Every placed segment goes through AddWall, so zero-length segments are dropped there
        // rather than in the tool.
        wallTool.WallPlaced += (_, segment) => AddWall(segment.Start, segment.End);

        // The four opening tools differ only by kind, so their preview width and the opening's
        // stored size both come from DefaultsFor(kind).
        windowTool = OpeningToolFor(OpeningKind.Window);
        doorTool = OpeningToolFor(OpeningKind.Door);
        doorwayTool = OpeningToolFor(OpeningKind.Doorway);
        nicheTool = OpeningToolFor(OpeningKind.Niche);

        // The style is passed as a lambda so it is read from the project settings at each use, not
        // fixed when the view model is built.
        dimensionTool = new(new DimensionPrompts(
            Strings.PromptDimensionFirst, Strings.PromptDimensionSecond, Strings.PromptDimensionPlace),
            () => PlanSceneBuilder.DimensionStyleFor(Document.Project.Settings));
        dimensionTool.DimensionPlaced += (_, placed) =>
            AddDimension(placed.From, placed.To, placed.Offset);

        objectTool = new(Strings.PromptPlaceObject);
        objectTool.Placed += (_, point) => AddObject(SelectedObjectKind.Value, point);
        // The sample object is created at the origin only for its Width and Depth; DrawGhost
        // places the outline at the cursor point instead.
        objectTool.Preview = (canvas, at) =>
            DrawGhost(canvas, at, PlanObject.Create(SelectedObjectKind.Value, PlanPoint.Mm(0, 0)));

        heightMarkTool = new(Strings.PromptHeightMark);
        heightMarkTool.Placed += (_, point) => AddHeightMark(point);
        // The ghost size follows the drawing scale: with a DrawingScale of 50 the size passed is 6
        // × 50 = 300.
        heightMarkTool.Preview = (canvas, at) =>
            PlacePointTool.DrawPointGhost(canvas, at, 6 * Document.Project.Settings.DrawingScale);

        noteTool = new(Strings.PromptNoteTarget, Strings.PromptNoteShelf);
        // Awaiting lets the text dialog finish before the note is committed.
        noteTool.Placed += async (_, points) => await AddNote(points.First, points.Second);

        List<ThicknessOption> thicknesses = [];
        // Each thickness in millimetres gets a centimetre label: 120 gives 120 / 10m = 12 and
        // "12", while 50 gives 5.0, which the "0.#" format prints as "5".
        thicknesses.AddRange(new[] { 50, 80, 100, 120, 150, 200, 250, 300 }.Select(mm =>
            new ThicknessOption(Length.Mm(mm), $"{mm / 10m:0.#} {Strings.UnitCentimetreSymbol}")));
        Thicknesses = thicknesses;

        Materials =
        [
            new(WallMaterial.Block, Strings.MaterialBlock),
            new(WallMaterial.Brick, Strings.MaterialBrick),
            new(WallMaterial.Concrete, Strings.MaterialConcrete),
            new(WallMaterial.Plasterboard, Strings.MaterialPlasterboard),
            new(WallMaterial.Wood, Strings.MaterialWood),
            new(WallMaterial.Glass, Strings.MaterialGlass),
            new(WallMaterial.Other, Strings.MaterialOther),
        ];
        ObjectKinds =
        [
            new(PlanObjectKind.Column, Strings.ObjectColumn),
            new(PlanObjectKind.Beam, Strings.ObjectBeam),
            new(PlanObjectKind.WaterRiser, Strings.ObjectWaterRiser),
            new(PlanObjectKind.SewerRiser, Strings.ObjectSewerRiser),
            new(PlanObjectKind.HeatingRiser, Strings.ObjectHeatingRiser),
            new(PlanObjectKind.GasRiser, Strings.ObjectGasRiser),
            new(PlanObjectKind.VentDuct, Strings.ObjectVentDuct),
            new(PlanObjectKind.ElectricalPanel, Strings.ObjectPanel),
            new(PlanObjectKind.LowVoltagePanel, Strings.ObjectLowVoltagePanel),
            new(PlanObjectKind.FloorOpening, Strings.ObjectFloorOpening),
            new(PlanObjectKind.Stairs, Strings.ObjectStairs),
        ];

        // Index 2 is the 100 mm option. Setting SelectedThickness here also runs
        // OnSelectedThicknessChanged, so the wall tool's preview thickness is set before the tool
        // is first used.
        SelectedThickness = Thicknesses[2];
        SelectedMaterial = Materials[0];
        SelectedObjectKind = ObjectKinds[0];
    }

    /// <summary>Raised when a room has just been added.</summary>
    public event EventHandler? RoomAdded;

    /// <summary>The custom sheet new notes belong to, or <see langword="null"/> for none.</summary>
    public CustomSheetId? ActiveCustomSheet { get; set; }

    public IReadOnlyList<ThicknessOption> Thicknesses { get; }

    public IReadOnlyList<MaterialOption> Materials { get; }

    public IReadOnlyList<Choice<PlanObjectKind>> ObjectKinds { get; }

    [ObservableProperty] public partial ThicknessOption SelectedThickness { get; set; }

    [ObservableProperty] public partial MaterialOption SelectedMaterial { get; set; }

    /// <summary>The component kind the next tap puts down.</summary>
    [ObservableProperty] public partial Choice<PlanObjectKind> SelectedObjectKind { get; set; }

    /// <summary>The tool in use, or <see langword="null"/> when the tap only selects.</summary>
    [ObservableProperty] public partial ICanvasTool? ActiveTool { get; private set; }

    partial void OnSelectedThicknessChanged(ThicknessOption value) =>
        wallTool.PreviewThickness = value.Thickness.ToDouble();

    /// <summary>
    /// The Is…ToolActive flags are computed properties that raise no change notice of their own, so
    /// each one is announced whenever ActiveTool changes.
    /// </summary>
    partial void OnActiveToolChanged(ICanvasTool? value)
    {
        OnPropertyChanged(nameof(IsWallToolActive));
        OnPropertyChanged(nameof(IsSelectToolActive));
        OnPropertyChanged(nameof(IsWindowToolActive));
        OnPropertyChanged(nameof(IsDoorToolActive));
        OnPropertyChanged(nameof(IsDoorwayToolActive));
        OnPropertyChanged(nameof(IsNicheToolActive));
        OnPropertyChanged(nameof(IsDimensionToolActive));
        OnPropertyChanged(nameof(IsObjectToolActive));
        OnPropertyChanged(nameof(IsHeightMarkToolActive));
        OnPropertyChanged(nameof(IsNoteToolActive));
    }

    /// <summary>
    /// These flags compare references against the tools owned here. A tool passed to Use that is
    /// not one of them leaves every flag false, including IsSelectToolActive.
    /// </summary>
    public bool IsWallToolActive => ActiveTool == wallTool;

    /// <summary>Whether the tap selects rather than drawing something new.</summary>
    public bool IsSelectToolActive => ActiveTool is null;
    public bool IsWindowToolActive => ActiveTool == windowTool;
    public bool IsDoorToolActive => ActiveTool == doorTool;
    public bool IsDoorwayToolActive => ActiveTool == doorwayTool;
    public bool IsNicheToolActive => ActiveTool == nicheTool;
    public bool IsDimensionToolActive => ActiveTool == dimensionTool;
    public bool IsObjectToolActive => ActiveTool == objectTool;
    public bool IsHeightMarkToolActive => ActiveTool == heightMarkTool;
    public bool IsNoteToolActive => ActiveTool == noteTool;

    /// <summary>
    /// Read on each access, so edits always go to whatever document the context holds at that
    /// moment.
    /// </summary>
    private ProjectDocument Document => context.Document;

    /// <summary>
    /// Sets any tool directly, without going through the commands below.
    /// </summary>
    public void Use(ICanvasTool tool) => ActiveTool = tool;

    /// <summary>Switches to selecting; when already selecting, asks for the selection to start over.</summary>
    [RelayCommand]
    private void SelectTool()
    {
        // A second press while already selecting does not change ActiveTool; it only raises
        // SelectionRestartRequested.
        if (ActiveTool is null) SelectionRestartRequested?.Invoke(this, EventArgs.Empty);
        else ActiveTool = null;
    }

    /// <summary>Raised when selecting is chosen again while already selecting.</summary>
    public event EventHandler? SelectionRestartRequested;

    /// <summary>
    /// Raised by RestartActiveTool only while a tool is active, so a restart never fires in
    /// selection mode.
    /// </summary>
    public event EventHandler? ToolRestartRequested;

    public void RestartActiveTool()
    {
        if (ActiveTool is not null) ToolRestartRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void DrawWalls() => ActiveTool = wallTool;

    [RelayCommand]
    private void PlaceWindows() => ActiveTool = windowTool;

    [RelayCommand]
    private void PlaceDoors() => ActiveTool = doorTool;

    [RelayCommand]
    private void PlaceDoorways() => ActiveTool = doorwayTool;

    [RelayCommand]
    private void PlaceNiches() => ActiveTool = nicheTool;

    [RelayCommand]
    private void PlaceDimensions() => ActiveTool = dimensionTool;

    [RelayCommand]
    private void PlaceObjects() => ActiveTool = objectTool;

    [RelayCommand]
    private void PlaceHeightMarks() => ActiveTool = heightMarkTool;

    [RelayCommand]
    private void PlaceNotes() => ActiveTool = noteTool;

    /// <summary>Asks for a note's text and puts it between the two tapped points.</summary>
    public async Task AddNote(Avalonia.Point target, Avalonia.Point shelf)
    {
        // A cancelled dialog (null) or blank text adds nothing. Otherwise the text is trimmed
        // before it is stored.
        var text = await context.Shell.AskText(Strings.NoteTitle, Strings.NoteQuestion);
        if (text is null || string.IsNullOrWhiteSpace(text)) return;
        // The note is attached to ActiveCustomSheet, so while that is null the note belongs to no
        // custom sheet.
        var note = new PlanNote(PlanNoteId.New(),
            PlanPoint.FromComputed(new Vec2(target.X, target.Y)),
            PlanPoint.FromComputed(new Vec2(shelf.X, shelf.Y)), text.Trim())
        {
            Sheet = ActiveCustomSheet,
        };
        Document.EditPlan(plan => plan with
        {
            Notes = plan.Notes.Add(note.Id, note),
        }, Strings.UndoAddNote);
    }

    /// <summary>A wall of no length is not put down.</summary>
    public void AddWall(Avalonia.Point start, Avalonia.Point end)
    {
        var from = PlanPoint.FromComputed(new Vec2(start.X, start.Y));
        var to = PlanPoint.FromComputed(new Vec2(end.X, end.Y));
        // The converted plan points are compared, not the raw doubles, so the check matches the
        // points that would be stored.
        if (from == to) return;
        // Endpoints within the project's merge tolerance are handed to the graph to merge; the out
        // value from AddWall is discarded.
        Document.EditWalls(walls => walls.AddWall(from, to, CurrentWallSpec(),
            Document.Project.Settings.MergeTolerance, out _), Strings.UndoAddWall);
    }

    /// <summary>Opens the room dialog and makes the contour it answers for.</summary>
    [RelayCommand]
    private async Task AddRoom()
    {
        var request = await context.Shell.AskRoom();
        if (request is null) return;
        var walls = Document.Walls;
        // A new room goes at the origin when there are no walls. Otherwise it goes 1000 mm to the
        // right of the rightmost node, at the lowest Y of any node. For example, nodes with X up
        // to 5000 and a minimum Y of 200 give (6000, 200).
        var placed = walls.Nodes.Count == 0
            ? PlanPoint.Mm(0, 0)
            : PlanPoint.Mm(walls.Nodes.Values.Max(node => node.Position.X) + 1000,
                walls.Nodes.Values.Min(node => node.Position.Y));
        var contour = request.ContourFrom(placed);
        // A null contour ends the command with no edit and no RoomAdded event.
        if (contour is null) return;
        Document.EditWalls(graph => graph.AddRoom(contour, CurrentWallSpec(),
            Document.Project.Settings.MergeTolerance), Strings.UndoRoom);
        // Raised only after the walls have been edited.
        RoomAdded?.Invoke(this, EventArgs.Empty);
    }

    public void AddOpening(WallId wall, Length centerOffset, OpeningKind kind)
    {
        var defaults = DefaultsFor(kind);
        var opening = new Opening(OpeningId.New(), wall, kind, centerOffset,
            defaults.Width, defaults.Height, defaults.Sill, ElementStatus.Existing);
        // An opening that would start before the wall's start or end past its length is dropped
        // silently, with no edit and no undo entry.
        if (opening.Start < Length.Zero || opening.End > Document.Walls.LengthOf(wall)) return;
        Document.EditWalls(graph => graph.AddOpening(opening), Strings.UndoAddOpening);
    }

    public void AddDimension(Avalonia.Point from, Avalonia.Point to, double offset)
    {
        var start = PlanPoint.FromComputed(new Vec2(from.X, from.Y));
        var end = PlanPoint.FromComputed(new Vec2(to.X, to.Y));
        if (start == end) return;
        // The offset from the tool is converted from its computed double.
        var dimension = new FreeDimension(DimensionId.New(), start, end, Length.FromComputed(offset));
        Document.EditPlan(plan => plan with
        {
            Dimensions = plan.Dimensions.Add(dimension.Id, dimension),
        }, Strings.UndoDimension);
    }

    /// <summary>Measures the selected walls, or every wall when none is selected, on each wall's shorter side.</summary>
    [RelayCommand]
    private void AddWallDimensions()
    {
        var selected = context.SelectedTags<WallId>().ToArray();
        // When nothing is selected, every wall in the graph is a candidate.
        var walls = selected.Length > 0 ? selected : Document.Walls.Walls.Keys.ToArray();
        // Geometry is built for the ToBe view at the current floor's ceiling height. Selected ids
        // missing from geometry.Walls are skipped below.
        var geometry = WallGeometry.Build(Document.Walls, PlanView.ToBe,
            Document.Project.Floor(Document.Floor).CeilingHeight);
        // The offset scales with the drawing: DrawingScale 50 gives Length.Mm(400).
        var offset = Length.Mm(8 * Document.Project.Settings.DrawingScale);
        // Existing (wall, side) pairs are collected so that running the command again adds only
        // the faces still unmeasured.
        var existing = Document.Plan.Dimensions.Values.OfType<WallDimension>()
            .Select(dimension => (dimension.Wall, dimension.Side)).ToHashSet();
        // The shorter face wins, and a tie goes to Right. For example, Right 3000 against Left
        // 3200 picks Right.
        var added = walls.Where(geometry.Walls.ContainsKey)
            .Select(wall => (wall, side: geometry.Walls[wall].Right.Length <= geometry.Walls[wall].Left.Length
                ? WallSide.Right : WallSide.Left))
            .Where(face => !existing.Contains(face))
            .Select(face => new WallDimension(DimensionId.New(), face.wall, face.side, offset))
            .ToArray();
        // When nothing new is found, no edit is made, so no empty undo step is recorded.
        if (added.Length == 0) return;
        Document.EditPlan(plan => plan with
        {
            Dimensions = plan.Dimensions.AddRange(added.Select(d => KeyValuePair.Create(d.Id, (PlanDimension)d))),
        }, Strings.UndoAutoDimensions);
    }

    public void AddObject(PlanObjectKind kind, Avalonia.Point at)
    {
        // PlanObject.Create fills in the object's size from its kind; only the position comes from
        // the tap.
        var item = PlanObject.Create(kind, PlanPoint.FromComputed(new Vec2(at.X, at.Y)));
        Document.EditPlan(plan => plan with
        {
            Objects = plan.Objects.Add(item.Id, item),
        }, Strings.UndoAddObject);
    }

    public void AddHeightMark(Avalonia.Point at)
    {
        // Only the position is taken from the tap; the two trailing values are left null.
        var mark = new HeightMark(HeightMarkId.New(), PlanPoint.FromComputed(new Vec2(at.X, at.Y)), null, null);
        Document.EditPlan(plan => plan with
        {
            HeightMarks = plan.HeightMarks.Add(mark.Id, mark),
        }, Strings.UndoAddHeightMark);
    }

    /// <summary>The object's outline at the cursor: what is put down, not the point's mark.</summary>
    private static void DrawGhost(RenderContext context, Avalonia.Point at, PlanObject sample)
    {
        // The footprint is built with rotation 0, and its corners are narrowed to float for
        // SkiaSharp.
        var corners = Footprint.Corners(new Vec2(at.X, at.Y), sample.Width.ToDouble(), sample.Depth.ToDouble(), 0);
        // The SKPath wraps a native object, and the using statement disposes it after the draw
        // call.
        using var outline = new SkiaSharp.SKPath();
        outline.AddPoly([.. corners.Select(corner => new SkiaSharp.SKPoint((float)corner.X, (float)corner.Y))],
            close: true);
        // The outline is stroked with the Preview overlay paint, not filled.
        context.Canvas.DrawPath(outline, context.Stroke(OverlayPainter.Preview));
    }

    /// <summary>
    /// Walls drawn and rooms added here are always centre-aligned; only the thickness and material
    /// come from the user's choices.
    /// </summary>
    private WallSpec CurrentWallSpec() => new(SelectedThickness.Thickness, WallAlignment.Center, SelectedMaterial.Material);

    private OpeningTool OpeningToolFor(OpeningKind kind)
    {
        // The width is a lambda, so the tool asks DefaultsFor each time it needs the width.
        var tool = new OpeningTool(kind, () => DefaultsFor(kind).Width, Strings.PromptOpening);
        tool.OpeningPlaced += (_, placed) => AddOpening(placed.Wall, placed.Offset, placed.Kind);
        return tool;
    }

    /// <summary>The size a kind of opening is drawn and measured at, by its nature.</summary>
    public static OpeningDefaults DefaultsFor(OpeningKind kind) => kind switch
    {
        OpeningKind.Window => new(Length.Mm(1200), Length.Mm(1500), Length.Mm(850)),
        OpeningKind.Door => new(Length.Mm(800), Length.Mm(2100), Length.Zero),
        OpeningKind.Niche => new(Length.Mm(600), Length.Mm(1500), Length.Mm(600)),
        _ => new(Length.Mm(900), Length.Mm(2100), Length.Zero),
    };
}
