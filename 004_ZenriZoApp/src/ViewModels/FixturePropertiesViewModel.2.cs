/*
 * Mirrors the fixtures selected in the current plan into editable text and tri-state fields, and
 * writes user edits back as plan changes. Show keeps only ids still in the plan and fills each
 * field with the value shared by all chosen fixtures, or blank when they differ. It also sets the
 * visibility flags and the owner list, and hands a single fixture or null to the Bathroom and
 * Openings sub-panels. The change hooks that CommunityToolkit generates for each field parse the
 * input and set Error on bad input. Otherwise they pass a per-fixture transformation to Apply,
 * which runs it over the selection in one EditPlan call. A refreshing flag stops the hooks from
 * writing back while Show fills the fields.
 */
using System.Collections.Immutable;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Services;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Editable fixture and device properties. Changes are single undo operations.
/// </summary>
public sealed partial class FixturePropertiesViewModel : ObservableObject
{
    /// <summary>
    /// Called on every read and edit, so each one works on the current ProjectDocument rather than
    /// one captured at construction.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    /// <summary>
    /// Selection as last filtered by Show; Apply and the owner cycle check iterate it, and when it
    /// is empty every edit is ignored.
    /// </summary>
    private FixtureId[] fixtures = [];
    /// <summary>
    /// True only while Show assigns fields, so the generated change hooks return early instead of
    /// writing the displayed values back as edits; Show itself also returns if re-entered.
    /// </summary>
    private bool refreshing;
    /// <summary>
    /// An empty string stands for mixed or unset values, and most hooks skip it, so clearing a
    /// field leaves fixtures unchanged; the label field is the exception.
    /// </summary>
    [ObservableProperty] private string? widthText = "", depthText = "", heightText = "", elevationText = "", rotationText = "", labelText = "";
    [ObservableProperty] private string? placesText = "";
    [ObservableProperty] private string? powerText = "", powerFactorText = "";
    [ObservableProperty] private string? lumensText = "";
    /// <summary>
    /// Null means the lights disagree, and the hook ignores null.
    /// </summary>
    [ObservableProperty] private bool? includedInGeneralLighting;
    [ObservableProperty] private string? serviceDepthText = "";
    [ObservableProperty] private bool? standsOnLegs;
    [ObservableProperty] private string? priceText = "";
    [ObservableProperty] private Choice<FixtureId?>? owner;

