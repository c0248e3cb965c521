/*
 * Turns canvas edits (group moves, grip drags and deletions) into changes to the document's plan.
 * Each drag goes through DragPlan. On a preview it applies a pure plan-to-plan change to the
 * stored plan and hands the reconciled result to the preview callback. On a commit it records that
 * same change once through document.EditPlan and redisplays the stored plan; any other phase just
 * redisplays. The static helpers each replace one collection of the plan and skip ids the plan no
 * longer holds, so they can be nested into a single change. Deletion skips the preview path and
 * edits the plan in one step.
 */
using System.Collections.Immutable;
using ZenriZo.App.Documents;
using ZenriZo.App.Sheets;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ForgeCanvas.Editing;
using ForgeCanvas.Scene;
using CanvasPoint = Avalonia.Point;
using CanvasVector = Avalonia.Vector;

namespace ZenriZo.App.Editing;

/// <summary>Applies the plan tool's drags and deletions to the current plan. Every drag
/// previews in place and commits once, so a drag is a single undo step. UI-free: the window
/// supplies the preview and the refresh.</summary>
public sealed class PlanEditHandler : ICanvasEditHandler
{
    /// <summary>
    /// The only place edits are stored. Previews never write to it, and each commit or deletion
    /// goes through its EditPlan.
    /// </summary>
    private readonly ProjectDocument document;
    /// <summary>
    /// Receives a temporary plan built for the current drag frame; nothing passed here is stored.
    /// </summary>
    private readonly Action<PlanVariant> showPreview;
    /// <summary>
    /// Called after a commit or a cancelled drag so the canvas shows the stored plan instead of the
    /// last preview.
    /// </summary>
    private readonly Action showCurrent;
    /// <summary>
    /// Supplies the description strings (Move, MoveCorner, Delete) passed with each logged or
    /// committed edit.
    /// </summary>
    private readonly PlanEditTexts texts;

    public PlanEditHandler(
        ProjectDocument document,
        Action<PlanVariant> showPreview,
        Action showCurrent,
        PlanEditTexts texts)
    {
        this.document = document;
        this.showPreview = showPreview;
        this.showCurrent = showCurrent;
        this.texts = texts;
    }

    public void MoveItems(
        IReadOnlyCollection<CanvasItem> items,
        CanvasVector offset,
        EditPhase phase)
    {
        // Distinct matters when two selected walls share a corner: without it, a shared node moved
        // by an offset of (100, 0) would be applied twice and end up 200 away.
        var nodes = WallsOf(items).SelectMany(wall => new[] { wall.Start, wall.End }).Distinct().ToArray();
        // Openings are kept as items, not ids, because Slide and CentreOf need the item to look up
        // the opening.
        var openings = items.OfType<OpeningItem>().ToArray();
        // Only dimension items are considered here, and only free dimensions actually move; wall
        // dimensions stay anchored to their walls.
        var dimensions = items.OfType<DimensionItem>().Select(item => item.Tag).OfType<DimensionId>().ToArray();
        var objects = items.OfType<PlanObjectItem>().Select(item => item.Object.Id).ToArray();
        var fixtures = items.OfType<FixtureItem>().Select(item => item.Fixture.Id).ToArray();
        var marks = items.OfType<HeightMarkItem>().Select(item => item.Mark.Id).ToArray();
        // Notes, cable routes and service elements are picked out by tag alone, whatever the item
        // type.
        var notes = items.Select(item => item.Tag).OfType<PlanNoteId>().ToArray();
        var routes = items.Select(item => item.Tag).OfType<CableRouteId>().ToArray();
        var serviceRoutes = items.Select(item => item.Tag).OfType<ServiceRouteId>().ToArray();
        var serviceComponents = items.Select(item => item.Tag).OfType<ServiceComponentId>().ToArray();
        // The nested helpers each touch a different collection, and each skips missing ids, so a
        // stale selection leaves the plan unchanged instead of failing. Walls and rooms are then
        // set from the input plan, not the nested result.
        DragPlan(phase, texts.Move, plan => MoveFixtures(MoveNotes(MoveMarks(MoveObjects(
            MoveFreeDimensions(
                MoveServices(MoveRoutes(plan, routes, offset), serviceRoutes, serviceComponents, offset),
                dimensions,
                offset), objects, offset), marks, offset), notes, offset), fixtures, offset) with
        {
            Walls = nodes.Length == 0
                ? openings.Aggregate(plan.Walls, (current, item) => Slide(current, item, CentreOf(current, item) + offset))
                : nodes.Aggregate(plan.Walls, (current, node) =>
                {
                    // Each selected node is moved to its own position plus the offset; the graph
                    // is threaded through so every node moves in the same resulting graph.
                    var position = current.PositionOf(node);
                    return current.MoveNode(
                        node,
                        PlanPoint.FromComputed(new((double)position.X + offset.X, (double)position.Y + offset.Y)));
                }),
            Rooms = MoveRoomSeeds(plan, nodes, offset)
        });
    }

