using System.Collections.Immutable;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.App.Documents;

/// <summary>
/// One open project with its undo history, save state and file. Read-only documents
/// keep the current variant in their view slot instead of in the model, so viewing
/// a variant of a shared project never changes that project.
/// </summary>
public sealed class ProjectDocument
{
    private Project? savedVersion;
    private Project? autosavedVersion;
    private RecoveryStore? recovery;
    private ImmutableDictionary<FixtureId, Fixture>? recoveredFixtures;
    private VariantId? viewedVariant;

    /// <summary>Opens an existing file.</summary>
    public ProjectDocument(Project project, string filePath, bool readOnly = false)
        : this(project, filePath, isSaved: true, readOnly)
    {
    }

    /// <summary>A new, untitled project: nothing to save until it is edited.</summary>
    public ProjectDocument(Project project)
        : this(project, null!, isSaved: true, readOnly: false)
    {
    }

    private ProjectDocument(Project project, string filePath, bool isSaved, bool readOnly)
    {
        // Projects stored before rooms existed, or edited in an older version, may lack rooms.
        // A project without a catalog uses the built-in one until its owner picks explicitly.
        project = project.ReconcileRooms() with { Catalog = project.Catalog ?? CatalogFile.BuiltIn() };
        // The reconciled project is the first history entry and, for opened files, the saved
        // version, so a freshly opened document is not dirty.
        History = new ModelHistory<Project>(project) { IsReadOnly = readOnly };
        savedVersion = isSaved ? project : null;
        FilePath = filePath;
        // A new key per instance, so two documents never share recovery records.
        RecoveryKey = Guid.NewGuid().ToString("N");
        Floor = project.Floors[0].Id;
        History.Changed += (_, _) =>
        {
            // Undo or redo can remove the shown floor; falling back to the first keeps Plan and
            // Walls resolvable.
            if (!Project.Floors.Any(floor => floor.Id == Floor)) Floor = Project.Floors[0].Id;
            // A fixture change is undone wholesale by one click; without saving on it,
            // crash recovery would lose every placement since the last wall edit.
            if (recovery is not null && !ReferenceEquals(recoveredFixtures, Plan.Fixtures)
                && AppLog.Run("Save furniture recovery snapshot", () => Autosave(recovery)))
                recoveredFixtures = Plan.Fixtures;
            // Runs after the floor fix-up so observers never see a floor missing from the project.
            NotifyChanged();
        };
    }

    /// <summary>Raised whenever the document content or status changes.</summary>
    public event EventHandler? Changed;

    /// <summary>Periodic recovery saves for this document.</summary>
    public void EnableRecovery(RecoveryStore store)
    {
        recovery = store;
        // Takes the current fixtures as the baseline, so enabling recovery alone writes no
        // snapshot.
        recoveredFixtures = Plan.Fixtures;
    }

    /// <summary>The edit history over immutable snapshots.</summary>
    public ModelHistory<Project> History { get; }

    /// <summary>The complete edited model.</summary>
    public Project Project => History.Current;

    /// <summary>Whether this document is a read-only sharing.</summary>
    public bool IsReadOnly => History.IsReadOnly;

    /// <summary>The project as drawn: editable documents show the model, read-only ones the viewed variant.</summary>
    public Project ViewProject => IsReadOnly ? Project.SetActiveVariant(Floor, Variant) : Project;

    /// <summary>File on disk; <c>null</c> until first saved.</summary>
    public string? FilePath { get; private set; }

    /// <summary>Stable name under which recovery data is stored.</summary>
    public string RecoveryKey { get; }

    /// <summary>The floor level being edited.</summary>
    public FloorId Floor { get; private set; }

    /// <summary>Switches the visible floor level.</summary>
    public void ShowFloor(FloorId floor)
    {
        // Called for its check only: an unknown floor fails here before any state changes.
        Project.Floor(floor);
        if (Floor == floor) return;
        Floor = floor;
        // A variant chosen on the previous floor need not exist on the new one.
        viewedVariant = null;
        NotifyChanged();
    }

    /// <summary>The variant shown and edited.</summary>
    public VariantId Variant => viewedVariant ?? Project.Floor(Floor).ActiveVariant;

