/*
 * Turns canvas tool gestures and shell dialogs into undoable edits of the current project
 * document, for walls, openings, rooms, dimensions, plan objects, height marks and notes. The
 * constructor builds each tool and wires its placement event to a public Add method. Each Add
 * method converts canvas points to plan points and calls Document.EditWalls or Document.EditPlan
 * with an undo label. The selected thickness and material feed CurrentWallSpec, which new walls
 * and rooms use. ActiveTool holds the current tool, and null means the selection tool.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ForgeCanvas.Tools;
using ForgeCanvas.Scene;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Vec2 = ZenriZo.Domain.Geometry.Vec2;

namespace ZenriZo.App.ViewModels;

public sealed partial class SurveyToolsViewModel : ObservableObject
{
    private readonly EditorContext context;
    /// <summary>
    /// Each tool field below is built once in the constructor, and its placement event forwards to
    /// one of the Add methods, so placing something on the canvas becomes a document edit.
    /// </summary>
    private readonly WallTool wallTool;
    private readonly OpeningTool windowTool;
    private readonly OpeningTool doorTool;
    private readonly OpeningTool doorwayTool;
    private readonly OpeningTool nicheTool;
    private readonly DimensionTool dimensionTool;
    private readonly PlacePointTool objectTool;
    private readonly PlacePointTool heightMarkTool;
    private readonly TwoPointTool noteTool;

    [ObservableProperty]
    private ThicknessOption selectedThickness;

    [ObservableProperty]
    private MaterialOption selectedMaterial;

    [ObservableProperty]
    private Choice<PlanObjectKind>? selectedObjectKind;

    [ObservableProperty]
    public partial ICanvasTool? ActiveTool { get; private set; }

    public SurveyToolsViewModel(EditorContext context)
    {
        this.context = context;
        var drawingPrompts = new DrawingPrompts();
        drawingPrompts.FirstPoint = Strings.PromptWallFirst;
        drawingPrompts.NextPoint = Strings.PromptWallNext;
        wallTool = new WallTool(drawingPrompts)
        {
            InvalidInputMessage = text => string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text),
            MissingBasePointMessage = Strings.InputNeedsStartPoint,
        };
        // A wall segment from the tool becomes a wall using whatever thickness and material are
        // selected when it is placed.
        wallTool.WallPlaced += (_, segment) => AddWall(segment.start, segment.end);
        windowTool = OpeningToolFor(OpeningKind.Window);
        doorTool = OpeningToolFor(OpeningKind.Door);
        doorwayTool = OpeningToolFor(OpeningKind.Doorway);
        nicheTool = OpeningToolFor(OpeningKind.Niche);
        // The style lambda runs on each call, so the dimension preview follows the project
        // settings as they are now.
        dimensionTool = new DimensionTool(
            new DimensionPrompts(Strings.PromptDimensionFirst, Strings.PromptDimensionSecond, Strings.PromptDimensionPlace),
            () => PlanSceneBuilder.DimensionStyleFor(Document.Project.Settings));
        dimensionTool.DimensionPlaced += (_, placed) => AddDimension(placed.start, placed.end, placed.offset);
        objectTool = new PlacePointTool(Strings.PromptPlaceObject);
        // The object kind is read when the point is placed, so changing SelectedObjectKind also
        // changes the kind of every later placement.
        objectTool.Placed += (_, point) => AddObject(SelectedObjectKind!.Value, point);
        heightMarkTool = new PlacePointTool(Strings.PromptHeightMark);
        heightMarkTool.Placed += (_, point) => AddHeightMark(point);
        noteTool = new TwoPointTool(Strings.PromptNoteTarget, Strings.PromptNoteShelf);
        // The note tool only supplies two points, and AddNote still asks the user for the text
        // before anything is added.
        noteTool.Placed += async (_, points) => await AddNote(points.target, points.shelf);
        var thicknesses = new List<ThicknessOption>();
        // Labels show millimetres divided by ten with at most one decimal, so 120 becomes "12 см"
        // and 50 becomes "5 см".
        thicknesses.AddRange(new[] { 50, 80, 100, 120, 150, 200, 250, 300 }
            .Select(mm => new ThicknessOption(Length.Mm(mm), $"{(decimal)mm / 10:0.#} см")));
        Thicknesses = new ChoiceList<ThicknessOption>(thicknesses);
        Materials = new SelectionChoices<MaterialOption>(new MaterialOption?[]
            {
                new(WallMaterial.Block, Strings.MaterialBlock),
                new(WallMaterial.Brick, Strings.MaterialBrick),
                new(WallMaterial.Concrete, Strings.MaterialConcrete),
                new(WallMaterial.Plasterboard, Strings.MaterialPlasterboard),
                new(WallMaterial.Wood, Strings.MaterialWood),
                new(WallMaterial.Glass, Strings.MaterialGlass),
                new(WallMaterial.Other, Strings.MaterialOther),
            });
        ObjectKinds = new SelectionChoices<Choice<PlanObjectKind>>(new Choice<PlanObjectKind>?[]
            {
                new(PlanObjectKind.Column, Strings.ObjectColumn),
                new(PlanObjectKind.Beam, Strings.ObjectBeam),
                new(PlanObjectKind.WaterRiser, Strings.ObjectWaterRiser),
                new(PlanObjectKind.SewerRiser, Strings.ObjectSewerRiser),
                new(PlanObjectKind.HeatingRiser, Strings.ObjectHeatingRiser),
                new(PlanObjectKind.GasRiser, Strings.ObjectGasRiser),
                new(PlanObjectKind.VentDuct, Strings.ObjectVentDuct),
                new(PlanObjectKind.Panel, Strings.ObjectPanel),
                new(PlanObjectKind.FloorOpening, Strings.ObjectFloorOpening),
                new(PlanObjectKind.Stairs, Strings.ObjectStairs),
            });
        // Index 2 is the 100 mm option. These assignments come after wallTool exists because
        // OnSelectedThicknessChanged writes to it.
        SelectedThickness = Thicknesses[2];
        SelectedMaterial = Materials[0];
        SelectedObjectKind = ObjectKinds[0];
    }

    public IReadOnlyList<ThicknessOption> Thicknesses { get; }
    public IReadOnlyList<MaterialOption> Materials { get; }
    public IReadOnlyList<Choice<PlanObjectKind>> ObjectKinds { get; }
    public event EventHandler? RoomAdded;
    public event EventHandler? SelectionRestartRequested;

    /// <summary>
    /// Keeps the wall preview width in step with the thickness that new walls will get.
    /// </summary>
    partial void OnSelectedThicknessChanged(ThicknessOption value) => wallTool.PreviewThickness = value.Thickness.ToDouble();
    partial void OnActiveToolChanged(ICanvasTool? value)
    {
        // These two properties are computed from ActiveTool, so bindings must be told when it
        // changes.
        OnPropertyChanged(nameof(IsWallToolActive));
        OnPropertyChanged(nameof(IsSelectToolActive));
    }

    public bool IsWallToolActive => ReferenceEquals(ActiveTool, wallTool);
    public bool IsSelectToolActive => ActiveTool is null;
    private ProjectDocument Document => context.Document;

    /// <summary>
    /// Doorway and any other kind not listed take the last arm, and Door shares that arm's second
    /// value.
    /// </summary>
    public static OpeningDefaults DefaultsFor(OpeningKind kind) => kind switch
    {
        OpeningKind.Window => new(Length.Mm(1200), Length.Mm(1500), Length.Mm(850)),
        OpeningKind.Door => new(Length.Mm(800), Length.Mm(2100), Length.Zero),
        OpeningKind.Niche => new(Length.Mm(600), Length.Mm(1500), Length.Mm(600)),
        _ => new(Length.Mm(900), Length.Mm(2100), Length.Zero),
    };

    /// <summary>
    /// Accepts any tool, including one not created here. IsWallToolActive compares by reference, so
    /// it only reports true for this instance's wallTool.
    /// </summary>
    public void Use(ICanvasTool tool) => ActiveTool = tool;

    [RelayCommand]
    private void SelectTool()
    {
        // Choosing the selection tool while it is already active asks listeners to restart
        // selection instead of doing nothing.
        if (ActiveTool is null)
        {
            SelectionRestartRequested?.Invoke(this, EventArgs.Empty);
            return;
        }

        ActiveTool = null;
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

    public CustomSheetId? ActiveCustomSheet { get; set; }

    public async Task AddNote(Point target, Point shelf)
    {
        var text = await context.Shell.AskText(Strings.NoteTitle, Strings.NoteQuestion);
        // A cancelled dialog or text that is only whitespace adds no note. Otherwise the text is
        // stored trimmed.
        if (text is null || string.IsNullOrWhiteSpace(text))
            return;
        var note = new PlanNote(PlanNoteId.New(), PlanPoint.FromComputed(new Vec2(target.X, target.Y)),
            PlanPoint.FromComputed(new Vec2(shelf.X, shelf.Y)), text.Trim())
        {
            // Ties the note to the active custom sheet, or to none when ActiveCustomSheet is null.
            Sheet = ActiveCustomSheet,
        };
        Document.EditPlan(plan => plan with { Notes = plan.Notes.Add(note.Id, note) }, Strings.UndoAddNote);
    }

    public void AddWall(Point start, Point end)
    {
        var from = PlanPoint.FromComputed(new Vec2(start.X, start.Y));
        var to = PlanPoint.FromComputed(new Vec2(end.X, end.Y));
        // Points that are equal after conversion would give a zero-length wall, so nothing is
        // added. The merge tolerance from settings is passed on, and the add result is discarded.
        if (from != to)
            Document.EditWalls(walls => walls.AddWall(from, to, CurrentWallSpec(), Document.Project.Settings.MergeTolerance, out _), Strings.UndoAddWall);
    }

    [RelayCommand]
    private async Task AddRoom()
    {
        var request = await context.Shell.AskRoom();
        if (request is null)
            return;
        var walls = Document.Walls;
        // A new room is placed clear of the existing walls: 1000 mm right of the largest node X,
        // at the smallest node Y. For example, nodes with X up to 5000 and Y from 200 give an
        // anchor of (6000, 200). An empty plan starts at the origin.
        var anchor = walls.Nodes.Count == 0
            ? PlanPoint.Mm(0, 0)
            : PlanPoint.Mm(walls.Nodes.Values.Max(node => node.Position.X) + 1000m, walls.Nodes.Values.Min(node => node.Position.Y));
        var contour = request.ContourFrom(anchor);
        // ContourFrom can return null, and then the room is dropped without an edit or a RoomAdded
        // event.
        if (contour is null)
            return;
        Document.EditWalls(graph => graph.AddRoom(
            contour,
            CurrentWallSpec(),
            Document.Project.Settings.MergeTolerance), Strings.UndoRoom);
        // Raised only after the edit, so listeners see the room in the document.
        RoomAdded?.Invoke(this, EventArgs.Empty);
    }

    public void AddOpening(WallId wall, Length centerOffset, OpeningKind kind)
    {
        // Size and sill come only from DefaultsFor. The tool supplies just the wall, centre offset
        // and kind.
        var defaults = DefaultsFor(kind);
        var opening = new Opening(
            OpeningId.New(),
            wall,
            kind,
            centerOffset,
            defaults.Width,
            defaults.Height,
            defaults.Sill,
            ElementStatus.New,
            false,
            false,
            Length.Mm(100),
            false);
        // Проём должен целиком помещаться в стену.
        if (opening.Start >= Length.Zero && opening.End <= Document.Walls.LengthOf(wall))
            Document.EditWalls(graph => graph.AddOpening(opening), Strings.UndoAddOpening);
    }

    public void AddDimension(Point from, Point to, double offset)
    {
        var a = PlanPoint.FromComputed(new Vec2(from.X, from.Y));
        var b = PlanPoint.FromComputed(new Vec2(to.X, to.Y));
        // A dimension with coincident ends would measure nothing, so it is skipped.
        if (a == b)
            return;
        var dimension = new FreeDimension(DimensionId.New(), a, b, Length.FromComputed(offset));
        Document.EditPlan(plan => plan with { Dimensions = plan.Dimensions.Add(dimension.Id, dimension) }, Strings.UndoDimension);
    }

    [RelayCommand]
    private void AddWallDimensions()
    {
        // Uses the walls selected on the canvas, or every wall in the graph when none are
        // selected.
        var tagged = context.SelectedTags<WallId>().ToArray();
        var chosen = tagged.Length > 0 ? tagged : Document.Walls.Walls.Keys.ToArray();
        // Face geometry is built for the reflected ceiling view at the current floor's ceiling
        // height. Walls missing from the result are skipped below.
        var geometry = WallGeometry.Build(Document.Walls, Domain.Model.PlanView.ReflectedCeiling,
            Document.Project.Floor(Document.Floor).CeilingHeight);
        // Offset grows with the drawing scale: a scale of 50 gives 8 × 50 = 400 mm.
        var offset = Length.Mm(8 * Document.Project.Settings.DrawingScale);
        var existing = Document.Plan.Dimensions.Values.OfType<WallDimension>()
            .Select(d => (d.Wall, d.Side)).ToHashSet();
        // Each wall is dimensioned on its shorter face, and the right face wins a tie. A wall
        // already holding a dimension on that side is skipped, so running the command twice adds
        // nothing new.
        var added = chosen.Where(geometry.Walls.ContainsKey)
            .Select(wall => (wall, side: geometry.Walls[wall].Right.Length <= geometry.Walls[wall].Left.Length
                ? WallSide.Right : WallSide.Left))
            .Where(face => !existing.Contains(face))
            .Select(face => new WallDimension(DimensionId.New(), face.wall, face.side, offset))
            .ToArray();
        // All new dimensions go in one edit, so a single undo removes them. When none are new, no
        // undo step is recorded.
        if (added.Length > 0)
            Document.EditPlan(plan => plan with { Dimensions = plan.Dimensions.AddRange(added.Select(d => new KeyValuePair<DimensionId, PlanDimension>(d.Id, d))) }, Strings.UndoAutoDimensions);
    }

    public void AddObject(PlanObjectKind kind, Point at)
    {
        var item = PlanObject.Create(kind, PlanPoint.FromComputed(new Vec2(at.X, at.Y)));
        Document.EditPlan(plan => plan with { Objects = plan.Objects.Add(item.Id, item) }, Strings.UndoAddObject);
    }

    public void AddHeightMark(Point at)
    {
        var mark = new HeightMark(HeightMarkId.New(), PlanPoint.FromComputed(new Vec2(at.X, at.Y)), null, null);
        Document.EditPlan(plan => plan with { HeightMarks = plan.HeightMarks.Add(mark.Id, mark) }, Strings.UndoAddHeightMark);
    }

    /// <summary>
    /// Every wall created here is centre-aligned with status New. Only the thickness and material
    /// come from the user's choices.
    /// </summary>
    private WallSpec CurrentWallSpec() => new(SelectedThickness.Thickness, WallAlignment.Center, SelectedMaterial.Material, ElementStatus.New, null);

    private OpeningTool OpeningToolFor(OpeningKind kind)
    {
        // The width for the tool's preview is taken from DefaultsFor on each call, so it matches
        // the width AddOpening will use.
        var tool = new OpeningTool(kind, () => DefaultsFor(kind).Width, Strings.PromptOpening);
        tool.OpeningPlaced += (_, placed) => AddOpening(placed.wall, placed.offset, placed.kind);
        return tool;
    }
}
