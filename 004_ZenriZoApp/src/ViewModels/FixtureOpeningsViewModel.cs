/*
 * Edits the openings of one fixture in the current project document through a form of text fields.
 * Show loads a fixture's openings into Rows and resets the form through New when the fixture or
 * the document instance changed. Selecting a row copies that opening into the fields. Apply parses
 * the fields into an opening and Remove filters the selected one out; both write through the
 * document's undoable plan edit and then reload through Show. Both do nothing once the document
 * captured by the last Show has been replaced.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed partial class FixtureOpeningsViewModel(Func<ProjectDocument> document) : ObservableObject
{
    /// <summary>
    /// Invoked on each use, so a replaced document is seen at once; shownDocument records which
    /// instance the rows came from.
    /// </summary>
    private Func<ProjectDocument> currentDocument = document;
    private FixtureId? fixtureId;
    private ProjectDocument? shownDocument;
    public IReadOnlyList<Choice<FixtureOpeningKind>> Kinds { get; } = [.. Enum.GetValues<FixtureOpeningKind>().Select(kind => new Choice<FixtureOpeningKind>(kind, KindName(kind)))];
    [ObservableProperty] public partial IReadOnlyList<Choice<FixtureOpening>> Rows { get; private set; } = [];
    [ObservableProperty] private Choice<FixtureOpening>? selected;
    [ObservableProperty] private Choice<FixtureOpeningKind>? kind;
    [ObservableProperty] private string name = ""; [ObservableProperty] private string offset = "0"; [ObservableProperty] private string width = "600";
    [ObservableProperty] private string travel = "500"; [ObservableProperty] private string angle = "90"; [ObservableProperty] private string bottom = "0"; [ObservableProperty] private string height = "0";
    [ObservableProperty] public partial string? Error { get; private set; }
    /// <summary>Whether a fixture whose openings can be edited is shown.</summary>
    public bool IsAvailable => fixtureId is not null;
    public bool IsHinged => Kind?.Value is FixtureOpeningKind.LeftHinge or FixtureOpeningKind.RightHinge;
    public bool IsExtended => !IsHinged;
    public static string KindName(FixtureOpeningKind kind) => kind switch
    {
        FixtureOpeningKind.LeftHinge => Strings.AccessLeftHinge,
        FixtureOpeningKind.RightHinge => Strings.AccessRightHinge,
        FixtureOpeningKind.Drawer => Strings.AccessDrawer,
        _ => Strings.AccessFoldDown
    };
    public void Show(Fixture fixture)
    {
        // True when another fixture is shown or the document instance was swapped; then the
        // previous selection id is dropped instead of restored.
        bool fixtureChanged = fixtureId != fixture?.Id || !ReferenceEquals(shownDocument, currentDocument.Invoke());
        Guid? selected = fixtureChanged ? null : Selected?.Value.Id;
        shownDocument = currentDocument();
        fixtureId = fixture?.Id;
        Rows = [.. (fixture?.Openings ?? ImmutableArray<FixtureOpening>.Empty).Select(opening => new Choice<FixtureOpening>(opening, opening.Name))];
        // Restores the selection by id, which refills the fields through OnSelectedChanged; with
        // no matching row Selected becomes null.
        Selected = Rows.FirstOrDefault(row => row.Value.Id == selected);
        if (fixtureChanged) New();
        // IsAvailable is computed from fixtureId, so its change has to be raised by hand.
        OnPropertyChanged("IsAvailable");
    }

    [RelayCommand] private void New()
    {
        Selected = null; Name = Strings.AccessOpening; Kind = Kinds[0]; Offset = "0";
        // Defaults the width to the shown fixture's width while it is still in the plan, otherwise
        // to 600.
        Width = fixtureId is { } id && currentDocument().Plan.Fixtures.TryGetValue(id, out Fixture fixture) ? FurnitureAccessInput.Format(fixture.Width.Millimetres) : "600";
        Travel = "500"; Angle = "90"; Bottom = "0"; Height = "0"; Error = null;
    }
    [RelayCommand] private void Apply()
    {
        // A stale document or a fixture no longer in the plan makes Apply a silent no-op.
        if (fixtureId is not { } id || !ReferenceEquals(shownDocument, currentDocument()) || !currentDocument().Plan.Fixtures.ContainsKey(id)) return;
        // Fields the kind hides are replaced by fixed text, travel by 1 for hinges and angle by 90
        // otherwise, so a bad hidden entry cannot block the apply.
        if (FurnitureAccessInput.Parse(Offset) is not { } offset || FurnitureAccessInput.Parse(Width) is not { } width
            || FurnitureAccessInput.Parse(IsExtended ? Travel : "1") is not { } travel
            || FurnitureAccessInput.Parse(IsHinged ? Angle : "90") is not { } angle
            || FurnitureAccessInput.Parse(Bottom) is not { } bottom || FurnitureAccessInput.Parse(Height) is not { } height)
        { RejectDraft(); return; }
        var opening = new FixtureOpening(Selected?.Value.Id ?? Guid.NewGuid(), Name.Trim(), Kind?.Value ?? FixtureOpeningKind.LeftHinge,
            offset, width, travel, (double)angle, bottom, height);
        Fixture storedFixture = currentDocument().Plan.Fixtures[id];
        // A new opening is refused once the fixture holds 64; editing an existing one is allowed
        // at any count.
        if (!opening.IsValid || (Selected is null && storedFixture.Openings.Length >= 64)) { RejectDraft(); return; }
        ImmutableArray<FixtureOpening> openings = storedFixture.Openings;
        // An index of -1 means the id is new, so the opening is appended; otherwise it replaces
        // the old entry at the same position.
        int index = Array.FindIndex(openings.ToArray(), item => item.Id == opening.Id);
        if (!AppLog.Run("Edit furniture opening", () => currentDocument().EditPlan(plan => plan with { Fixtures = plan.Fixtures.SetItem(id,
            plan.Fixtures[id] with { Openings = index < 0 ? openings.Add(opening) : openings.SetItem(index, opening) }) }, Strings.UndoAccess)))
        { Error = Strings.OperationFailed; return; }
        // Reselecting by id also covers a newly added opening and reloads the fields from the
        // stored values.
        Show(currentDocument().Plan.Fixtures[id]); Selected = Rows.FirstOrDefault(row => row.Value.Id == opening.Id); Error = null;
    }

    private void RejectDraft()
    {
        AppLog.Warning("Invalid furniture opening draft for {Fixture}", fixtureId);
        Error = Strings.AccessInvalid;
    }

    [RelayCommand] private void Remove()
    {
        if (fixtureId is not { } id || Selected?.Value is not { } opening || !ReferenceEquals(shownDocument, currentDocument())) return;
        // Rebuilds the openings without the selected id; on success the form is reset through New.
        if (AppLog.Run("Remove furniture opening", () => currentDocument().EditPlan(plan => plan with { Fixtures = plan.Fixtures.SetItem(id,
            plan.Fixtures[id] with { Openings = ImmutableCollectionsMarshal.AsImmutableArray(plan.Fixtures[id].Openings.Where(item => item.Id != opening.Id).ToArray()) }) }, Strings.UndoAccess)))
        { Show(currentDocument().Plan.Fixtures[id]); New(); }
        else Error = Strings.OperationFailed;
    }

    /// <summary>
    /// A cleared selection leaves the fields as they are.
    /// </summary>
    partial void OnSelectedChanged(Choice<FixtureOpening>? value) { if (value is not { Value: var opening }) return; Name = opening.Name; Kind = Kinds.Single(choice => choice.Value == opening.Kind);
        Offset = FurnitureAccessInput.Format(opening.Offset); Width = FurnitureAccessInput.Format(opening.Width); Travel = FurnitureAccessInput.Format(opening.Travel);
        // The angle keeps at most two decimals, so 90 shows as 90 and 90.5 as 90.5.
        Angle = opening.Angle.ToString("0.##", CultureInfo.CurrentCulture); Bottom = FurnitureAccessInput.Format(opening.Bottom); Height = FurnitureAccessInput.Format(opening.Height); Error = null; }
    /// <summary>
    /// IsHinged and IsExtended derive from Kind, so both are re-raised whenever it changes.
    /// </summary>
    partial void OnKindChanged(Choice<FixtureOpeningKind>? value) { OnPropertyChanged(nameof(IsHinged)); OnPropertyChanged(nameof(IsExtended)); }
}