    /// <summary>Switches the visible variant; read-only documents remember it in their view slot only.</summary>
    public void ShowVariant(VariantId variant)
    {
        // Validates the variant on the shown floor before it is stored or applied.
        Project.Floor(Floor).Variant(variant);
        if (IsReadOnly) { viewedVariant = variant; NotifyChanged(); }
        else Apply(Project.SetActiveVariant(Floor, variant), Resources.Strings.UndoSwitchVariant);
    }

    /// <summary>The shown variant's wall graph.</summary>
    public WallGraph Walls => Plan.Walls;

    /// <summary>The shown floor's active variant.</summary>
    public PlanVariant Plan => Project.Floor(Floor).Variant(Variant);

    /// <summary>Whether there are unsaved changes.</summary>
    public bool IsDirty => !ReferenceEquals(Project, savedVersion);

    /// <summary>File name without extension, project name when unsaved.</summary>
    public string DisplayName =>
        FilePath is null ? Project.Name : System.IO.Path.GetFileNameWithoutExtension(FilePath);

    /// <summary>New committed model version.</summary>
    public void Apply(Project next, string description)
    {
        // Edits to read-only documents are dropped with a warning rather than thrown, so tools
        // need no own guard.
        if (IsReadOnly) { AppLog.Warning("Ignored edit of read-only project: {Description}", description); return; }
        // An unchanged or equal model adds no history entry and leaves the dirty state untouched.
        if (ReferenceEquals(next, Project) || next == Project) return;
        AppLog.Information("Apply edit {Description}; floor {Floor}, variant {Variant}, fixtures {Fixtures}",
            description, Floor, Variant, next.Floors.Sum(floor => floor.Active.Fixtures.Count));
        History.Apply(next, description);
    }

    /// <summary>Changes the wall graph of the visible variant of the visible floor.</summary>
    public void EditWalls(Func<WallGraph, WallGraph> change, string description)
    { if (!IsReadOnly) Apply(Project.UpdateWalls(Floor, Variant, change), description); }

    /// <summary>Changes the whole plan variant (water, electrics, registers, …) of the visible variant of the visible floor.</summary>
    public void EditPlan(Func<PlanVariant, PlanVariant> change, string description)
    { if (!IsReadOnly) Apply(Project.UpdateVariant(Floor, Variant, change), description); }

    /// <summary>Loads a project file as editable document, or as read-only sharing when requested.</summary>
    public static ProjectDocument Open(string path, bool readOnly = false) =>
        new(ProjectFile.Load(path), path, readOnly);

    /// <summary>
    /// Recovered data has no file and no saved version, so it is dirty until saved.
    /// </summary>
    public static ProjectDocument Restored(Project project) => new(project, null!, isSaved: false, readOnly: false);

    /// <summary>Imported data is a new, unsaved project copy with no file.</summary>
    public static ProjectDocument Imported(Project project) => new(project, null!, isSaved: false, readOnly: false);

    /// <summary>Saves to disk and makes the current state the saved version.</summary>
    public void Save(string path, ProjectFileOptions options)
    {
        // Thrown, unlike edits, since silently skipping a save would lose work.
        if (IsReadOnly) throw new InvalidOperationException("Read-only documents cannot be saved. Open an editable copy first.");
        ProjectFile.Save(Project, path, options);
        FilePath = path;
        savedVersion = Project;
        // Clears the marker so a later edit is autosaved even if it equals an earlier snapshot.
        autosavedVersion = null;
        NotifyChanged();
    }

    /// <summary>
    /// Stores the current unsaved state for crash recovery; unedited documents
    /// clean up undisturbed recovery data. Reports whether a record was written.
    /// </summary>
    public bool Autosave(RecoveryStore store)
    {
        // A clean document needs no recovery record, so any old one is removed.
        if (!IsDirty)
        {
            store.Discard(RecoveryKey);
            autosavedVersion = null;
            return false;
        }
        // Skips the write when this exact version is already stored.
        if (ReferenceEquals(Project, autosavedVersion)) return false;
        store.Save(RecoveryKey, Project);
        autosavedVersion = Project;
        return true;
    }

    private void NotifyChanged()
    {
        // Each observer runs separately so one failing handler does not stop the rest.
        var handlers = Changed;
        if (handlers is null) return;
        foreach (var handler in handlers.GetInvocationList().Cast<EventHandler>())
            AppLog.Run("Notify document observer", () => handler(this, EventArgs.Empty));
    }
}