    /// <summary>
    /// Grip ids mean different things for each item kind. A route grip is a point index. A fixture
    /// grip is 0 for position and anything else for rotation. A note grip is 0 for the target and
    /// anything else for the shelf. A wall grip is 0 for the start, 1 for the end, 3 for the bulge,
    /// and anything else moves the whole wall.
    /// </summary>
    public void MoveGrip(
        CanvasItem item,
        Grip grip,
        CanvasPoint position,
        EditPhase phase)
    {
        // Service route grips index the route's resolved points. Dragging the first point drops
        // the Start attachment and dragging the last drops End, so a four-point route dragged at
        // grip 3 keeps Start and loses End.
        if (item.Tag is ServiceRouteId serviceId)
        {
            DragPlan(phase, texts.Move, plan =>
            {
                // Service routes are a positional list, so the route is found by id and replaced
                // at its index.
                var index = Array.FindIndex(plan.Services.Routes.ToArray(), route => route.Id == serviceId);
                if (index < 0)
                    return plan;
                var route = plan.Services.Routes[index];
                var existing = route.ResolvedPoints(plan);
                // A grip index outside the resolved points leaves the plan unchanged.
                if (grip.Id < 0 || grip.Id >= existing.Length)
                    return plan;
                // Coordinates are rounded with Length.Round, unlike most other drags here, which
                // go through FromComputed.
                var replacement = existing[grip.Id] with
                {
                    X = Length.Round(position.X),
                    Y = Length.Round(position.Y)
                };
                var updated = route with
                {
                    Points = existing.SetItem(grip.Id, replacement),
                    Start = grip.Id == 0 ? null : route.Start,
                    End = grip.Id == existing.Length - 1 ? null : route.End
                };
                // If the edited route fails its own validity check the plan is returned unchanged,
                // so the preview simply stops following the cursor.
                return !updated.IsValid
                    ? plan
                    : plan with { Services = plan.Services with { Routes = plan.Services.Routes.SetItem(index, updated) } };
            });
            return;
        }
        if (item.Tag is ServiceComponentId componentId)
        {
            // The cursor is turned into an offset from the component position held by the canvas
            // item and routed through MoveServices, reusing its rounding and validity check.
            DragPlan(phase, texts.Move, plan => MoveServices(
                plan,
                [],
                [componentId],
                position - new CanvasPoint(
                    (double)((ServiceComponentItem)item).Component.Position.X,
                    (double)((ServiceComponentItem)item).Component.Position.Y)));
            return;
        }
        if (item.Tag is CableRouteId routeId)
        {
            DragPlan(
                phase,
                texts.Move,
                plan =>
                {
                    // Cable routes are keyed by id. The grip is bounds-checked against the stored
                    // points before the resolved points are edited.
                    if (!plan.Electrical.Routes.TryGetValue(routeId, out var route) ||
                        grip.Id < 0 ||
                        grip.Id >= route.Points.Length)
                        return plan;
                    // The first point drops the start fixture and panel, and the last drops the
                    // end fixture. Both elevations are resolved and stored so the route keeps its
                    // heights once detached.
                    var updated = route with
                    {
                        Points = route.ResolvedPoints(plan).SetItem(
                            grip.Id,
                            PlanPoint.FromComputed(new(position.X, position.Y))),
                        StartFixture = grip.Id == 0 ? null : route.StartFixture,
                        StartElevation = route.ResolvedStartElevation(plan),
                        StartPanel = grip.Id == 0 ? null : route.StartPanel,
                        EndFixture = grip.Id == route.Points.Length - 1 ? null : route.EndFixture,
                        EndElevation = route.ResolvedEndElevation(plan)
                    };
                    return plan with
                    {
                        Electrical = plan.Electrical with { Routes = plan.Electrical.Routes.SetItem(routeId, updated) }
                    };
                });
            return;
        }
        if (item is PlanObjectItem planObject)
        {
            var id = planObject.Object.Id;
            // Objects have one grip, so the grip id is ignored and the object's position is set to
            // the cursor.
            DragPlan(phase, texts.Move, plan => plan.Objects.TryGetValue(id, out var current)
                ? plan with
                {
                    Objects = plan.Objects.SetItem(
                        id,
                        current with
                        {
                            Position = PlanPoint.FromComputed(new(position.X, position.Y))
                        })
                }
                : plan);
            return;
        }

        if (item is FixtureItem fixtureItem)
        {
            var id = fixtureItem.Fixture.Id;
            // Rotation and position are both computed once from the cursor, outside the change, so
            // each preview frame and the commit use the same values.
            var rotation = fixtureItem.RotationTowards(position);
            var moved = PlanPoint.FromComputed(new(position.X, position.Y));
            DragPlan(phase, texts.Move, plan => plan.Fixtures.TryGetValue(id, out var current)
                ? plan with
                {
                    Fixtures = plan.Fixtures.SetItem(
                        id,
                        grip.Id == FixtureItem.MoveGrip
                            ? current with { Position = moved }
                            : current with { Rotation = rotation })
                }
                : plan);
            return;
        }

        if (item is LeaderItem && item.Tag is PlanNoteId note)
        {
            var moved = PlanPoint.FromComputed(new(position.X, position.Y));
            // Grip 0 moves the note's target and any other grip moves its shelf, each to the
            // cursor.
            DragPlan(phase, texts.Move, plan => plan.Notes.TryGetValue(note, out var current)
                ? plan with
                {
                    Notes = plan.Notes.SetItem(
                        note,
                        grip.Id == 0
                            ? current with { Target = moved }
                            : current with { Shelf = moved })
                }
                : plan);
            return;
        }

        if (item is HeightMarkItem markItem)
        {
            // A height mark is converted to an offset from its centre and moved through MoveItems,
            // so the mark's centre lands on the cursor.
            MoveItems([item], position - markItem.Center, phase);
            return;
        }

        if (item is DimensionItem && item.Tag is DimensionId dimension)
        {
            DragPlan(
                phase,
                texts.Move,
                plan => MoveDimensionGrip(plan, dimension, grip.Id, position));
            return;
        }

        var openingItem = item as OpeningItem;
        if (openingItem is not null)
        {
            // The opening is slid to where the cursor projects onto its wall; only the wall graph
            // changes.
            Drag(phase, texts.Move, graph => Slide(graph, openingItem, position));
            return;
        }

        // Items of any other kind ignore grip drags.
        if (item is not WallItem wallItem)
            return;
        var target = PlanPoint.FromComputed(new(position.X, position.Y));
        switch (grip.Id)
        {
            case WallItem.StartGrip:
                // Corner drags go through DragCorner so the merge with nearby ends happens only on
                // release.
                DragCorner(phase, wallItem.Wall.Start, target);
                break;
            case WallItem.EndGrip:
                DragCorner(phase, wallItem.Wall.End, target);
                break;
            case WallItem.BulgeGrip:
                // The wall id is captured because the wall record is replaced inside the graph on
                // each update.
                var id = wallItem.Wall.Id;
                Drag(
                    phase,
                    texts.Move,
                    graph => graph.UpdateWall(
                        id,
                        wall => wall with { Bulge = BulgeThrough(graph, wall, position) }));
                break;
            default:
                // Any other wall grip moves the whole wall by the cursor's displacement from that
                // grip's position, through MoveItems, which moves both of its nodes.
                MoveItems([item], position - grip.Position, phase);
                break;
        }
    }

