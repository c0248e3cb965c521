/*
 * Keeps an editable draft of the plan's check settings: an enable flag and source note for each
 * problem kind, a list of kitchen work triangles, and a list of spatial rules between fixtures.
 * Refresh rebuilds every choice list and summary from the document, and resets the drafts only
 * when the document, floor or variant differs from the last call. Selection handlers copy a stored
 * item into the text fields, except while the refreshing flag is set. Each Apply or Remove command
 * builds a new settings value with `with` and passes it to Save, which validates it, commits it
 * through EditPlan, then calls Refresh.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Controls;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>The draft for the check thresholds and reporting rules. Applying it
/// saves <b>one</b> piece of document state and is undoable as a single step.
/// Until "Apply" is pressed, the document keeps the previous settings.</summary>
public sealed partial class CheckSettingsViewModel(EditorContext context) : ObservableObject
{
    readonly EditorContext context = context;
    /// <summary>
    /// Set for the whole of Refresh so that reassigning Rule, Kitchen and SpatialRule there does
    /// not reload draft fields from stored items and overwrite what the user has typed.
    /// </summary>
    bool refreshing;
    (ProjectDocument Document, FloorId Floor, VariantId Variant)? shown;

    /// <summary>
    /// Read from the document on every access, so after Save it already returns the committed
    /// value; nothing is cached here.
    /// </summary>
    PlanCheckSettings Settings => context.Document.Plan.CheckSettings;

    /// <summary>
    /// One choice per enum value, labelled with the kind's message template with every {…}
    /// placeholder replaced by an ellipsis, e.g. "Gap {a} below {b}" becomes "Gap … below …".
    /// Because each kind appears exactly once, the Single lookups in Refresh find a match.
    /// </summary>
    public IReadOnlyList<Choice<ProblemKind>> Rules { get; } = [.. Enum.GetValues<ProblemKind>()
        .Select(static kind => new Choice<ProblemKind>(
            kind, Regex.Replace(ProblemsViewModel.MessageOf(kind), @"\{[^}]+\}", "…",
                RegexOptions.CultureInvariant | RegexOptions.NonBacktracking,
                TimeSpan.FromMilliseconds(100))))];

    [ObservableProperty] public partial Choice<ProblemKind>? Rule { get; set; }
    [ObservableProperty] public partial bool RuleEnabled { get; set; } = true;

    /// <summary>Per-rule source overrides.</summary>
    [ObservableProperty] public partial string RuleSource { get; set; } = "";

    /// <summary>The default basis used when the rule has no source.</summary>
    [ObservableProperty] public partial string RuleBasis { get; private set; } = "";

    /// <summary>
    /// Labels of the disabled kinds, one per line, sorted by enum value.
    /// </summary>
    [ObservableProperty] public partial string Disabled { get; private set; } = "";
    /// <summary>
    /// After Refresh the first entry is always the null "missing fixture" choice, so FirstOrDefault
    /// in the New commands selects it.
    /// </summary>
    [ObservableProperty] public partial IReadOnlyList<Choice<FixtureId?>> Fixtures { get; private set; } = [];
    [ObservableProperty] public partial IReadOnlyList<Choice<KitchenWorkTriangle>> Kitchens { get; private set; } = [];
    [ObservableProperty] public partial Choice<KitchenWorkTriangle>? Kitchen { get; set; }
    [ObservableProperty] public partial string KitchenName { get; set; } = "";
    [ObservableProperty] public partial bool KitchenEnabled { get; set; } = true;
    [ObservableProperty] public partial Choice<FixtureId?>? Refrigerator { get; set; }
    [ObservableProperty] public partial Choice<FixtureId?>? Sink { get; set; }
    [ObservableProperty] public partial Choice<FixtureId?>? Cooktop { get; set; }
    /// <summary>
    /// Limits are held as text so that input which does not parse stays on screen until Apply
    /// rejects it.
    /// </summary>
    [ObservableProperty] public partial string MinimumLeg { get; set; } = "0";
    [ObservableProperty] public partial string MaximumLeg { get; set; } = "0";
    [ObservableProperty] public partial string MaximumPerimeter { get; set; } = "0";
    [ObservableProperty] public partial string AllowedIntrusion { get; set; } = "0";
    [ObservableProperty] public partial string ClearHeight { get; set; } = "2000";
    [ObservableProperty] public partial string KitchenSource { get; set; } = "";
    [ObservableProperty] public partial string KitchenSummary { get; private set; } = "";
    [ObservableProperty] public partial IReadOnlyList<Choice<SpatialRule>> SpatialRules { get; private set; } = [];
    [ObservableProperty] public partial Choice<SpatialRule>? SpatialRule { get; set; }
    [ObservableProperty] public partial Choice<SpatialMeasure>? Measure { get; set; }

    /// <summary>The draft measure's unit, for the Minimum and Maximum fields.</summary>
    public string SpatialUnit => Measure?.Value == SpatialMeasure.Power
        ? Strings.SpatialWatts
        : Strings.SpatialMillimetres;

    /// <summary>
    /// The document check keeps the handler from reading settings before any document exists.
    /// </summary>
    partial void OnRuleChanged(Choice<ProblemKind>? value)
    {
        if (!refreshing && context.Document is not null) LoadRule();
    }

    partial void OnKitchenChanged(Choice<KitchenWorkTriangle>? value)
    {
        // A null selection leaves the fields as they are; the draft then has no Id and
        // ApplyKitchen saves it as a new item.
        if (!refreshing && value is not null) LoadKitchen(value.Value);
    }

    partial void OnSpatialRuleChanged(Choice<SpatialRule>? value)
    {
        if (!refreshing && value is not null) LoadSpatial(value.Value);
    }

    /// <summary>
    /// SpatialUnit is computed from Measure, so its change must be raised by hand.
    /// </summary>
    partial void OnMeasureChanged(Choice<SpatialMeasure>? value) => OnPropertyChanged(nameof(SpatialUnit));

    [ObservableProperty] public partial Choice<FixtureId?>? First { get; set; }
    [ObservableProperty] public partial Choice<FixtureId?>? Second { get; set; }
    [ObservableProperty] public partial string SpatialName { get; set; } = "";
    [ObservableProperty] public partial bool SpatialEnabled { get; set; } = true;
    [ObservableProperty] public partial string Minimum { get; set; } = "";
    [ObservableProperty] public partial string Maximum { get; set; } = "";
    [ObservableProperty] public partial string SpatialSource { get; set; } = "";
    [ObservableProperty] public partial string SpatialSummary { get; private set; } = "";
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>The measures a spatial rule may compare.</summary>
    public IReadOnlyList<Choice<SpatialMeasure>> Measures { get; } = [.. Enum.GetValues<SpatialMeasure>()
        .Select(static measure => new Choice<SpatialMeasure>(measure, MeasureName(measure)))];

    /// <summary>
    /// Any value not listed falls to the vertical clearance label.
    /// </summary>
    public static string MeasureName(SpatialMeasure measure) => measure switch
    {
        SpatialMeasure.CentreDistance => Strings.SpatialCentreDistance,
        SpatialMeasure.FrontDistance => Strings.SpatialFrontDistance,
        SpatialMeasure.PlanClearance => Strings.SpatialClearance,
        SpatialMeasure.MountingHeight => Strings.SpatialMountingHeight,
        SpatialMeasure.Width => Strings.FixtureWidth,
        SpatialMeasure.Depth => Strings.FixtureDepth,
        SpatialMeasure.Height => Strings.FixtureHeight,
        SpatialMeasure.Power => Strings.FixturePower,
        _ => Strings.SpatialVerticalClearance,
    };

    /// <summary>Rereads the document. The draft selections are reset when the
    /// shown document, floor or variant has changed.</summary>
    public void Refresh()
    {
        // The tuple is compared element by element, so changing the document, floor or variant
        // counts as a change.
        var key = (context.Document, context.Document.Floor, context.Document.Variant);
        // The first call always counts as changed, since nothing has been shown yet.
        var changed = shown is null || shown.Value != key;
        shown = key;
        // Captured before the lists are rebuilt because selections are then matched again by Id;
        // on a change they are null, so no selection carries over.
        var active = changed ? null : Kitchen?.Value.Id;
        var activeRule = changed ? null : SpatialRule?.Value.Id;
        refreshing = true;
        try
        {
            // Only the first call picks a default rule; later calls keep the selection, but
            // LoadRule rereads its stored values each time.
            Rule ??= Rules[0];
            LoadRule();
            Disabled = string.Join(Environment.NewLine, Settings.Disabled.Order()
                .Select(kind => Rules.Single(rule => rule.Value == kind).Label));
            var catalog = FixtureCatalog.Of(context.Document.Project);
            var fixtureChoices = new List<Choice<FixtureId?>>
            {
                new(null, Strings.RulesFixtureMissing),
            };
            // A fixture is labelled by its own label, else its catalog type name, else the raw
            // type string.
            fixtureChoices.AddRange(context.Document.Plan.Fixtures.Values.Select(fixture => new Choice<FixtureId?>(
                fixture.Id, fixture.Label ?? catalog.Type(fixture.Type)?.Name ?? fixture.Type)));
            Fixtures = fixtureChoices;

            var all = new List<Choice<KitchenWorkTriangle>>();
            all.AddRange(Settings.Kitchens.Select(item => new Choice<KitchenWorkTriangle>(item, item.Name)));
            Kitchens = all;
            // New Choice objects are built, so the previous selection is matched by Id; if that
            // kitchen is gone the result is null.
            Kitchen = Kitchens.FirstOrDefault(item => item.Value.Id == active);
            var spatialRules = new List<Choice<SpatialRule>>();
            spatialRules.AddRange(Settings.SpatialRules.Select(item => new Choice<SpatialRule>(item, item.Name)));
            SpatialRules = spatialRules;
            SpatialRule = SpatialRules.FirstOrDefault(item => item.Value.Id == activeRule);
            // Resets both drafts and clears Error.
            if (changed)
            {
                NewKitchen();
                NewSpatial();
            }
            // The kitchen and spatial drafts keep their fields and only rematch their fixtures in
            // the rebuilt list.
            if (Kitchen is not null)
            {
                // Only done while a stored item is selected; a fixture no longer in the plan
                // matches nothing and becomes null.
                Refrigerator = Fixtures.FirstOrDefault(choice => choice.Value == Refrigerator?.Value);
                Sink = Fixtures.FirstOrDefault(choice => choice.Value == Sink?.Value);
                Cooktop = Fixtures.FirstOrDefault(choice => choice.Value == Cooktop?.Value);
            }
            if (SpatialRule is not null)
            {
                First = Fixtures.FirstOrDefault(choice => choice.Value == First?.Value);
                Second = Fixtures.FirstOrDefault(choice => choice.Value == Second?.Value);
            }

            // Each kitchen is measured against the ceiling height of the floor being shown.
            KitchenSummary = string.Join(Environment.NewLine, Settings.Kitchens.Select(item => DescribeKitchen(
                ErgonomicGeometry.Kitchen(context.Document.Plan, item, catalog,
                    context.Document.Project.Floor(context.Document.Floor).CeilingHeight))));
            // A rule whose measure is null shows a dash; otherwise at most two decimals in the
            // current culture, e.g. 1234.567 shows as 1234.57.
            SpatialSummary = string.Join(Environment.NewLine, Settings.SpatialRules.Select(item =>
                $"{item.Name}: {ErgonomicGeometry.Measure(context.Document.Plan, item, catalog)
                    ?.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) ?? "—"}"));
        }
        finally
        {
            refreshing = false;
        }
    }

    void LoadRule()
    {
        if (Rule is null) return;
        // A kind counts as enabled exactly when it is absent from the disabled set.
        RuleEnabled = !Settings.Disabled.Contains(Rule.Value);
        // A kind with no stored note shows empty text.
        RuleSource = Settings.SourceNotes.GetValueOrDefault(Rule.Value) ?? "";
        RuleBasis = DefaultBasis(Rule.Value);
    }

    /// <summary>The default citation for a rule, chosen by the prefix of its
    /// kind's name.</summary>
    public static string DefaultBasis(ProblemKind kind)
    {
        // Matched by an ordinal, case-sensitive prefix of the enum name; the named prefixes do not
        // overlap, and any other kind gets the geometry basis.
        var name = kind.ToString();
        if (name.StartsWith("Hydraulic", StringComparison.Ordinal))
            return "DOE-HDBK-1012/3-92; EPA EPANET 2.2 (2020), Darcy–Weisbach / Swamee–Jain / Dunlop";
        if (name.StartsWith("Kitchen", StringComparison.Ordinal))
            return Strings.KitchenSourceScope;
        if (name.StartsWith("Electrical", StringComparison.Ordinal))
            return Strings.RulesElectricalBasis + Environment.NewLine
                + Domain.Estimating.CableDesignReference.BuiltIn.CapacitySource + Environment.NewLine
                + Domain.Estimating.CableDesignReference.BuiltIn.FaultSource;
        if (name.StartsWith("Bathroom", StringComparison.Ordinal))
            return Strings.RulesBathroomBasis;
        if (name.StartsWith("Climate", StringComparison.Ordinal)
            || name.StartsWith("FloorHeating", StringComparison.Ordinal))
            return Strings.RulesClimateBasis;
        if (name.StartsWith("Lighting", StringComparison.Ordinal))
            return Strings.RulesLightingBasis;
        return Strings.RulesGeometryBasis;
    }

    [RelayCommand]
    void ApplyRule()
    {
        if (Rule is null) return;
        // Enabling removes the kind from the disabled set and disabling adds it; a blank or
        // whitespace source removes the note, otherwise the trimmed text is stored.
        var next = Settings with
        {
            Disabled = RuleEnabled ? Settings.Disabled.Remove(Rule.Value) : Settings.Disabled.Add(Rule.Value),
            SourceNotes = string.IsNullOrWhiteSpace(RuleSource)
                ? Settings.SourceNotes.Remove(Rule.Value)
                : Settings.SourceNotes.SetItem(Rule.Value, RuleSource.Trim()),
        };
        // Nothing is stored until Save accepts the whole settings value.
        Save(next);
    }

    void LoadKitchen(KitchenWorkTriangle item)
    {
        KitchenName = item.Name;
        KitchenEnabled = item.Enabled;
        // Fixtures are matched by id in the current list; an id missing from it selects nothing.
        Refrigerator = Fixtures.FirstOrDefault(choice => choice.Value == item.Refrigerator);
        Sink = Fixtures.FirstOrDefault(choice => choice.Value == item.Sink);
        Cooktop = Fixtures.FirstOrDefault(choice => choice.Value == item.Cooktop);
        MinimumLeg = Format(item.MinimumLeg);
        MaximumLeg = Format(item.MaximumLeg);
        MaximumPerimeter = Format(item.MaximumPerimeter);
        AllowedIntrusion = Format(item.AllowedIntrusion);
        ClearHeight = Format(item.ClearHeight);
        KitchenSource = item.Source;
    }

    [RelayCommand]
    void NewKitchen()
    {
        // Clearing the selection makes ApplyKitchen create a new Guid instead of replacing a
        // stored kitchen.
        Kitchen = null;
        KitchenName = Strings.KitchenDefaultName;
        KitchenEnabled = true;
        // All three pick the "missing fixture" entry, which stores no fixture.
        Refrigerator = Fixtures.FirstOrDefault();
        Sink = Fixtures.FirstOrDefault();
        Cooktop = Fixtures.FirstOrDefault();
        MinimumLeg = "0";
        MaximumLeg = "0";
        MaximumPerimeter = "0";
        AllowedIntrusion = "0";
        ClearHeight = "2000";
        KitchenSource = "";
        Error = null;
    }

    [RelayCommand]
    void UseKitchenExample()
    {
        // Fills only the four limits and the source; name, fixtures, enabled flag and clear height
        // keep their current values.
        MinimumLeg = Format(1219.2M);
        MaximumLeg = Format(2743.2M);
        MaximumPerimeter = Format(7924.8M);
        AllowedIntrusion = Format(304.8M);
        KitchenSource = Strings.KitchenExampleSource;
    }

    [RelayCommand]
    void ApplyKitchen()
    {
        // All five fields must parse; if any fails, nothing is saved and the error text is shown.
        if (Parse(MinimumLeg) is not { } minimumLeg
            || Parse(MaximumLeg) is not { } maximumLeg
            || Parse(MaximumPerimeter) is not { } perimeter
            || Parse(AllowedIntrusion) is not { } intrusion
            || Parse(ClearHeight) is not { } height)
        {
            Invalid();
            return;
        }
        // Keeping the selected Id makes the save replace that kitchen; any of the three fixtures
        // may be null.
        var item = new KitchenWorkTriangle(Kitchen?.Value.Id ?? Guid.NewGuid(), KitchenName.Trim(),
            Refrigerator?.Value, Sink?.Value, Cooktop?.Value)
        {
            Enabled = KitchenEnabled,
            MinimumLeg = minimumLeg,
            MaximumLeg = maximumLeg,
            MaximumPerimeter = perimeter,
            AllowedIntrusion = intrusion,
            ClearHeight = height,
            Source = KitchenSource.Trim(),
        };
        // An index of -1 appends the item; otherwise it replaces the kitchen in place, keeping
        // list order.
        var index = Array.FindIndex(Settings.Kitchens.ToArray(), kitchen => kitchen.Id == item.Id);
        // Save has rebuilt Kitchens, so the item is reselected by Id; refreshing is clear by then,
        // so the fields reload from the stored, trimmed item.
        if (Save(Settings with { Kitchens = index < 0 ? Settings.Kitchens.Add(item) : Settings.Kitchens.SetItem(index, item) }))
            Kitchen = Kitchens.FirstOrDefault(choice => choice.Value.Id == item.Id);
    }

    [RelayCommand]
    void RemoveKitchen()
    {
        if (Kitchen is not { } selected) return;
        // The draft is reset only when the removal was saved; on failure it stays as it is.
        if (Save(Settings with { Kitchens = [.. Settings.Kitchens.Where(item => item.Id != selected.Value.Id)] })) NewKitchen();
    }

    void LoadSpatial(SpatialRule item)
    {
        SpatialName = item.Name;
        SpatialEnabled = item.Enabled;
        // Each measure has exactly one choice, so Single finds it.
        Measure = Measures.Single(choice => choice.Value == item.Measure);
        First = Fixtures.FirstOrDefault(choice => choice.Value == item.First);
        Second = Fixtures.FirstOrDefault(choice => choice.Value == item.Second);
        // A missing bound shows as empty text, and empty text on Apply means no bound.
        Minimum = item.Minimum is { } low ? Format(low) : "";
        Maximum = item.Maximum is { } high ? Format(high) : "";
        SpatialSource = item.Source;
    }

    [RelayCommand]
    void NewSpatial()
    {
        SpatialRule = null;
        SpatialName = Strings.SpatialDefaultName;
        SpatialEnabled = true;
        Measure = Measures[0];
        First = Fixtures.FirstOrDefault();
        Second = Fixtures.FirstOrDefault();
        Minimum = "";
        Maximum = "";
        SpatialSource = "";
        Error = null;
    }

    [RelayCommand]
    void ApplySpatial()
    {
        // Blank text and text that fails to parse both give null here; the check below tells them
        // apart by looking at the text again.
        var low = string.IsNullOrWhiteSpace(Minimum) ? null : Parse(Minimum);
        var high = string.IsNullOrWhiteSpace(Maximum) ? null : Parse(Maximum);
        // The first fixture must be a real one, not the "missing" entry; Second may be null.
        if (First?.Value is not { } first
            || (!string.IsNullOrWhiteSpace(Minimum) && low is null)
            || (!string.IsNullOrWhiteSpace(Maximum) && high is null))
        {
            Invalid();
            return;
        }
        // With no measure selected the enum's default value is used.
        var item = new SpatialRule(SpatialRule?.Value.Id ?? Guid.NewGuid(), SpatialName.Trim(),
            Measure?.Value ?? default, first, Second?.Value, low, high, SpatialSource.Trim())
        {
            Enabled = SpatialEnabled,
        };
        // Same append-or-replace by Id as for kitchens.
        var index = Array.FindIndex(Settings.SpatialRules.ToArray(), rule => rule.Id == item.Id);
        if (Save(Settings with { SpatialRules = index < 0 ? Settings.SpatialRules.Add(item) : Settings.SpatialRules.SetItem(index, item) }))
            SpatialRule = SpatialRules.FirstOrDefault(choice => choice.Value.Id == item.Id);
    }

    [RelayCommand]
    void RemoveSpatial()
    {
        if (SpatialRule is not { } selected) return;
        if (Save(Settings with
        {
            SpatialRules = [.. Settings.SpatialRules.Where(item => item.Id != selected.Value.Id)],
        })) NewSpatial();
    }

    bool Save(PlanCheckSettings next)
    {
        // Validation covers the whole settings value, not only the item being edited.
        if (!next.IsValid)
        {
            Invalid();
            return false;
        }
        // AppLog.Run reports whether the edit ran; the edit replaces only CheckSettings and
        // carries a label for undo.
        if (!AppLog.Run("Edit plan check settings", () => context.Document.EditPlan(
                plan => plan with { CheckSettings = next }, Strings.RulesUndo)))
        {
            Error = Strings.OperationFailed;
            return false;
        }
        Error = null;
        // The key has not changed, so drafts are not reset; lists and summaries are rebuilt and
        // selections rematched by Id.
        Refresh();
        return true;
    }

    void Invalid()
    {
        // Only a fixed message is logged, not the draft contents.
        AppLog.Warning("Invalid plan check draft");
        Error = Strings.RulesInvalid;
    }

    static decimal? Parse(string value) => FurnitureAccessInput.Parse(value);

    /// <summary>
    /// Rounds to two decimals and drops trailing zeros, e.g. 304.80 shows as 304.8 and 2000 as
    /// 2000.
    /// </summary>
    static string Format(decimal value) => value.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);

    /// <summary>
    /// Three centres give the full summary with three legs and the perimeter; any other count gives
    /// the kitchen name with the incomplete text.
    /// </summary>
    public static string DescribeKitchen(KitchenResult result) => result.Centres.Count == 3
        ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.KitchenSummary,
            result.Kitchen.Name, result.Legs[0].Millimetres, result.Legs[1].Millimetres,
            result.Legs[2].Millimetres, result.Perimeter)
        : result.Kitchen.Name + ": " + Strings.KitchenIncomplete;
}
