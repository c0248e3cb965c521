using System.Collections.Immutable;
using System.Globalization;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>Design-only passage drafts and deterministic clearance rows.</summary>
public sealed partial class PassagesViewModel : ObservableObject
{
    private readonly Func<ProjectDocument> document;
    private readonly SurveyToolsViewModel tools;
    private readonly TwoPointTool drawTool;
    private (ProjectDocument? Document, FloorId Floor, VariantId Variant, Passage Passage)? drawing;
    private (ProjectDocument Document, FloorId Floor, VariantId Variant)? shown;

    /// <summary>Creates passage management for the selected variant.</summary>
    public PassagesViewModel(Func<ProjectDocument> document, SurveyToolsViewModel tools)
    {
        this.document = document;
        this.tools = tools;
        drawTool = new TwoPointTool(Strings.AccessPassageStart, Strings.AccessPassageEnd);
        drawTool.Placed += (_, points) => Complete(points.Item1, points.Item2);
    }

    /// <summary>Returns the source-backed demonstration choices.</summary>
    public IReadOnlyList<Choice<decimal>> Examples { get; } =
    [
        new(914.4M, Strings.PassageWalkwayExample), new(1066.8M, Strings.PassageOneCookExample), new(1219.2M, Strings.PassageMultipleCooksExample),
        new(812.8M, Strings.PassageSeatingExample),
    ];

    /// <summary>Gets or sets the selected demonstration passage source.</summary>
    [ObservableProperty] private Choice<decimal>? example;

    /// <summary>Gets or sets the draft source note.</summary>
    [ObservableProperty] private string source = "";
    /// <summary>Gets deterministic floor rows.</summary>
    [ObservableProperty] public partial IReadOnlyList<Choice<Passage>> Rows { get; private set; } = [];
    /// <summary>Gets or sets the selected row.</summary>
    [ObservableProperty] private Choice<Passage>? selected;
    /// <summary>Gets or sets the draft name.</summary>
    [ObservableProperty] private string name = "";
    /// <summary>Gets or sets the draft width text.</summary>
    [ObservableProperty] private string width = "";
    /// <summary>Gets or sets the draft height text.</summary>
    [ObservableProperty] private string height = "2000";
    /// <summary>Gets or sets whether openings count as obstacles.</summary>
    [ObservableProperty] private bool includeOpenings;
    /// <summary>Gets deterministic rough wording.</summary>
    [ObservableProperty] public partial string Measurement { get; private set; } = "";
    /// <summary>Gets validation or storage feedback.</summary>
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>Reloads deterministic rows and preserves selection.</summary>
    public void Refresh()
    {
        ProjectDocument current = document();
        (ProjectDocument Document, FloorId Floor, VariantId Variant) snapshot = (current, current.Floor, current.Variant);
        // A new document, floor or variant counts as fresh: the old selection id is not carried
        // over and the draft is reset, so edits from one plan never leak into another.
        bool fresh = shown is not { } old || old.Document != snapshot.Document || old.Floor != snapshot.Floor || old.Variant != snapshot.Variant;
        PassageId? id = fresh ? null : Selected?.Value.Id;
        shown = snapshot;
        List<Choice<Passage>> next = [];
        next.AddRange(current.Plan.Passages.Select(passage => new Choice<Passage>(passage, passage.Name)));
        Rows = [.. next];
        // Matching by id keeps the selection across a rebuild; with a null id or a removed passage
        // this yields null and the fields keep their text.
        Selected = Rows.FirstOrDefault(row => row.Value.Id == id);
        // New runs after Rows and Selected are set so it clears the selection the lookup may have
        // restored.
        if (fresh) New();
        UpdateMeasurement();
    }

    /// <summary>Recomputes measurement for the selected passage.</summary>
    private void UpdateMeasurement()
    {
        Passage? passage = Selected?.Value;
        // Single throws unless the check returns exactly one result for the selected id.
        Measurement = passage is null
            ? "" : Describe(FurnitureAccessChecks.Measure(document().Plan, FixtureCatalog.Of(document().Project),
                document().Project.Floor(document().Floor).CeilingHeight).Single(result => result.Passage.Id == passage.Id));
    }