    /// <summary>A wall end follows the cursor while dragging; on release it settles on an
    /// existing wall end within the merge tolerance.</summary>
    private void DragCorner(EditPhase phase, NodeId node, PlanPoint target)
    {
        // The merge tolerance is read from the project settings on each call, so a changed setting
        // applies to the next drag.
        var tolerance = document.Project.Settings.MergeTolerance;
        Drag(
            phase,
            texts.MoveCorner,
            phase == EditPhase.Commit
                ? graph => graph.MoveNode(node, target).SettleNode(node, tolerance)
                : graph => graph.MoveNode(node, target));
    }

    /// <summary>
    /// Walls and openings are collected from their item types; every other kind is collected by
    /// tag, whatever the item type.
    /// </summary>
    public void DeleteItems(IReadOnlyCollection<CanvasItem> items)
    {
        var walls = WallsOf(items).Select(wall => wall.Id).ToArray();
        var openings = items.OfType<OpeningItem>().Select(item => item.Opening.Id).ToArray();
        var dimensions = items.Select(item => item.Tag).OfType<DimensionId>().ToArray();
        var objects = items.Select(item => item.Tag).OfType<PlanObjectId>().ToArray();
        var marks = items.Select(item => item.Tag).OfType<HeightMarkId>().ToArray();
        var notes = items.Select(item => item.Tag).OfType<PlanNoteId>().ToArray();
        var fixtures = items.Select(item => item.Tag).OfType<FixtureId>().ToArray();
        var routes = items.Select(item => item.Tag).OfType<CableRouteId>().ToArray();
        var serviceRoutes = items.Select(item => item.Tag).OfType<ServiceRouteId>().ToArray();
        var serviceComponents = items.Select(item => item.Tag).OfType<ServiceComponentId>().ToArray();
        // With nothing deletable, no edit is recorded at all.
        if (walls.Length == 0 && openings.Length == 0 && dimensions.Length == 0
            && objects.Length == 0 && marks.Length == 0 && notes.Length == 0
            && fixtures.Length == 0 && routes.Length == 0 && serviceRoutes.Length == 0
            && serviceComponents.Length == 0)
            return;

        document.EditPlan(plan =>
        {
            // Openings still in the graph are removed first. Walls are then filtered against the
            // updated graph, so an id already gone is skipped rather than removed twice.
            var graph = openings
                .Where(plan.Walls.Openings.ContainsKey)
                .Aggregate(plan.Walls, (current, opening) => current.RemoveOpening(opening));
            // A wall dimension also leaves with its own wall.
            graph = walls.Where(graph.Walls.ContainsKey)
                .Aggregate(graph, (current, wall) => current.RemoveWall(wall));
            // Selected dimensions are removed, then every wall dimension whose wall is no longer
            // in the graph.
            var kept = plan.Dimensions.RemoveRange(dimensions);
            kept = kept.RemoveRange(kept.Values.OfType<WallDimension>()
                .Where(dimension => !graph.Walls.ContainsKey(dimension.Wall))
                .Select(dimension => dimension.Id));
            // Deleted fixtures are removed from the electrical model as well as from the plan's
            // own fixtures, and are also passed to the services model. Selected cable routes are
            // removed there too.
            var electrical = plan.Electrical.RemoveFixtures(fixtures);
            electrical = electrical with
            {
                Routes = electrical.Routes.RemoveRange(routes)
            };
            return plan with
            {
                Walls = graph,
                Dimensions = kept,
                Objects = plan.Objects.RemoveRange(objects),
                HeightMarks = plan.HeightMarks.RemoveRange(marks),
                Notes = plan.Notes.RemoveRange(notes),
                Fixtures = plan.Fixtures.RemoveRange(fixtures),
                Electrical = electrical,
                Services = plan.Services.RemoveElements(
                    plan,
                    fixtures,
                    serviceRoutes,
                    serviceComponents)
            };
        }, texts.Delete);
    }

