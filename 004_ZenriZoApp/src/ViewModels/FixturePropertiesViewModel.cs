using System.Collections.Immutable;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Owns the selected-fixture property form behind the view. Every edit is applied to all
/// selected drawn fixtures as one undoable plan change.
/// </summary>
public sealed partial class FixturePropertiesViewModel : ObservableObject
{
    /// <summary>
    /// Read on every use, so each call sees the document that is open at that moment.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    private FixtureId[] fixtures = [];
    /// <summary>
    /// Set while Show writes the fields. The generated change handlers run on every assignment, and
    /// this flag stops them from writing the displayed values back to the plan as edits.
    /// </summary>
    private bool refreshing;

    /// <summary>Builds the form bound to the open document.</summary>
    public FixturePropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        Bathroom = new BathroomFixtureViewModel(document);
        Openings = new FixtureOpeningsViewModel(document);
    }

    /// <summary>Bathroom fixture data of the selection.</summary>
    public BathroomFixtureViewModel Bathroom { get; }

    /// <summary>Flush in-wall connections of one selected appliance.</summary>
    public FixtureOpeningsViewModel Openings { get; }

    /// <summary>Fixture types of the project.</summary>
    public FixtureCatalog Catalog => FixtureCatalog.Of(document().Project);

    /// <summary>Drawn fixtures the selection can be attached to; the first entry means none.
    /// A fixture cannot hang off itself.</summary>
    public IReadOnlyList<Choice<FixtureId?>> Owners { get; private set; } = [];

    /// <summary>Whether at least one fixture is selected.</summary>
    public bool HasSelection => fixtures.Length > 0;

    /// <summary>Whether the selection holds lighting fixtures and gets the lighting controls.</summary>
    public bool HasLights { get; private set; }

    /// <summary>Whether the selection draws electric power — lighting, heating, domestic
    /// appliances or ventilation, or a fixture with a set wattage — and gets the electric power field.</summary>
    public bool HasPower { get; private set; }

    /// <summary>Whether the selection holds ventilation or electrical distribution fixtures, or a
    /// fixture with more than one place.</summary>
    public bool HasSockets { get; private set; }

    /// <summary>Whether the selection holds sanitary fixtures or fixtures standing in a bathroom
    /// and gets the bathroom settings.</summary>
    public bool HasBathroomSettings { get; private set; }

    /// <summary>Whether every selected fixture is fixed furnishing or an appliance and gets the
    /// footprint settings.</summary>
    public bool HasFootprintSettings { get; private set; }

    /// <summary>Caption of the power field: the installed heater power when every selected
    /// fixture is a heating fixture, otherwise the generic power.</summary>
    public string PowerCaption
    {
        get
        {
            // The length check is needed because All is true on an empty sequence. Without it, an
            // empty selection would get the heater caption.
            return fixtures.Length > 0
                && fixtures.All(id => Catalog.Type(document().Plan.Fixtures[id].Type)?.Discipline
                    == FixtureDiscipline.Heating)
                ? Strings.ClimateInstalledHeaterPower
                : Strings.FixturePower;
        }
    }

    /// <summary>Text of the header.</summary>
    public string Heading { get; private set; } = "";

    /// <summary>Width text.</summary>
    [ObservableProperty]
    public partial string WidthText { get; set; } = "";

    /// <summary>Depth text.</summary>
    [ObservableProperty]
    public partial string DepthText { get; set; } = "";

    /// <summary>Height text.</summary>
    [ObservableProperty]
    public partial string HeightText { get; set; } = "";

    /// <summary>Elevation text.</summary>
    [ObservableProperty]
    public partial string ElevationText { get; set; } = "";

    /// <summary>Rotation text.</summary>
    [ObservableProperty]
    public partial string RotationText { get; set; } = "";

    /// <summary>Inventory label text.</summary>
    [ObservableProperty]
    public partial string LabelText { get; set; } = "";

    /// <summary>Places text.</summary>
    [ObservableProperty]
    public partial string PlacesText { get; set; } = "";

    /// <summary>Electric power text.</summary>
    [ObservableProperty]
    public partial string PowerText { get; set; } = "";

    /// <summary>Power factor text.</summary>
    [ObservableProperty]
    public partial string PowerFactorText { get; set; } = "";

    /// <summary>Luminous flux, in lumens, of the selected lighting fixtures.</summary>
    [ObservableProperty]
    public partial string LumensText { get; set; } = "";

    /// <summary>
    /// Explicit membership in the electric general lighting of the selected lamps.
    /// </summary>
    [ObservableProperty]
    public partial bool? IncludedInGeneralLighting { get; set; }

    /// <summary>Service depth text.</summary>
    [ObservableProperty]
    public partial string ServiceDepthText { get; set; } = "";

    /// <summary>
    /// Whether the selected fixtures stand on legs; <c>null</c> while the selection is mixed.
    /// </summary>
    [ObservableProperty]
    public partial bool? StandsOnLegs { get; set; }

    /// <summary>Purchase price text.</summary>
    [ObservableProperty]
    public partial string PriceText { get; set; } = "";

    /// <summary>The drawn fixture this one hangs off: <c>null</c> is none.</summary>
    [ObservableProperty]
    public partial Choice<FixtureId?>? Owner { get; set; }

    /// <summary>Validation message; an empty or absent value means a valid field.</summary>
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>Refreshes the form for the selected drawn fixtures.</summary>
    public void Show(IEnumerable<FixtureId> selected)
    {
        // A Show call made while a refresh is still running is ignored, so the first refresh
        // finishes with its own selection.
        if (refreshing)
        {
            return;
        }

        ImmutableDictionary<FixtureId, Fixture> all = document().Plan.Fixtures;
        // Ids missing from the plan are dropped, so the indexer calls below cannot fail on them.
        fixtures = selected.Where(all.ContainsKey).ToArray();
        Fixture[] chosen = fixtures.Select(id => all[id]).ToArray();
        // Bathroom data is only shown for exactly one selected fixture. Otherwise it gets null.
        Bathroom.Show(chosen is [{ } single] ? single : null);
        Openings.Show(chosen.Length == 1 && Catalog.Type(chosen[0].Type)?.Discipline is
            FixtureDiscipline.Furniture or FixtureDiscipline.Appliance
            or FixtureDiscipline.Plumbing
            ? chosen[0]
            : null);

        refreshing = true;
        try
        {
            Heading = chosen.Length == 1
                ? (Catalog.Type(chosen[0].Type)?.Name ?? chosen[0].Type)
                : string.Format(CultureInfo.CurrentCulture, Strings.SelectedFixtures, chosen.Length);
            // The cast to a nullable type matters. For a plain value type, Common's default would
            // be zero, so a mixed selection would show 0 instead of an empty field. With the cast,
            // widths of 60 and 80 give null, which shows as "".
            WidthText = Format(Common(chosen, item => (Length?)item.Width));
            DepthText = Format(Common(chosen, item => (Length?)item.Depth));
            HeightText = Format(Common(chosen, item => (Length?)item.Height));
            ElevationText = Format(Common(chosen, item => (Length?)item.Elevation));
            RotationText = Common(chosen, item => (double?)item.Rotation)
                is double degrees
                ? degrees.ToString("0.#", CultureInfo.CurrentCulture)
                : "";
            LabelText = Common(chosen, item => item.Label) ?? "";
            PlacesText = Common(chosen, item => (int?)item.Places) is int places
                ? places.ToString(CultureInfo.CurrentCulture)
                : "";
            PowerText = Common(chosen, item => (decimal?)item.PowerWatts)
                is decimal watts
                ? watts.ToString("0.##", CultureInfo.CurrentCulture)
                : "";
            PowerFactorText = Common(chosen, item => (decimal?)item.PowerFactor)
                is decimal factor
                ? factor.ToString("0.###", CultureInfo.CurrentCulture)
                : "";
            Fixture[] lighting = chosen
                .Where(item => Catalog.Type(item.Type) is { Discipline: FixtureDiscipline.Lighting })
                .ToArray();
            HasLights = lighting.Length > 0;
            // A type missing from the catalog adds null here, and null matches none of the
            // disciplines tested below.
            HashSet<FixtureDiscipline?> disciplines = chosen
                .Select(item => Catalog.Type(item.Type)?.Discipline)
                .ToHashSet();
            HasPower = disciplines.Overlaps(
                [FixtureDiscipline.Lighting, FixtureDiscipline.Heating,
                 FixtureDiscipline.Appliance, FixtureDiscipline.Ventilation])
                || chosen.Any(item => item.PowerWatts > 0);
            HasSockets = disciplines.Overlaps(
                    [FixtureDiscipline.Ventilation, FixtureDiscipline.Electrics])
                || chosen.Any(item => item.Places > 1);
            HasBathroomSettings = disciplines.Contains(FixtureDiscipline.Plumbing)
                || chosen.Any(item => InBathroom(document().Plan, item));
            // The count check keeps an empty selection from passing All, which is true on an empty
            // set. A null discipline fails the pattern, so a single unknown type turns the
            // footprint settings off.
            HasFootprintSettings = disciplines.Count > 0
                && disciplines.All(discipline => discipline is
                    FixtureDiscipline.Furniture or FixtureDiscipline.Appliance);
            // Only lighting fixtures are read here, so an unlit fixture in a mixed selection does
            // not blank the shared lumen value.
            LumensText = Common(lighting, item => (decimal?)item.LuminousFluxLumens) is decimal lm
                ? lm.ToString("0.##", CultureInfo.CurrentCulture)
                : "";
            IncludedInGeneralLighting = Common(lighting, item => (bool?)item.IncludedInGeneralLighting);
            ServiceDepthText = Format(Common(chosen, item => (Length?)item.ServiceDepth));
            StandsOnLegs = Common(chosen, item => (bool?)item.StandsOnLegs);
            PriceText = Common(chosen, item => (decimal?)item.PurchasePrice) is decimal price
                ? price.ToString("0.##", CultureInfo.CurrentCulture)
                : "";
            List<Choice<FixtureId?>> owners = [new(null, Strings.FixtureNoOwner)];
            // Selected fixtures are left out, so none can be offered as its own host. The list is
            // limited to fixed furnishings and appliances.
            owners.AddRange(all.Values
                .Where(item => !fixtures.Contains(item.Id) && Catalog.Type(item.Type)?.Discipline is
                    FixtureDiscipline.Furniture or FixtureDiscipline.Appliance)
                .Select(item => new Choice<FixtureId?>(item.Id, item.Label ?? Catalog.Type(item.Type)?.Name
                    ?? item.Type)));
            Owners = owners;
            FixtureId? ownerId = Common(chosen, item => item.AttachedTo);
            // The new list is announced before Owner is set from it, so the view holds the
            // matching choices when the selection arrives.
            OnPropertyChanged(nameof(Owners));
            // A mixed or absent host makes ownerId null, which selects the first entry, meaning
            // none. The flag keeps this choice from being written back.
            Owner = Owners.FirstOrDefault(choice => choice.Value == ownerId) ?? Owners[0];
            Error = null;
            OnPropertyChanged(nameof(HasSelection));
            OnPropertyChanged(nameof(HasLights));
            OnPropertyChanged(nameof(HasPower));
            OnPropertyChanged(nameof(HasSockets));
            OnPropertyChanged(nameof(HasBathroomSettings));
            OnPropertyChanged(nameof(HasFootprintSettings));
            OnPropertyChanged(nameof(Heading));
            OnPropertyChanged(nameof(PowerCaption));
        }
        finally
        {
            refreshing = false;
        }
    }

    /// <summary>Applies an electric power field edit: the wattage or the power factor of the
    /// selected fixtures.</summary>
    private void ApplyPower(string value, bool factor)
    {
        // Empty text is ignored rather than rejected. This lets a field left blank for a mixed
        // selection stay untouched.
        if (refreshing || value.Length == 0)
        {
            return;
        }

        // The power factor must lie in (0, 1], so 0.85 is accepted and 0 or 1.2 are rejected.
        // Wattage may be zero.
        if (NumberField.ParseDecimal(value, NumberStyles.AllowDecimalPoint) is { } amount
            && (factor ? amount > 0 && amount <= 1 : amount >= 0))
        {
            Apply(item => factor ? item with { PowerFactor = amount } : item with { PowerWatts = amount });
            return;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    /// <summary>Formats an optional length; empty when absent.</summary>
    private static string Format(Length? length) => length?.Format(LengthUnit.Millimetre) ?? "";

    /// <summary>Applies a length field: a positive one must be above zero, any other must not
    /// be negative.</summary>
    private void ApplyLength(string text, bool positive, Func<Fixture, Length, Fixture> change)
    {
        if (refreshing || text.Length == 0)
        {
            return;
        }

        // Width and depth must be above zero. Height, elevation and service depth may be zero.
        if (Length.TryParse(text, default(LengthUnit), out Length length)
            && (positive ? length.IsPositive : length >= Length.Zero))
        {
            Apply(item => change(item, length));
            return;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
    }

    /// <summary>Applies a property change to every selected fixture.</summary>
    private void Apply(Func<Fixture, Fixture> change)
    {
        if (refreshing || fixtures.Length == 0)
        {
            return;
        }

        // A valid edit clears any message left by an earlier bad entry.
        Error = null;
        // The ids are captured so the log and the edit use the same set, even if the selection
        // field is replaced while EditPlan runs.
        FixtureId[] selected = fixtures;
        AppLog.Information("Edit fixture properties for {Fixtures}", string.Join(",", selected));
        try
        {
            // All fixtures change in one EditPlan call, so the whole edit is a single undo step.
            // Ids deleted meanwhile are skipped inside the edit.
            document().EditPlan(
                plan => plan with
                {
                    Fixtures = selected.Where(plan.Fixtures.ContainsKey)
                        .Aggregate(plan.Fixtures, (current, id) => current.SetItem(id, change(current[id])))
                },
                Strings.UndoFixture);
        }
        catch (Exception exception)
        {
            AppLog.Error(exception, "Cannot edit fixture properties for {Fixtures}", string.Join(",", selected));
            // On failure the exception is logged and only a generic message reaches the form.
            Error = Strings.OperationFailed;
        }
    }

    /// <summary>Whether the fixture stands in a bathroom of the plan.</summary>
    private static bool InBathroom(PlanVariant plan, Fixture fixture)
    {
        // Rooms are detected from the walls on each call. The fixture counts as in a bathroom if
        // any detected area containing its position has a bathroom record.
        foreach (DetectedRoom area in RoomDetection.Detect(plan.Walls, PlanView.ToBe))
        {
            if (area.Contains(fixture.Position.ToVec2()))
            {
                Room? room = RoomDetection.RecordOf(area, plan.Rooms.Values);
                if (room is { Type: RoomType.Bathroom })
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>The value shared by every selected fixture; the default when they differ.</summary>
    private static T? Common<T>(IReadOnlyList<Fixture> chosen, Func<Fixture, T?> read)
    {
        if (chosen.Count == 0)
        {
            return default;
        }

        T? first = read(chosen[0]);
        // One differing value makes the result default, which is null for the nullable reads used
        // here.
        return chosen.All(item => EqualityComparer<T?>.Default.Equals(read(item), first)) ? first : default;
    }

    partial void OnWidthTextChanged(string value)
        => ApplyLength(value, true, (item, length) => item with { Width = length });

    partial void OnDepthTextChanged(string value)
        => ApplyLength(value, true, (item, length) => item with { Depth = length });

    partial void OnHeightTextChanged(string value)
        => ApplyLength(value, positive: false, (item, length) => item with { Height = length });

    partial void OnElevationTextChanged(string value)
        => ApplyLength(value, positive: false, (item, length) => item with { Elevation = length });

    partial void OnRotationTextChanged(string value)
    {
        if (refreshing || value.Length == 0)
        {
            return;
        }

        // Any non-finite result is rejected, so infinity or NaN can never reach the stored
        // rotation.
        if (NumberField.ParseDouble(value, NumberStyles.Float) is { } degrees && double.IsFinite(degrees))
        {
            // The remainder in C# keeps the sign of the dividend, so the value is shifted into [0,
            // 360). For example, -90 gives (-90 + 360) % 360 = 270, and 725 gives 5.
            Apply(item => item with { Rotation = (degrees % 360 + 360) % 360 });
            return;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnLabelTextChanged(string value)
    {
        if (!refreshing)
        {
            // Unlike the other text fields, blank text here is applied: it clears the label. Other
            // text is trimmed.
            Apply(item => item with { Label = string.IsNullOrWhiteSpace(value) ? null : value.Trim() });
        }
    }

    partial void OnPlacesTextChanged(string value)
    {
        if (refreshing || value.Length == 0)
        {
            return;
        }

        // Only 1 to 12 places are accepted.
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out int places)
            && places is >= 1 and <= 12)
        {
            Apply(item => item with { Places = places });
            return;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnPowerTextChanged(string value) => ApplyPower(value, factor: false);

    partial void OnPowerFactorTextChanged(string value) => ApplyPower(value, factor: true);

    partial void OnLumensTextChanged(string value)
    {
        if (refreshing || string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        if (NumberField.ParseDecimal(value, NumberStyles.AllowDecimalPoint) is { } lumens
            && lumens >= 0 && lumens <= 1_000_000_000m)
        {
            // In a mixed selection, only lighting fixtures receive the lumen value. Other fixtures
            // are passed through unchanged.
            Apply(item => Catalog.Type(item.Type) is { Discipline: FixtureDiscipline.Lighting }
                ? item with { LuminousFluxLumens = lumens }
                : item);
            return;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnIncludedInGeneralLightingChanged(bool? value)
    {
        // The indeterminate state of a mixed selection writes nothing. Only a definite true or
        // false is applied.
        if (!refreshing && value is { } included)
        {
            Apply(item => Catalog.Type(item.Type) is { Discipline: FixtureDiscipline.Lighting }
                ? item with { IncludedInGeneralLighting = included }
                : item);
        }
    }

    partial void OnServiceDepthTextChanged(string value)
        => ApplyLength(value, positive: false, (item, length) => item with { ServiceDepth = length });

    partial void OnStandsOnLegsChanged(bool? value)
    {
        if (!refreshing && value is { } legs)
        {
            Apply(item => item with { StandsOnLegs = legs });
        }
    }

    partial void OnPriceTextChanged(string value)
    {
        if (refreshing || value.Length == 0)
        {
            return;
        }

        if (NumberField.ParseDecimal(value, NumberStyles.AllowDecimalPoint) is { } price && price >= 0)
        {
            Apply(item => item with { PurchasePrice = price });
            return;
        }

        Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    partial void OnOwnerChanged(Choice<FixtureId?>? value)
    {
        if (refreshing || value is null || fixtures.Length == 0)
        {
            return;
        }

        // A fixture cannot hang off itself nor off a host that hangs off it.
        foreach (FixtureId selected in fixtures)
        {
            // The walk runs from the chosen host up its chain of hosts. Reaching a selected
            // fixture means the new link would close a loop.
            FixtureId? walk = value.Value;
            HashSet<FixtureId> seen = [];
            while (walk is { } id)
            {
                // The seen set ends the walk if the plan already holds a loop that does not pass
                // through the selection.
                if (id == selected || !seen.Add(id))
                {
                    Error = Strings.FixtureOwnerCycle;
                    return;
                }

                // A host id missing from the plan ends the chain.
                walk = document().Plan.Fixtures.TryGetValue(id, out Fixture? owner)
                    ? owner.AttachedTo
                    : null;
            }
        }

        // This runs only when no selected fixture was found up the chain. Choosing none always
        // passes, since its walk is empty.
        Apply(item => item with { AttachedTo = value.Value });
    }
}
