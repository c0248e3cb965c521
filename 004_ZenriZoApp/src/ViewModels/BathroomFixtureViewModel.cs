/*
 * Edits the bathing source and bathroom equipment settings of one fixture through text, choice and
 * checkbox fields. Show records the fixture's id and copies its stored settings, or defaults, into
 * the fields. Apply parses and validates both sections and then replaces both on that fixture in a
 * single plan edit. Apply does nothing until Show has been given a fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>Editable bathroom source and equipment settings of one fixture.</summary>
public sealed partial class BathroomFixtureViewModel : ObservableObject
{
    /// <summary>
    /// Invoked on each use, so every read and edit goes to whatever document the delegate returns
    /// at that moment.
    /// </summary>
    private readonly Func<ProjectDocument> document;
    /// <summary>
    /// Set only by Show. A null here makes Apply return without doing anything.
    /// </summary>
    private FixtureId? fixtureId;
    /// <summary>Whether a fixture is loaded to edit.</summary>
    public bool IsAvailable => fixtureId is not null;

    [ObservableProperty] private bool sourceEnabled;
    /// <summary>
    /// Show picks an entry with First, so this list must hold every kind that can be stored, or
    /// Show throws.
    /// </summary>
    public IReadOnlyList<Choice<BathingKind>> Kinds { get; }
    [ObservableProperty] private Choice<BathingKind> kind;
    /// <summary>
    /// Numbers are held as text so that bad input can stay in the form and be rejected in Apply.
    /// Show overwrites these defaults.
    /// </summary>
    [ObservableProperty] private string basinWidth = "1600";
    [ObservableProperty] private string basinDepth = "700";
    [ObservableProperty] private string basinBottom = "0";
    [ObservableProperty] private string basinTop = "600";
    /// <summary>
    /// One outlet per line, written as along; across; height.
    /// </summary>
    [ObservableProperty] private string outlets = "";

    [ObservableProperty] private bool equipmentEnabled;
    public IReadOnlyList<Choice<BathroomEquipmentRole>> Roles { get; }
    [ObservableProperty] private Choice<BathroomEquipmentRole> role;
    [ObservableProperty] private string ingressProtection = "";
    [ObservableProperty] private string voltage = "0";
    [ObservableProperty] private bool directCurrent;
    /// <summary>
    /// Null values are copied into the equipment unchanged by both Show and Apply.
    /// </summary>
    [ObservableProperty] private bool? _fixed;
    [ObservableProperty] private bool? permanentConnection;
    [ObservableProperty] private bool? basicProtectionVerified;
    [ObservableProperty] private bool? approvedZone0;
    [ObservableProperty] private bool? approvedZone1;
    [ObservableProperty] private bool? powerSourceOutside01;
    [ObservableProperty] private bool? razorStandardVerified;
    [ObservableProperty] private bool? directSplashPossible;
    [ObservableProperty] private string evidence = "";
    /// <summary>
    /// Set to a resource message when Apply fails, and cleared by Show and by a successful Apply.
    /// </summary>
    [ObservableProperty] public partial string? Error { get; private set; }

    public BathroomFixtureViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
        Kinds = [new(BathingKind.Bath, Strings.BathKindBath), new(BathingKind.ShowerTray, Strings.BathKindTray), new(BathingKind.ShowerWithoutTray, Strings.BathKindNoTray)];
        Roles = [new(BathroomEquipmentRole.Automatic, Strings.BathRoleAuto), new(BathroomEquipmentRole.Load, Strings.BathRoleLoad), new(BathroomEquipmentRole.Socket, Strings.BathRoleSocket), new(BathroomEquipmentRole.Control, Strings.BathRoleControl), new(BathroomEquipmentRole.Junction, Strings.BathRoleJunction), new(BathroomEquipmentRole.RazorSupply, Strings.BathRoleRazor), new(BathroomEquipmentRole.Passive, Strings.BathRolePassive)];
    }

    /// <summary>Loads one fixture.</summary>
    public void Show(Fixture? fixture)
    {
        fixtureId = fixture?.Id;
        // With no stored bathing settings, the form is prefilled from the fixture's own width and
        // depth. With no fixture at all it uses 1600 by 700. A fixture whose catalog symbol is
        // Shower starts as ShowerTray, and every other fixture starts as Bath.
        BathingSettings source = fixture?.Bathing ?? new()
        {
            BasinWidth = fixture?.Width.Millimetres ?? 1600,
            BasinDepth = fixture?.Depth.Millimetres ?? 700,
            Kind = fixture is not null && FixtureCatalog.Of(document().Project).Type(fixture.Type)?.Symbol == FixtureSymbol.Shower ? BathingKind.ShowerTray : BathingKind.Bath
        };
        // The section is enabled only when settings are stored. Prefilled defaults are therefore
        // not saved unless the user turns the section on.
        SourceEnabled = fixture?.Bathing is not null;
        Kind = Kinds.First(choice => choice.Value == source.Kind);
        BasinWidth = BathroomInput.Number(source.BasinWidth);
        BasinDepth = BathroomInput.Number(source.BasinDepth);
        BasinBottom = BathroomInput.Number(source.BasinBottom);
        BasinTop = BathroomInput.Number(source.BasinTop);
        // Writes the rows in the same format that Apply splits, so unchanged text parses back to
        // the same outlets.
        Outlets = string.Join(Environment.NewLine, source.Outlets.Select(outlet => $"{BathroomInput.Number(outlet.Along)}; {BathroomInput.Number(outlet.Across)}; {BathroomInput.Number(outlet.Height)}"));

        BathroomEquipment equipment = fixture?.BathroomEquipment ?? new();
        EquipmentEnabled = fixture?.BathroomEquipment is not null;
        Role = Roles.First(choice => choice.Value == equipment.Role);
        IngressProtection = equipment.IngressProtection;
        Voltage = BathroomInput.Number(equipment.SupplyVoltage);
        DirectCurrent = equipment.DirectCurrent;
        Fixed = equipment.Fixed;
        PermanentConnection = equipment.PermanentConnection;
        BasicProtectionVerified = equipment.BasicProtectionVerified;
        ApprovedZone0 = equipment.ApprovedZone0;
        ApprovedZone1 = equipment.ApprovedZone1;
        PowerSourceOutside01 = equipment.PowerSourceOutside01;
        RazorStandardVerified = equipment.RazorStandardVerified;
        DirectSplashPossible = equipment.DirectSplashPossible;
        Evidence = equipment.Evidence;
        Error = null;
        // IsAvailable is computed rather than generated, so its change is raised by hand after
        // fixtureId changes.
        OnPropertyChanged(nameof(IsAvailable));
    }

    /// <summary>Writes only valid facts; disabled sections stay vacant.</summary>
    [RelayCommand]
    private void Apply()
    {
        // With no fixture loaded, Error keeps its previous value.
        if (fixtureId is not { } id)
        {
            return;
        }

        BathingSettings? source = null;
        if (SourceEnabled)
        {
            // Every parse failure and outlet text over 4000 characters give the same message. The
            // length check comes before any splitting.
            if (BathroomInput.Parse(BasinWidth) is not { } width || BathroomInput.Parse(BasinDepth) is not { } depth ||
                BathroomInput.Parse(BasinBottom) is not { } bottom || BathroomInput.Parse(BasinTop) is not { } top || Outlets.Length > 4000)
            {
                Error = Strings.BathInvalid;
                return;
            }

            List<WaterOutlet> parsed = [];
            // Splitting on both CR and LF and dropping empty entries accepts both kinds of line
            // ending and blank lines. Empty text yields no outlets.
            foreach (string row in Outlets.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] parts = row.Split(';', StringSplitOptions.TrimEntries);
                // For example, "1200; 300; 2000" gives three parts and one outlet. "1200; 300" or
                // a trailing semicolon gives the wrong count, which is an error.
                if (parts.Length != 3 || BathroomInput.Parse(parts[0]) is not { } along || BathroomInput.Parse(parts[1]) is not { } across || BathroomInput.Parse(parts[2]) is not { } height)
                {
                    Error = Strings.BathInvalid;
                    return;
                }
                parsed.Add(new(along, across, height));
            }

            source = new()
            {
                Kind = Kind?.Value ?? BathingKind.Bath,
                BasinWidth = width,
                BasinDepth = depth,
                BasinBottom = bottom,
                BasinTop = top,
                Outlets = [.. parsed]
            };
            // Parsed numbers can still form settings that the domain model rejects.
            if (!source.IsValid)
            {
                Error = Strings.BathInvalid;
                return;
            }
        }

        // Both sections are validated before any edit, so a failure in either one leaves the
        // fixture unchanged.
        BathroomEquipment? equipment = null;
        if (EquipmentEnabled)
        {
            // A blank ingress rating is allowed. A non-blank rating must be recognised by
            // WaterRatings after trimming.
            if (BathroomInput.Parse(Voltage) is not { } supply || (!string.IsNullOrWhiteSpace(IngressProtection) && BathroomRules.WaterRatings(IngressProtection.Trim()) is null))
            {
                Error = Strings.BathInvalid;
                return;
            }
            equipment = new()
            {
                Role = Role?.Value ?? BathroomEquipmentRole.Automatic,
                IngressProtection = IngressProtection.Trim(),
                SupplyVoltage = supply,
                DirectCurrent = DirectCurrent,
                Fixed = Fixed,
                PermanentConnection = PermanentConnection,
                BasicProtectionVerified = BasicProtectionVerified,
                ApprovedZone0 = ApprovedZone0,
                ApprovedZone1 = ApprovedZone1,
                PowerSourceOutside01 = PowerSourceOutside01,
                RazorStandardVerified = RazorStandardVerified,
                DirectSplashPossible = DirectSplashPossible,
                Evidence = Evidence.Trim()
            };
            if (!equipment.IsValid)
            {
                Error = Strings.BathInvalid;
                return;
            }
        }

        // Both properties are replaced in one edit, and a disabled section is written as null,
        // which clears whatever was stored. A false result from AppLog.Run is reported as a failed
        // operation.
        if (!AppLog.Run("Edit bathroom fixture settings", () => document().EditPlan(plan => plan with { Fixtures = plan.Fixtures.SetItem(id, plan.Fixtures[id] with { Bathing = source, BathroomEquipment = equipment }) }, Strings.UndoBathroom)))
        {
            Error = Strings.OperationFailed;
            return;
        }
        // Clears any message left by an earlier failed attempt.
        Error = null;
    }
}