    /// <summary>
    /// Lifts a wall-graph change into a whole-plan change so wall drags share DragPlan's preview
    /// and commit handling.
    /// </summary>
    private void Drag(
        EditPhase phase,
        string description,
        Func<WallGraph, WallGraph> change) =>
        DragPlan(
            phase,
            description,
            plan => plan with { Walls = change(plan.Walls) });

    /// <summary>Previews the change in place while the drag is live, its fixture attachments
    /// reconciled, and commits once on release. A cancelled drag shows the current plan again
    /// and never reaches the model.</summary>
    private void DragPlan(
        EditPhase phase,
        string description,
        Func<PlanVariant, PlanVariant> change)
    {
        switch (phase)
        {
            case EditPhase.Preview:
                // Each preview applies the change to the stored plan, not to the previous preview.
                // The change must therefore describe the whole drag so far, not the step since the
                // last frame.
                var current = document.Plan;
                // Fixture attachments are reconciled against the stored plan before the preview is
                // shown.
                showPreview(FixtureAttachments.Reconcile(current, change(current)));
                break;
            case EditPhase.Commit:
                AppLog.Information(
                    "Commit canvas drag {Description}",
                    description);
                // The same change function is committed once with the description, then the stored
                // plan is redisplayed.
                document.EditPlan(change, description);
                showCurrent();
                break;
            default:
                // Any other phase, such as a cancel, only redisplays the stored plan and leaves
                // the model untouched.
                showCurrent();
                break;
        }
    }