    /// <summary>Formats one deterministic passage-clearance result.</summary>
    public static string Describe(PassageClearance result)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Available width is floored to whole millimetres, so 1234.9 shows as 1234; a null width
        // means nothing bounds the passage.
        string available = result.AvailableWidth is { } value ? Math.Floor(value).ToString("0", CultureInfo.CurrentCulture) + " мм" : Strings.AccessUnbounded;
        return string.Format(culture, Strings.AccessMeasurement, available, result.Passage.Width,
            result.HeightBlocked ? Strings.AccessLowHeight : result.Blocked ? Strings.AccessInsufficient : Strings.AccessEnough);
    }

    /// <summary>Clears the draft to the planning defaults.</summary>
    [RelayCommand]
    private void New()
    {
        Selected = null;
        Name = Strings.AccessPassage;
        Width = "";
        Height = "2000";
        IncludeOpenings = false;
        Source = "";
        Error = null;
    }

    /// <summary>Fills a demonstration width without comparing it on startup.</summary>
    [RelayCommand]
    private void UseExample()
    {
        if (Example is null) return;
        // Example values are millimetres, e.g. 1066.8 becomes the text "1066.8" in a culture with a
        // point separator.
        Width = FurnitureAccessInput.Format(Example.Value);
        Source = Strings.PassageExampleSource;
        Error = null;
    }

    /// <summary>Builds a draft passage with exact millimetre geometry.</summary>
    private Passage? Draft()
    {
        // Either field failing to parse rejects the whole draft and leaves the plan unchanged.
        if (FurnitureAccessInput.Parse(Width) is not { } widthValue ||
            FurnitureAccessInput.Parse(Height) is not { } heightValue) { RejectDraft(); return null; }
        // A new passage gets a placeholder segment from 0 to 1 mm so it can pass validation before
        // drawing; an edited one keeps its stored endpoints, so Apply never moves the corridor.
        Passage passage = new(Selected?.Value.Id ?? PassageId.New(), Name.Trim(),
            Selected?.Value.Start ?? PlanPoint.Mm(0, 0), Selected?.Value.End ?? PlanPoint.Mm(1, 0),
            widthValue, heightValue, IncludeOpenings) { Source = Source.Trim() };
        if (!passage.IsValid) { RejectDraft(); return null; }
        Error = null;
        return passage;
    }

    /// <summary>Starts drawing one corridor for the validated draft.</summary>
    [RelayCommand]
    private void Draw()
    {
        if (Draft() is not { } passage) return;
        ProjectDocument current = document();
        drawing = (current, current.Floor, current.Variant, passage);
        tools.Use(drawTool);
    }

    /// <summary>Replays the draft when its two canvas points are known.</summary>
    public void Complete(Point start, Point end)
    {
        if (drawing is not { } snapshot) return;
        // Cleared before any check so a repeated or late Placed event cannot save the same draft
        // twice.
        drawing = null;
        // The drawing was armed against one document, floor and variant; if any of them changed
        // before the second point, the draft belongs elsewhere and is dropped rather than saved
        // into the wrong plan.
        if (snapshot.Document != document() || snapshot.Floor != document().Floor || snapshot.Variant != document().Variant)
        {
            AppLog.Warning("Discarded passage drawing after document, floor or variant changed");
            Error = Strings.AccessDrawingChanged;
            // The tool is released on every path so the canvas never stays in passage-drawing
            // mode.
            tools.Use(null);
            return;
        }
        if (!AppLog.Run("Draw passage corridor", () => Save(snapshot.Passage with
        { Start = PlanPoint.FromComputed(new Vec2(start.X, start.Y)), End = PlanPoint.FromComputed(new Vec2(end.X, end.Y)) }))) Error = Strings.OperationFailed;
        tools.Use(null);
    }

    /// <summary>Updates the selected row without rediscovering the associations.</summary>
    [RelayCommand]
    private void Apply()
    {
        if (Selected is null || Draft() is not { } passage) return;
        if (!AppLog.Run("Edit passage corridor", () => Save(passage))) Error = Strings.OperationFailed;
    }

    /// <summary>Replaces or inserts one passage.</summary>
    private void Save(Passage passage)
    {
        // Checked again because Complete saves a copy with new endpoints that the draft check
        // never saw.
        if (!passage.IsValid) { RejectDraft(); return; }
        ProjectDocument current = document();
        ImmutableArray<Passage> passages = current.Plan.Passages;
        int index = Array.FindIndex(passages.ToArray(), item => item.Id == passage.Id);
        // New passages stop at 512 per plan; replacing an existing one by id is always allowed,
        // even at the cap.
        if (index < 0 && passages.Length >= 512) { RejectDraft(); return; }
        current.EditPlan(plan => plan with { Passages = index < 0 ? passages.Add(passage) : passages.SetItem(index, passage) }, Strings.UndoAccess);
        // Refresh runs after EditPlan so the rows and measurement reflect the edited plan.
        Refresh();
        // Refresh keeps the selection only when the view was not fresh; reselecting by id ensures
        // the saved passage is shown, including a newly added one.
        Selected = Rows.Single(row => row.Value.Id == passage.Id);
        Error = null;
    }

    /// <summary>Rejects one unstored draft without changing the plan.</summary>
    private void RejectDraft()
    {
        AppLog.Warning("Invalid passage draft for floor {Floor}, variant {Variant}", document().Floor, document().Variant);
        Error = Strings.AccessInvalid;
    }

    /// <summary>Removes the selected passage and clears the draft.</summary>
    [RelayCommand]
    private void Remove()
    {
        if (Selected?.Value is not { } passage) return;
        if (AppLog.Run("Remove passage corridor", () => document().EditPlan(plan => plan with
        { Passages = [.. plan.Passages.Where(item => item.Id != passage.Id)] }, Strings.UndoAccess)))
        { Refresh(); New(); }
        else Error = Strings.OperationFailed;
    }

    /// <summary>Loads a measured selection into the editable fields.</summary>
    partial void OnSelectedChanged(Choice<Passage>? value)
    {
        // A null selection keeps the current field text, so clearing it does not wipe what the
        // user typed.
        if (value is not null)
        {
            Passage passage = value.Value;
            Name = passage.Name;
            Width = FurnitureAccessInput.Format(passage.Width);
            Height = FurnitureAccessInput.Format(passage.Height);
            IncludeOpenings = passage.IncludeOpenings;
            Source = passage.Source;
            Error = null;
        }
        // Runs for null too, which empties the measurement.
        UpdateMeasurement();
    }
}

/// <summary>Centralises passage-number parsing and display formatting.</summary>
internal static class FurnitureAccessInput
{
    /// <summary>Parses millimetres in the invariant planning format.</summary>
    public static decimal? Parse(string value) =>
        decimal.TryParse(value.Trim().Replace(',', '.'), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
            CultureInfo.InvariantCulture, out decimal result) ? result : null;

    /// <summary>Formats a plan distance without exposing decimal noise.</summary>
    public static string Format(decimal value) => value.ToString("0.##", CultureInfo.CurrentCulture);
}
