namespace ZenriZo.App.Sheets;

using System.Collections.Immutable;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Model;

/// <summary>
/// What a plan or Sheet presents. Named custom Sheets are one selectable entry in drawing order, but the standing plan,
/// Rooms, Survey Marks and finish Surface remain distinct concepts that can be combined.
/// </summary>
public sealed record SheetPresentation(PlanView View, bool ShowRooms, bool ShowSurveyMarks, ElementStatus? Emphasised)
{
    /// <summary>Demolition: existing only; Rooms and Survey Marks stay with the active plan.</summary>
    public static readonly SheetPresentation Survey = new(PlanView.AsIs, ShowRooms: false, ShowSurveyMarks: true, Emphasised: null);

    /// <summary>Finish plan: pale grey hatching behind rather than solid walls. Null means the standing plan.</summary>
    public FinishSurface? Finishes { get; init; }

    /// <summary>Washing laundry and appliance clearances.</summary>
    public bool ShowWorkZones { get; init; }

    /// <summary>Toilet and bath and shower basic access zones.</summary>
    public bool ShowBathroomZones { get; init; }

    /// <summary>Heater swing, flue and appliance access zones.</summary>
    public bool ShowHeatingZones { get; init; }

    /// <summary>Kitchen work triangle.</summary>
    public bool ShowKitchenTriangles { get; init; }

    /// <summary>Accepted fixtures shown as plain annotated footprints, never as services or openings.</summary>
    public ImmutableHashSet<FixtureDiscipline> Fixtures { get; init; } = ImmutableHashSet.Create<FixtureDiscipline>();

    /// <summary>Accepted layout shown only as planning context, in black instead of re-tinted to service colours.</summary>
    public ImmutableHashSet<FixtureDiscipline> BackgroundFixtures { get; init; } = ImmutableHashSet.Create<FixtureDiscipline>();

    /// <summary>Whether either electrical fixture discipline is presented, so a device can be selected at all (Sheets only).</summary>
    public bool ShowsElectrical => Fixtures.Contains(FixtureDiscipline.Electrics) || Fixtures.Contains(FixtureDiscipline.Communications);

    /// <summary>A named Sheet's annotations and select-to-edit layer. Null models the standing plan and every untagged annotation.</summary>
    public CustomSheetId? CustomSheet { get; init; }

    /// <summary>
    /// Fixture sheets leave out Rooms and Survey Marks and set no emphasis, so only the fixture
    /// sets are chosen by the caller.
    /// </summary>
    private static SheetPresentation FixtureSheet(ImmutableHashSet<FixtureDiscipline> shown, ImmutableHashSet<FixtureDiscipline> background) =>
        new(PlanView.ToBe, ShowRooms: false, ShowSurveyMarks: false, Emphasised: null) { Fixtures = shown, BackgroundFixtures = background };

    /// <summary>
    /// A built-in sheet's presentation. <paramref name="face"/> turns the survey sheet from the plan
    /// as it is to the plan to be; the other sheets always present the plan to be, the demolition
    /// sheet the plan as it is.
    /// </summary>
    public static SheetPresentation For(SheetKind kind, bool face) => kind switch
    {
        SheetKind.Survey => face ? Survey with { View = PlanView.ToBe } : Survey,
        SheetKind.Demolition => new(PlanView.AsIs, ShowRooms: false, ShowSurveyMarks: false, Emphasised: ElementStatus.Demolished),
        SheetKind.Partitions => new(PlanView.ToBe, ShowRooms: false, ShowSurveyMarks: false, Emphasised: ElementStatus.New),
        SheetKind.Rooms => new(PlanView.ToBe, ShowRooms: true, ShowSurveyMarks: false, Emphasised: null) { ShowHeatingZones = true },
        SheetKind.Furniture => FixtureSheet(
            [FixtureDiscipline.Furniture, FixtureDiscipline.Appliance, FixtureDiscipline.Other],
            [FixtureDiscipline.Plumbing, FixtureDiscipline.Heating]) with { ShowKitchenTriangles = true },
        SheetKind.Plumbing => FixtureSheet(
            [FixtureDiscipline.Plumbing, FixtureDiscipline.Heating, FixtureDiscipline.Ventilation],
            [FixtureDiscipline.Furniture, FixtureDiscipline.Appliance]) with { ShowBathroomZones = true },
        SheetKind.Electrics => FixtureSheet(
            [FixtureDiscipline.Electrics, FixtureDiscipline.Communications],
            [FixtureDiscipline.Furniture, FixtureDiscipline.Appliance, FixtureDiscipline.Plumbing, FixtureDiscipline.Heating,
                FixtureDiscipline.Lighting])
            with { ShowBathroomZones = true },
        SheetKind.Lighting => FixtureSheet(
            [FixtureDiscipline.Lighting],
            [FixtureDiscipline.Furniture, FixtureDiscipline.Appliance]),
        SheetKind.Rough => new(PlanView.ToBe, ShowRooms: true, ShowSurveyMarks: false, Emphasised: null) { ShowWorkZones = true },
        SheetKind.Flooring => new(PlanView.ToBe, ShowRooms: true, ShowSurveyMarks: false, Emphasised: null) { Finishes = FinishSurface.Floor },
        SheetKind.WallFinish => new(PlanView.ToBe, ShowRooms: true, ShowSurveyMarks: false, Emphasised: null) { Finishes = FinishSurface.Walls },
        SheetKind.Ceilings => new(PlanView.ToBe, ShowRooms: true, ShowSurveyMarks: false, Emphasised: null) { Finishes = FinishSurface.Ceiling },
        // The estimate and the control journal draw no plan of their own.
        _ => new(PlanView.ToBe, ShowRooms: false, ShowSurveyMarks: false, Emphasised: null),
    };

    /// <summary>A named Sheet, presenting Rooms only when its chosen plan is the fixture plan.</summary>
    public static SheetPresentation ForCustom(CustomSheet sheet) =>
        new(sheet.View, ShowRooms: sheet.View == PlanView.ToBe, ShowSurveyMarks: false, Emphasised: null) { CustomSheet = sheet.Id };

    /// <summary>Whether a note belongs on this presentation: the Sheet's own group, or — on a presentation showing Survey Marks — the untagged one.</summary>
    public bool ShowsNote(PlanNote note) => CustomSheet is { } own
        ? note.Sheet == own
        : ShowSurveyMarks && note.Sheet is null;
}