    private static PlanVariant MoveObjects(
        PlanVariant plan,
        PlanObjectId[] objects,
        CanvasVector offset)
    {
        var result = plan.Objects;
        // Ids no longer in the plan are skipped, both here and in the fixture, mark and note
        // helpers below.
        foreach (var id in objects.Where(result.ContainsKey))
            result = result.SetItem(id, result[id] with { Position = Shift(result[id].Position, offset) });
        return plan with { Objects = result };
    }

    private static PlanVariant MoveFixtures(
        PlanVariant plan,
        FixtureId[] fixtures,
        CanvasVector offset)
    {
        var result = plan.Fixtures;
        foreach (var id in fixtures.Where(result.ContainsKey))
            result = result.SetItem(
                id,
                result[id] with { Position = Shift(result[id].Position, offset) });
        return plan with { Fixtures = result };
    }

    private static PlanVariant MoveMarks(
        PlanVariant plan,
        HeightMarkId[] marks,
        CanvasVector offset)
    {
        var result = plan.HeightMarks;
        foreach (var id in marks.Where(result.ContainsKey))
            result = result.SetItem(id, result[id] with { Position = Shift(result[id].Position, offset) });
        return plan with { HeightMarks = result };
    }

    /// <summary>Moves notes whole, their target and their shelf together.</summary>
    private static PlanVariant MoveNotes(
        PlanVariant plan,
        PlanNoteId[] notes,
        CanvasVector offset)
    {
        var result = plan.Notes;
        foreach (var id in notes.Where(result.ContainsKey))
            result = result.SetItem(
                id,
                result[id] with
                {
                    Target = Shift(result[id].Target, offset),
                    Shelf = Shift(result[id].Shelf, offset)
                });
        return plan with { Notes = result };
    }

