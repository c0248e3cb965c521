/*
 * Models a building project as immutable records: a project holds a stack of floors, and each
 * floor holds plan variants with one marked active. Every edit returns a new Project built with
 * `with`, and most edits pass through UpdateFloor and UpdateVariant, which find the target by id
 * and replace it at its list index. UpdateVariant also reconciles fixture attachments, removes
 * service elements tied to deleted fixtures or components, and re-detects rooms when the wall
 * graph instance changes. Attachment bytes are stored by name and referenced from underlays, the
 * album logo, CAD references, control data and revisions.
 */
using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>Ein Geschoss mit einer oder mehreren Varianten.</summary>
public sealed record Floor(
    FloorId Id,
    string Name,
    Length Elevation,
    Length CeilingHeight,
    ImmutableList<PlanVariant> Variants,
    VariantId ActiveVariant)
{
    /// <summary>
    /// Single throws unless exactly one variant carries ActiveVariant, so that id must stay among
    /// Variants; SetActiveVariant and RemoveVariant keep it there.
    /// </summary>
    public PlanVariant Active => Variants.Single(variant => variant.Id == ActiveVariant);

    public PlanVariant Variant(VariantId id) => Variants.Single(variant => variant.Id == id);

    public Underlay? Underlay { get; init; }

    public CadReference? CadReference { get; init; }

    public double NorthAngle { get; init; }
}