    /// <summary>Creates the panel around the active project context.</summary>
    public FixturePropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        Bathroom = new BathroomFixtureViewModel(document);
        Openings = new(document);
        Owners = [];
        Heading = "";
    }

    public BathroomFixtureViewModel Bathroom { get; }
    public FixtureOpeningsViewModel Openings { get; }
    /// <summary>
    /// Rebuilt from the current project on every access.
    /// </summary>
    public FixtureCatalog Catalog => FixtureCatalog.Of(document().Project);
    public IReadOnlyList<Choice<FixtureId?>> Owners { get; private set; }
    public bool HasSelection => fixtures.Length > 0;
    public bool HasLights { get; private set; }
    public bool HasPower { get; private set; }
    public bool HasSockets { get; private set; }
    public bool HasBathroomSettings { get; private set; }
    /// <summary>
    /// The heater caption is used only when every selected fixture's type is Heating; an empty
    /// selection gets the general caption.
    /// </summary>
    public string PowerCaption => fixtures.Length > 0 && fixtures.All(id =>
        Catalog.Type(document().Plan.Fixtures[id].Type)?.Discipline == FixtureDiscipline.Heating)
        ? Strings.ClimateInstalledHeaterPower : Strings.FixturePower;

    public string Heading { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>Shows the properties of the selected fixtures.</summary>
    public void Show(IEnumerable<FixtureId> selected)
    {
        if (refreshing) return;
        var all = document().Plan.Fixtures;
        // Ids deleted from the plan since selection are dropped, so later edits never touch
        // missing fixtures.
        fixtures = [.. selected.Where(all.ContainsKey)];
        var chosen = fixtures.Select(id => all[id]).ToArray();
        Bathroom.Show(chosen is [var one] ? one : null);
        // Openings get the fixture only for a single selection whose type is unknown, furnishing,
        // plumbing or kitchen.
        Openings.Show(chosen is [{ } one2] && Catalog.Type(one2.Type)?.Discipline is null or FixtureDiscipline.Furnishing or
            FixtureDiscipline.Plumbing or FixtureDiscipline.Kitchen ? one2 : null);
        refreshing = true;
        try
        {
            // A single fixture shows its catalog name, falling back to the raw type; several show
            // a formatted count.
            Heading = chosen.Length == 1
                ? Catalog.Type(chosen[0].Type)?.Name ?? chosen[0].Type
                : string.Format(CultureInfo.CurrentCulture, Strings.SelectedFixtures, chosen.Length);
            // The cast to a nullable type lets Common return null for mixed values, which Format
            // shows as blank.
            WidthText = Format(Common(chosen, static item => (Length?)item.Width));
            DepthText = Format(Common(chosen, static item => (Length?)item.Depth));
            HeightText = Format(Common(chosen, static item => (Length?)item.Height));
            ElevationText = Format(Common(chosen, static item => (Length?)item.Elevation));
            // A rotation of 45 shows as "45" and 12.5 as "12.5".
            RotationText = Common(chosen, static item => (double?)item.Rotation)?.ToString("0.#",
                CultureInfo.CurrentCulture) ?? "";
            LabelText = Common(chosen, static item => item.Label) ?? "";
            PlacesText = Common(chosen, static item => (int?)item.Places)?.ToString(CultureInfo.CurrentCulture) ?? "";
            PowerText = Common(chosen, static item => (decimal?)item.PowerWatts)?.ToString("0.##",
                CultureInfo.CurrentCulture) ?? "";
            PowerFactorText = Common(chosen, static item => (decimal?)item.PowerFactor)?.ToString("0.###",
                CultureInfo.CurrentCulture) ?? "";
            // Lumens and general lighting are compared over lights only, so non-light fixtures in
            // the selection do not make those fields look mixed.
            var lights = chosen.Where(item => Catalog.Type(item.Type)?.Discipline == FixtureDiscipline.Lighting).ToArray();
            HasLights = lights.Length > 0;
            var disciplines = chosen.Select(item => Catalog.Type(item.Type)?.Discipline).ToHashSet();
            // Power is shown for these disciplines, or for any fixture that already has a positive
            // wattage.
            HasPower = disciplines.Overlaps([FixtureDiscipline.Plumbing, FixtureDiscipline.Heating,
                FixtureDiscipline.ElectricalSocket, FixtureDiscipline.Lighting]) || chosen.Any(item => item.PowerWatts > 0m);
            HasSockets = disciplines.Contains(FixtureDiscipline.ElectricalSocket) || chosen.Any(item => item.Places > 1);
            // Types missing from the catalog give a null discipline, which also counts as
            // non-furnishing here.
            HasBathroomSettings = disciplines.Any(discipline => discipline != FixtureDiscipline.Furnishing);
            LumensText = Common(lights, static item => (decimal?)item.LuminousFluxLumens)?.ToString("0.##",
                CultureInfo.CurrentCulture) ?? "";
            IncludedInGeneralLighting = Common(lights, static item => (bool?)item.IncludedInGeneralLighting);
            ServiceDepthText = Format(Common(chosen, static item => (Length?)item.ServiceDepth));
            StandsOnLegs = Common(chosen, static item => (bool?)item.StandsOnLegs);
            PriceText = Common(chosen, static item => (decimal?)item.PurchasePrice)?.ToString("0.##", CultureInfo.CurrentCulture) ?? "";
            // The no-owner entry is always first, which makes Owners[0] the fallback below.
            var options = new List<Choice<FixtureId?>> { new((FixtureId?)null, Strings.FixtureNoOwner) };
            // Candidates are furnishing or plumbing fixtures outside the selection, labelled by
            // label, then catalog name, then raw type.
            options.AddRange(all.Values.Where(item => !fixtures.Contains(item.Id) && Catalog.Type(item.Type)?.Discipline is
                    FixtureDiscipline.Furnishing or FixtureDiscipline.Plumbing).Select(item =>
                new Choice<FixtureId?>(item.Id, item.Label ?? Catalog.Type(item.Type)?.Name ?? item.Type)));
            Owners = options;
            // Null both when fixtures have no owner and when their owners differ; both cases
            // select the no-owner entry.
            var ownerId = Common(chosen, static item => item.AttachedTo);
            // Raised before Owner is set so the bound list already holds the item being selected.
            OnPropertyChanged(nameof(Owners));
            Owner = Owners.FirstOrDefault(choice => choice.Value.Equals(ownerId)) ?? Owners[0];
            Error = null;
            // These flags and captions are plain properties, so their notifications are raised by
            // hand.
            OnPropertyChanged(nameof(HasSelection));
            OnPropertyChanged(nameof(HasLights));
            OnPropertyChanged(nameof(HasPower));
            OnPropertyChanged(nameof(HasSockets));
            OnPropertyChanged(nameof(HasBathroomSettings));
            OnPropertyChanged(nameof(Heading));
            OnPropertyChanged(nameof(PowerCaption));
        }
        finally { refreshing = false; }
    }

    /// <summary>Updates the power or the power factor of the selected fixtures.</summary>
    private void ApplyPower(string value, bool factor)
    {
        // A comma is swapped for a point, so "0,95" parses as 0.95. The styles admit no sign or
        // exponent. The factor must lie in (0, 1] and watts must be at least zero, so "0" is
        // rejected as a factor but accepted as watts.
        if (refreshing || value.Length == 0) return;
        if (decimal.TryParse(value.Replace(',', '.'), NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out var amount) &&
            (factor ? amount is > 0m and <= 1m : amount >= 0m))
            Apply(item => factor ? item with { PowerFactor = amount } : item with { PowerWatts = amount });
        else Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    private static string Format(Length? length) => length?.Format() ?? "";

    /// <summary>Updates a dimension, ignoring blank values for mixed fields.</summary>
    private void ApplyLength(string text, bool positive, Func<Fixture, Length, Fixture> change)
    {
        // Width and depth pass positive, so they need a length above zero; the other callers also
        // accept zero.
        if (refreshing || text.Length == 0) return;
        if (Length.TryParse(text, out var length) &&
            (positive ? length.IsPositive : length >= Length.Zero))
            Apply(item => change(item, length));
        else Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
    }

    /// <summary>Applies one supported change to every selected fixture.</summary>
    private void Apply(Func<Fixture, Fixture> change)
    {
        if (refreshing || fixtures.Length == 0) return;
        Error = null;
        // The local copy keeps the lambda and both log lines on the selection as it was when the
        // edit began.
        var selected = fixtures;
        AppLog.Information("Edit fixture properties for {Fixtures}", string.Join(",", selected));
        try
        {
            // One EditPlan call makes the whole multi-fixture change a single undo step; SetItem
            // is folded over the immutable dictionary, skipping ids the plan no longer has.
            document().EditPlan(plan => plan with
            {
                Fixtures = selected.Where(plan.Fixtures.ContainsKey).Aggregate(plan.Fixtures,
                    (current, id) => current.SetItem(id, change(current[id])))
            }, Strings.UndoFixture);
        }
        catch (Exception exception)
        {
            // Failures are logged and surfaced through Error instead of propagating to the binding
            // that set the field.
            AppLog.Error(exception, "Cannot edit fixture properties for {Fixtures}", string.Join(",", selected));
            Error = Strings.OperationFailed;
        }
    }

    /// <summary>
    /// Returns the first fixture's value when all are equal by the default comparer, else default;
    /// widths 600 and 600 give 600, 600 and 800 give null. Callers cast value types to nullable so
    /// default means null rather than zero.
    /// </summary>
    private static T? Common<T>(IReadOnlyList<Fixture> chosen, Func<Fixture, T?> read)
    {
        if (chosen.Count == 0) return default;
        var first = read(chosen[0]);
        return chosen.All(item => EqualityComparer<T?>.Default.Equals(read(item), first)) ? first : default;
    }

    partial void OnWidthTextChanged(string? value) => ApplyLength(value!, true, (item, length) => item with { Width = length });
    partial void OnDepthTextChanged(string? value) => ApplyLength(value!, true, (item, length) => item with { Depth = length });
    /// <summary>
    /// Height and elevation may be zero.
    /// </summary>
    partial void OnHeightTextChanged(string? value) => ApplyLength(value!, false, (item, length) => item with { Height = length });
    partial void OnElevationTextChanged(string? value) => ApplyLength(value!, false, (item, length) => item with { Elevation = length });

    partial void OnRotationTextChanged(string? value)
    {
        if (refreshing || value!.Length == 0) return;
        // Float accepts a sign and an exponent, and IsFinite rejects infinities and NaN. The value
        // is then normalized into [0, 360): -90 becomes (-90 % 360 + 360) % 360 = 270, and 450
        // becomes 90.
        if (double.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var degrees) && double.IsFinite(degrees))
            Apply(item => item with { Rotation = (degrees % 360d + 360d) % 360d });
        else Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    /// <summary>
    /// Unlike the other fields, an empty or blank label is applied and clears the label to null;
    /// other text is trimmed.
    /// </summary>
    partial void OnLabelTextChanged(string? value) { if (!refreshing) Apply(item => item with
        { Label = string.IsNullOrWhiteSpace(value!) ? null : value.Trim() }); }

    partial void OnPlacesTextChanged(string? value)
    {
        if (refreshing || value!.Length == 0) return;
        // Parsed with the current culture and limited to 1 through 12 places.
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out var places) && places is >= 1 and <= 12)
            Apply(item => item with { Places = places });
        else Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnPowerTextChanged(string? value) => ApplyPower(value!, false);
    partial void OnPowerFactorTextChanged(string? value) => ApplyPower(value!, true);

    partial void OnLumensTextChanged(string? value)
    {
        if (refreshing || string.IsNullOrWhiteSpace(value)) return;
        // Trimmed and capped at one billion; only lighting fixtures change, and others are
        // returned as they were.
        if (decimal.TryParse(value.Trim().Replace(',', '.'), NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out var lumens) && lumens is >= 0m and <= 1_000_000_000m)
            Apply(item => Catalog.Type(item.Type)?.Discipline == FixtureDiscipline.Lighting
                ? item with { LuminousFluxLumens = lumens } : item);
        else Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnIncludedInGeneralLightingChanged(bool? value)
    {
        // Null is the mixed state and is not applied.
        if (refreshing || value is not { } included) return;
        Apply(item => Catalog.Type(item.Type)?.Discipline == FixtureDiscipline.Lighting
            ? item with { IncludedInGeneralLighting = included } : item);
    }

    partial void OnServiceDepthTextChanged(string? value) => ApplyLength(value!, false, (item, length) => item with { ServiceDepth = length });
    /// <summary>
    /// Null is the mixed state and is not applied.
    /// </summary>
    partial void OnStandsOnLegsChanged(bool? value) { if (!refreshing && value is { } legs) Apply(item => item with { StandsOnLegs = legs }); }

    partial void OnPriceTextChanged(string? value)
    {
        if (refreshing || value!.Length == 0) return;
        // The price must be zero or more.
        if (decimal.TryParse(value.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var price) && price >= 0m)
            Apply(item => item with { PurchasePrice = price });
        else Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnOwnerChanged(Choice<FixtureId?>? value)
    {
        if (refreshing || value is null || fixtures.Length == 0) return;
        foreach (var fixture in fixtures)
        {
            // For each selected fixture, the owner chain is walked upward from the new owner.
            // Meeting the fixture, or an id already seen, rejects the change with no edit. For
            // example, giving A the owner B while B is attached to A reaches A. Choosing no owner
            // skips the loop.
            var seen = new HashSet<FixtureId>();
            for (var current = value.Value; current is not null; current = document().Plan.Fixtures.TryGetValue(
                current.Value, out var item) ? item.AttachedTo : null)
                if (current == fixture || !seen.Add(current.Value)) { Error = Strings.FixtureOwnerCycle; return; }
        }
        // Every selected fixture gets the same owner in one undo step.
        Apply(item => item with { AttachedTo = value.Value });
    }
}