    private static PlanVariant MoveFreeDimensions(PlanVariant plan, DimensionId[] dimensions, CanvasVector offset)
    {
        var result = plan.Dimensions;
        // Only free dimensions shift, both ends together; wall dimensions are skipped because they
        // follow their walls.
        foreach (var id in dimensions)
            if (result.TryGetValue(id, out var current) && current is FreeDimension free)
                result = result.SetItem(
                    id,
                    free with { From = Shift(free.From, offset), To = Shift(free.To, offset) });
        return plan with { Dimensions = result };
    }

    private static PlanVariant MoveDimensionGrip(
        PlanVariant plan,
        DimensionId id,
        int grip,
        CanvasPoint position)
    {
        if (!plan.Dimensions.TryGetValue(id, out var dimension))
            return plan;
        var point = PlanPoint.FromComputed(new(position.X, position.Y));
        // A free dimension's From or To grip sets that end to the cursor, and any other grip sets
        // its offset to the cursor's signed distance from its line. A wall dimension reacts only
        // to its line grip. For example, a cursor 300 from the face on the dimension's side gives
        // an offset of 300 on either side, because the right side flips the sign.
        var updated = dimension switch
        {
            FreeDimension free when grip == DimensionItem.FromGrip => free with { From = point },
            FreeDimension free when grip == DimensionItem.ToGrip => free with { To = point },
            FreeDimension free => free with
            {
                Offset = Length.FromComputed(SignedDistance(free.From.ToVec2(), free.To.ToVec2(), position))
            },
            WallDimension wall when grip == DimensionItem.LineGrip => FaceOf(plan.Walls, wall) is var face && face.HasValue
                ? wall with
                {
                    Offset = Length.FromComputed(
                        SignedDistance(face.Value.From, face.Value.To, position) *
                        (wall.Side == WallSide.Left ? 1 : -1))
                }
                : dimension,
            _ => dimension
        };
        // The dimension is always written back, even when unchanged.
        return plan with { Dimensions = plan.Dimensions.SetItem(id, updated) };
    }

    /// <summary>The near face of a wall dimension's wall, the line its offset is measured from.</summary>
    private static (Vec2 From, Vec2 To)? FaceOf(WallGraph graph, WallDimension dimension)
    {
        // The full wall geometry is rebuilt on every call, which during a drag means every preview
        // frame.
        var geometry = WallGeometry.Build(graph, PlanView.ToBe, Length.Zero);
        // When the dimension cannot be resolved against the geometry there is no face, and the
        // caller keeps the dimension as it was.
        if (DimensionGeometry.Resolve(dimension, geometry) is not { } resolved)
            return null;
        return (resolved.From, resolved.To);
    }

    /// <summary>How far the cursor lies on either side of a line, positive on its left.
    /// Measured from the line itself, so the offset it yields is exact no matter
    /// where on the line the dragged grip starts: the point is projected onto the unit
    /// normal, which is why the result is the true distance rather than an amount of travel.</summary>
    private static double SignedDistance(Vec2 from, Vec2 to, CanvasPoint point)
    {
        // Only the component across the line counts. With a line from (0, 0) to (1000, 0), cursors
        // at (250, y) and (900, y) give the same distance, which is plus or minus y.
        var delta = new Vec2(point.X, point.Y) - from;
        var direction = (to - from).Normalized();
        return Vec2.Dot(delta, direction.LeftNormal());
    }

    /// <summary>
    /// Converts through double and FromComputed, with no rounding.
    /// </summary>
    private static PlanPoint Shift(PlanPoint point, CanvasVector offset) =>
        PlanPoint.FromComputed(new((double)point.X + offset.X, (double)point.Y + offset.Y));