/// <summary>Ein Projekt mit Metadaten, Geschossstapel und Anhängen.</summary>
public sealed record Project(
    string Name,
    ProjectSettings Settings,
    ImmutableList<Floor> Floors)
{
    public string Name { get; init; } = Name;

    public ProjectSettings Settings { get; init; } = Settings;
    public ImmutableList<Floor> Floors { get; init; } = Floors;

    /// <summary>
    /// Keys are the attachment names that ReferencedAttachments gathers from the rest of the
    /// project.
    /// </summary>
    public ImmutableDictionary<string, ImmutableArray<byte>> Attachments { get; init; } = ImmutableDictionary<string, ImmutableArray<byte>>.Empty;
    public Catalog Catalog { get; init; }
    public EstimateSettings Estimate { get; init; } = EstimateSettings.Empty;
    public AlbumSettings Album { get; init; } = AlbumSettings.Default;
    public ProjectCard Card { get; init; } = ProjectCard.Empty;

    public ImmutableList<CustomSheet> CustomSheets { get; init; } = ImmutableList<CustomSheet>.Empty;
    public ImmutableArray<FixtureType> CustomFixtureTypes { get; init; } = ImmutableArray<FixtureType>.Empty;

    public ImmutableHashSet<string> FavoriteFixtures { get; init; } = ImmutableHashSet<string>.Empty;

    public RenovationControl Control { get; init; } = new();

    public ImmutableArray<ColorSwatch> ColorSwatches { get; init; } = ImmutableArray<ColorSwatch>.Empty;

    public ImmutableArray<ProjectRevision> Revisions { get; init; } = ImmutableArray<ProjectRevision>.Empty;

    /// <summary>
    /// Names from underlays, CAD references and the album logo may be null and are dropped by
    /// OfType&lt;string&gt;; Distinct yields each name once even when several floors share one.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> ReferencedAttachments() =>
        Floors.Select(floor => floor.Underlay?.Attachment).OfType<string>()
            .Append(Album.LogoAttachment).OfType<string>()
            .Concat(Floors.Select(floor => floor.CadReference?.SourceAttachment).OfType<string>())
            .Concat(Control.Attachments)
            .Concat(Revisions.Select(revision => revision.Attachment))
            .Distinct();

    /// <summary>
    /// The bytes are stored before the floor is updated, and SetItem replaces any content already
    /// stored under the same name.
    /// </summary>
    public Project SetUnderlay(FloorId floor, Underlay underlay, ImmutableArray<byte> content) =>
        (this with { Attachments = Attachments.SetItem(underlay.Attachment, content) })
            .UpdateFloor(floor, f => f with { Underlay = underlay });

    /// <summary>
    /// A floor without an underlay is returned unchanged, so change is not called and UpdateFloor
    /// returns this same Project.
    /// </summary>
    public Project UpdateUnderlay(FloorId floor, System.Func<Underlay, Underlay> change) =>
        UpdateFloor(floor, f => f.Underlay is { } u ? f with { Underlay = change(u) } : f);

    public Project RemoveUnderlay(FloorId floor) => UpdateFloor(floor, f => f with { Underlay = null });

    /// <summary>
    /// The new project has one floor at elevation zero with one empty variant, which is also its
    /// active variant.
    /// </summary>
    public static Project Create(string name, string floorName, string variantName, Length ceilingHeight)
    {
        var variant = new PlanVariant(VariantId.New(), variantName, WallGraph.Empty);
        var floorModel = new Floor(FloorId.New(), floorName, Length.Zero, ceilingHeight, ImmutableList.Create(variant), variant.Id);
        return new Project(name, ProjectSettings.Default, ImmutableList.Create(floorModel));
    }

    public Floor Floor(FloorId id) => Floors.Single(floor => floor.Id == id);

    /// <summary>
    /// The floor is appended to the end of the stack, and its new id is handed back through id.
    /// </summary>
    public Project AddFloor(string name, Length elevation, Length ceilingHeight, string variantName, out FloorId id)
    {
        var variant = new PlanVariant(VariantId.New(), variantName, WallGraph.Empty);
        var floorModel = new Floor(FloorId.New(), name, elevation, ceilingHeight, ImmutableList.Create(variant), variant.Id);
        id = floorModel.Id;
        return this with { Floors = Floors.Add(floorModel) };
    }

    public Project UpdateFloor(FloorId id, System.Func<Floor, Floor> change)
    {
        // An unknown id gives index -1, and the list indexer on the next line then throws.
        int index = Floors.FindIndex(floor => floor.Id == id);
        Floor updated = change(Floors[index]);
        // When change returns a floor equal to the old one, the same Project instance is returned
        // instead of a copy.
        return updated == Floors[index] ? this : this with { Floors = Floors.SetItem(index, updated) };
    }

    public Project CopyVariant(FloorId floor, VariantId source, string name, out VariantId id)
    {
        // The copy keeps all data of the source variant and only gets a fresh id and the new name;
        // Variant throws if source is not on the floor.
        var copy = Floor(floor).Variant(source) with { Id = VariantId.New(), Name = name };
        id = copy.Id;
        return UpdateFloor(floor, f => f with { Variants = f.Variants.Add(copy) });
    }

    public Project SetActiveVariant(FloorId floor, VariantId variant)
    {
        // Called only for its check: Variant throws for an id not on this floor, so an unknown
        // variant never becomes active.
        Floor(floor).Variant(variant);
        return UpdateFloor(floor, f => f with { ActiveVariant = variant });
    }

    public Project RemoveVariant(FloorId floor, VariantId variant)
    {
        Floor model = Floor(floor);
        if (model.Variants.Count == 1)
        {
            throw new System.InvalidOperationException("A floor keeps at least one variant.");
        }

        // Example: variants [A, B] with A active; removing A leaves [B], and the next statement
        // makes B active because the active one was removed.
        var remaining = model.Variants.RemoveAll(v => v.Id == variant);
        return UpdateFloor(floor, f => f with
        {
            Variants = remaining,
            ActiveVariant = f.ActiveVariant == variant ? remaining[0].Id : f.ActiveVariant,
        });
    }

    public Project UpdateWalls(FloorId floor, VariantId variant, System.Func<WallGraph, WallGraph> change) =>
        UpdateVariant(floor, variant, v => v with { Walls = change(v.Walls) });

    /// <summary>
    /// Rebuilds every variant on every floor with rooms recomputed from its walls; new lists are
    /// always created, so the result is a new Project even when nothing changed.
    /// </summary>
    public Project ReconcileRooms() => this with
    {
        Floors = ImmutableList.Create(Floors.Select(floor => floor with
        {
            Variants = ImmutableList.Create(floor.Variants.Select(variant => variant with
            {
                Rooms = RoomDetection.Reconcile(variant.Walls, variant.Rooms),
            }).ToArray()),
        }).ToArray()),
    };

    public Project UpdateVariant(FloorId floor, VariantId variant, System.Func<PlanVariant, PlanVariant> change) =>
        UpdateFloor(floor, f =>
        {
            int index = f.Variants.FindIndex(v => v.Id == variant);
            PlanVariant before = f.Variants[index];
            // The changed variant is passed with its predecessor to FixtureAttachments.Reconcile
            // before anything is compared.
            PlanVariant after = FixtureAttachments.Reconcile(before, change(before));
            // Ids present before the change but missing after it; the next step strips their
            // service elements, with no routes removed directly.
            FixtureId[] removedFixtures = before.Fixtures.Keys.Except(after.Fixtures.Keys).ToArray();
            ServiceComponentId[] removedComponents =
                before.Services.Components.Select(component => component.Id)
                    .Except(after.Services.Components.Select(component => component.Id)).ToArray();
            if (removedFixtures.Length > 0 || removedComponents.Length > 0)
            {
                after = after with { Services = after.Services.RemoveElements(
                    before, removedFixtures, System.Array.Empty<ServiceRouteId>(), removedComponents) };
            }

            // A no-op edit returns the old floor, so UpdateFloor hands back the unchanged Project.
            if (before == after)
            {
                return f;
            }

            // Rooms are re-detected only when the wall graph is a different instance; edits that
            // keep the same graph object skip detection.
            if (!ReferenceEquals(before.Walls, after.Walls))
            {
                after = after with { Rooms = RoomDetection.Reconcile(after.Walls, after.Rooms) };
            }

            return f with { Variants = f.Variants.SetItem(index, after) };
        });
}