    /// <summary>Moves routes by translating their resolved points and detaching them from the
    /// fixtures and panel they were attached to, so a moved route does not snap back.</summary>
    private static PlanVariant MoveRoutes(
        PlanVariant plan,
        CableRouteId[] routes,
        CanvasVector offset)
    {
        // Elevations are resolved while the attachments still exist, so the route keeps the
        // heights it had; then the start and end fixtures and the start panel are cleared.
        var result = plan.Electrical.Routes;
        foreach (var id in routes.Where(result.ContainsKey))
        {
            var route = result[id];
            result = result.SetItem(id, route with
            {
                Points = [.. route.ResolvedPoints(plan).Select(point => Shift(point, offset))],
                StartElevation = route.ResolvedStartElevation(plan),
                EndElevation = route.ResolvedEndElevation(plan),
                StartFixture = null,
                EndFixture = null,
                StartPanel = null
            });
        }
        return plan with { Electrical = plan.Electrical with { Routes = result } };
    }

    private static PlanVariant MoveServices(
        PlanVariant plan,
        ServiceRouteId[] routes,
        ServiceComponentId[] components,
        CanvasVector offset)
    {
        // Routes and components are matched by id sets, so each element moves at most once however
        // often it was selected.
        var selectedRoutes = routes.ToHashSet();
        var selectedComponents = components.ToHashSet();
        // Each offset axis is rounded with Length.Round before being added. Moved routes lose both
        // their Start and End attachments.
        var services = plan.Services with
        {
            Routes = [.. plan.Services.Routes.Select(route => selectedRoutes.Contains(route.Id)
                ? route with
                {
                    Points = [.. route.ResolvedPoints(plan).Select(point => point with
                    {
                        X = point.X + Length.Round(offset.X),
                        Y = point.Y + Length.Round(offset.Y)
                    })],
                    Start = null,
                    End = null
                }
                : route)],
            Components = [.. plan.Services.Components.Select(component => selectedComponents.Contains(component.Id)
                ? component with
                {
                    Position = component.Position with
                    {
                        X = component.Position.X + Length.Round(offset.X),
                        Y = component.Position.Y + Length.Round(offset.Y)
                    }
                }
                : component)]
        };
        // If the moved services fail validation, the whole services change is dropped, components
        // included.
        return !services.IsValid ? plan : plan with { Services = services };
    }

    /// <summary>Moves the seeds of detected rooms that the dragged nodes completely own, so a
    /// room that travels with its walls keeps its lettering, floor finish and climate: seeds
    /// are the stable identity the mapping carries the record through on the next recompute.
    /// A room that lost an edge was rightly recomputed away (its seed left it) and stays so,
    /// so no dead record lingers for the cascade to clean up.</summary>
    private static ImmutableDictionary<RoomId, Room> MoveRoomSeeds(
        PlanVariant plan,
        NodeId[] nodes,
        CanvasVector offset)
    {
        // With no nodes moving or no rooms stored there is nothing to carry along.
        if (nodes.Length == 0 || plan.Rooms.Count == 0)
            return plan.Rooms;
        var moving = nodes.ToHashSet();
        // Geometry is built once from the unmoved walls and shared by every detected room.
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, Length.Zero);
        var rooms = plan.Rooms;
        foreach (var detected in RoomDetection.Detect(plan.Walls, PlanView.ToBe))
        {
            var faces = RoomFaces.Of(plan.Walls, geometry, detected);
            // A room qualifies only if it has faces and both ends of every face's wall are moving.
            // A room with any fixed wall end is left untouched.
            if (faces.Count == 0 || !faces.All(face => moving.Contains(face.Wall.Start) && moving.Contains(face.Wall.End)))
                continue;
            // Detected rooms without a stored record have nothing to move.
            if (RoomDetection.RecordOf(detected, plan.Rooms.Values) is not { } record)
                continue;
            // Every absolute point of the room's own rendering records moves together, so the
            // room drags as one authored object and keeps its internal arrangement instead of
            // leaving tiles, decking or hatch patches behind.
            var finish = record.Finish.FloorLayout is { Origin: { } tilingOrigin } tiling
                ? record.Finish with { FloorLayout = tiling with { Origin = Shift(tilingOrigin, offset) } }
                : record.Finish;
            finish = finish with
            {
                CeilingZones = finish.CeilingZones.IsEmpty
                    ? []
                    : [.. finish.CeilingZones.Select(zone =>
                        zone with { Outline = [.. zone.Outline.Select(point => Shift(point, offset))] })],
                FloorZones = finish.FloorZones.IsEmpty
                    ? []
                    : [.. finish.FloorZones.Select(zone => zone with
                    {
                        Outline = [.. zone.Outline.Select(point => Shift(point, offset))],
                        Layout = zone.Layout is { Origin: { } origin } zoneLayout
                            ? zoneLayout with { Origin = Shift(origin, offset) }
                            : zone.Layout
                    })]
            };
            // Only rough zones on the floor surface are shifted; zones on other surfaces keep
            // their outlines.
            var rough = record.Rough with
            {
                Zones =
                [.. record.Rough.Zones.Select(zone => zone.Surface == FinishSurface.Floor
                        ? zone with { Outline = [.. zone.Outline.Select(point => Shift(point, offset))] }
                        : zone)]
            };
            // A room without climate data stays without it; otherwise every floor heating outline
            // is shifted.
            var climate = record.Climate is null
                ? null
                : record.Climate with
                {
                    FloorHeating =
                    [.. record.Climate.FloorHeating.Select(zone =>
                        zone with { Outline = [.. zone.Outline.Select(point => Shift(point, offset))] })]
                };
            // The record is replaced by its id with the shifted seed, so rooms that did not
            // qualify keep their entries.
            rooms = rooms.SetItem(record.Id, record with
            {
                Seed = Shift(record.Seed, offset),
                Finish = finish,
                Rough = rough,
                Climate = climate
            });
        }
        return rooms;
    }

    /// <summary>Slides an opening along its wall, keeping it on the wall.</summary>
    private static WallGraph Slide(WallGraph graph, OpeningItem item, CanvasPoint target)
    {
        // The opening is looked up by id in the graph, not taken from the item, so the slide uses
        // the current wall and width.
        var opening = graph.Openings[item.Opening.Id];
        var path = graph.PathOf(opening.Wall);
        var length = path.Length;
        var half = opening.Width.ToDouble() / 2;
        var projected = path.Project(new(target.X, target.Y));
        // The centre is kept at least half a width from each end. On a 3000 wall with a 900
        // opening the range is 450 to 2550, so a projection of 100 gives 450. On a 600 wall,
        // Math.Max pins the centre at 450.
        var centre = Math.Clamp(projected, half, Math.Max(half, length - half));
        return graph.UpdateOpening(opening.Id, current => current with { CenterOffset = Length.FromComputed(centre) });
    }

    private static CanvasPoint CentreOf(WallGraph graph, OpeningItem item)
    {
        var opening = graph.Openings[item.Opening.Id];
        // The point at the opening's centre offset along the wall path, with zero lateral offset,
        // is where a group move starts from.
        var point = graph.PathOf(opening.Wall).PointAt(opening.CenterOffset.ToDouble(), 0);
        return new(point.X, point.Y);
    }

    /// <summary>The bulge towards the cursor, measured from the wall's own chord rather than
    /// its axis, so the arc follows the pointer instead of doubling back on itself.</summary>
    private static Length BulgeThrough(WallGraph graph, Wall wall, CanvasPoint position) =>
        Length.FromComputed(SignedDistance(
            graph.PositionOf(wall.Start).ToVec2(),
            graph.PositionOf(wall.End).ToVec2(),
            position));

    /// <summary>
    /// Yields the wall of each selected wall item; other items are ignored.
    /// </summary>
    private static IEnumerable<Wall> WallsOf(IEnumerable<CanvasItem> items) =>
        items.OfType<WallItem>().Select(item => item.Wall);
}
