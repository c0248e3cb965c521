/*
 * Edits the heating, cooling and ventilation design of one plan room, holding every number as
 * current-culture text so the form keeps what the user typed. Show copies the room's stored
 * climate record into those fields and rebuilds the wall choices, envelope rows and calculated
 * summary, using a flag so a nested call does nothing. The commands parse the text back to
 * decimals and pass a transform to Change, which applies it as one undoable plan edit through the
 * document accessor. After a successful edit each command reloads the room through Show, so the
 * fields then show the stored values reformatted. A failed parse or edit only sets Error and
 * leaves the typed text in place, and the ventilation reference fills fields without storing them
 * until Apply runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed partial class RoomClimateViewModel : ObservableObject
{
    /// <summary>
    /// Called on every use rather than read once, so each read sees whatever document the delegate
    /// returns at that moment.
    /// </summary>
    private readonly System.Func<ProjectDocument> document;
    /// <summary>
    /// Null while no room is loaded; every command returns early in that case, and IsAvailable is
    /// derived from it.
    /// </summary>
    private RoomId? roomId;
    /// <summary>
    /// True only while Show is running, so a Show call made during loading returns at once instead
    /// of reloading half-set fields.
    /// </summary>
    private bool refreshing;

    /// <summary>Whether a room is loaded to edit.</summary>
    public bool IsAvailable => roomId is not null;

    public RoomClimateViewModel(System.Func<ProjectDocument> document)
    {
        this.document = document;
        // One choice per enum value in declaration order, labelled through ReferenceName.
        VentilationReferences = [.. System.Enum.GetValues<VentilationReferenceKind>().Select(
            kind => new Choice<VentilationReferenceKind>(kind, ReferenceName(kind)))];
        // The floor heating panel gets the same accessor and is loaded from Show with the same
        // room.
        FloorHeating = new FloorHeatingViewModel(document);
        // Enum order matters: NewEnvelope takes the first entry as the default kind.
        EnvelopeKinds = [.. System.Enum.GetValues<EnvelopeKind>().Select(kind => new Choice<EnvelopeKind>(kind, KindName(kind)))];
        // Show picks the stored method from this list with Single, so a stored method must be one
        // of these two entries.
        DeltaMethods = [
            new Choice<RadiatorDeltaMethod>(RadiatorDeltaMethod.Arithmetic, Strings.ClimateArithmetic),
            new Choice<RadiatorDeltaMethod>(RadiatorDeltaMethod.Logarithmic, Strings.ClimateLogarithmic),
        ];
        // Empty until the first Show fills them from a room.
        Walls = [];
        Envelopes = [];
        Summary = "";
    }

    /// <summary>Sources offered by ventilation reference setup.</summary>
    public IReadOnlyList<Choice<VentilationReferenceKind>> VentilationReferences { get; }

    /// <summary>Selected ventilation reference.</summary>
    [ObservableProperty] private Choice<VentilationReferenceKind>? ventilationReference;

    /// <summary>Apartment interior volume for references that require it.</summary>
    [ObservableProperty] private string apartmentVolume = "";

    /// <summary>Airflow per square metre of living floor.</summary>
    [ObservableProperty] private string airflowPerSquareMetre = "0";

    /// <summary>
    /// True only for the natural living reference; the command itself asks the domain reference
    /// whether a volume is needed.
    /// </summary>
    public bool RequiresApartmentVolume => VentilationReference?.Value == VentilationReferenceKind.LivingNatural;

    public string VentilationReferenceHint => VentilationReference is null ? Strings.VentilationChoose : ReferenceHint(VentilationReference.Value);

    /// <summary>
    /// The two computed properties depend on the selection but are not generated fields, so their
    /// change notices are raised here by hand.
    /// </summary>
    partial void OnVentilationReferenceChanged(Choice<VentilationReferenceKind>? value)
    {
        OnPropertyChanged(nameof(RequiresApartmentVolume));
        OnPropertyChanged(nameof(VentilationReferenceHint));
    }

    /// <summary>
    /// The default arm covers the mechanical living reference and any value not listed.
    /// </summary>
    public static string ReferenceName(VentilationReferenceKind kind) => kind switch
    {
        VentilationReferenceKind.Storage => Strings.VentilationStorage,
        VentilationReferenceKind.ElectricKitchen => Strings.VentilationElectricKitchen,
        VentilationReferenceKind.GasKitchen => Strings.VentilationGasKitchen,
        VentilationReferenceKind.Bathroom => Strings.VentilationBathroom,
        VentilationReferenceKind.ToiletLaundry => Strings.VentilationToilet,
        VentilationReferenceKind.LivingArea => Strings.VentilationLivingArea,
        VentilationReferenceKind.LivingNatural => Strings.VentilationLivingNatural,
        _ => Strings.VentilationLivingMechanical,
    };

    /// <summary>
    /// Storage, both kitchen kinds other than gas, bathroom and toilet all fall to the default
    /// apartment condition text.
    /// </summary>
    public static string ReferenceHint(VentilationReferenceKind kind) => kind switch
    {
        VentilationReferenceKind.LivingArea => Strings.VentilationAreaCondition,
        VentilationReferenceKind.LivingNatural => Strings.VentilationNaturalCondition,
        VentilationReferenceKind.LivingMechanical => Strings.VentilationMechanicalCondition,
        VentilationReferenceKind.GasKitchen => Strings.VentilationGasCondition,
        _ => Strings.VentilationApartmentCondition,
    };

    [RelayCommand]
    private void UseVentilationReference()
    {
        // Nothing happens without a loaded room and a chosen reference; no error is shown.
        if (roomId is null || VentilationReference is null) return;
        var selected = VentilationReference.Value;
        var reference = ZenriZo.Domain.Model.VentilationReference.Of(selected);
        // The volume is parsed only when the reference needs it; otherwise it stays null and no
        // range check applies.
        var volume = reference.RequiresApartmentVolume ? Parse(ApartmentVolume) : null;
        // A null volume fails the pattern, so blank or unparseable text is rejected as well as 0,
        // negatives and anything above 1,000,000; "1000000" still passes.
        if (reference.RequiresApartmentVolume && volume is not (> 0 and <= 1000000))
        {
            Invalid();
            return;
        }
        // Applied to a fresh default record, so the results depend only on the reference and the
        // volume, not on the room's stored climate.
        var values = reference.Apply(new RoomClimate(), volume);
        // These four fields are only filled in the form; nothing is stored until Apply parses and
        // saves them.
        RequiredAirChanges = Format(values.RequiredAirChanges);
        AirflowPerPerson = Format(values.AirflowPerPerson);
        AirflowPerSquareMetre = Format(values.AirflowPerSquareMetre);
        MinimumAirflow = Format(values.MinimumAirflow);
        // With a volume of 150 and apartment air changes of 0.5, the tail reads "; V=150 м³;
        // 0.5×V=" followed by the minimum airflow the reference returned.
        VentilationSource = $"{ReferenceName(selected)}. {ReferenceHint(selected)} {reference.Source}" +
            (volume is null ? "" : $"; V={Format(volume.Value)} м³; {Format(reference.ApartmentAirChanges)}×V={Format(values.MinimumAirflow)} м³/ч");
        // Choosing a reference switches the room into the ventilation total and clears any earlier
        // error.
        VentilationEnabled = true;
        Error = null;
    }

    public FloorHeatingViewModel FloorHeating { get; }

    public IReadOnlyList<Choice<EnvelopeKind>> EnvelopeKinds { get; }

    public IReadOnlyList<Choice<RadiatorDeltaMethod>> DeltaMethods { get; }

    /// <summary>Room walls with their current faces. Free rooms can only use manual areas.</summary>
    [ObservableProperty] public partial IReadOnlyList<Choice<Guid?>> Walls { get; private set; }

    /// <summary>Separate envelope areas of the room.</summary>
    [ObservableProperty] public partial IReadOnlyList<Choice<EnvelopeElement>> Envelopes { get; private set; }

    /// <summary>Selected envelope row; null creates a new one.</summary>
    [ObservableProperty] private Choice<EnvelopeElement>? selectedEnvelope;

    /// <summary>Envelope class of the edited row.</summary>
    [ObservableProperty] private Choice<EnvelopeKind>? envelopeKind;

    /// <summary>Measured wall, or the manual-area entry.</summary>
    [ObservableProperty] private Choice<Guid?>? envelopeWall;

    /// <summary>Method used for the radiator temperature difference.</summary>
    [ObservableProperty] private Choice<RadiatorDeltaMethod>? deltaMethod;

    /// <summary>Name of the edited envelope row.</summary>
    [ObservableProperty] private string envelopeName = "";

    /// <summary>Clear envelope area; wall length is not calculated automatically.</summary>
    [ObservableProperty] private string envelopeArea = "0";

    /// <summary>Heat transmittance of the envelope element.</summary>
    [ObservableProperty] private string transmittance = "0";

    /// <summary>Orientation and solar factors of the element.</summary>
    [ObservableProperty] private string directionFactor = "1";
    [ObservableProperty] private string solarFactor = "1";

    /// <summary>Adjacent space temperature; blank when there is none.</summary>
    [ObservableProperty] private string adjacentTemperature = "";

    /// <summary>Evidence for this specific area, wall, or drawing label.</summary>
    [ObservableProperty] private string envelopeSource = "";

    /// <summary>Whether the room is included in apartment total heating.</summary>
    [ObservableProperty] private bool heatingEnabled;

    /// <summary>Whether the room is included in apartment total cooling.</summary>
    [ObservableProperty] private bool coolingEnabled;

    /// <summary>Whether outside air is part of apartment total ventilation.</summary>
    [ObservableProperty] private bool ventilationEnabled;

    /// <summary>Where the room transmission inputs were taken from.</summary>
    [ObservableProperty] private string heatingSource = "";

    /// <summary>Independent evidence for the fitted radiator rating.</summary>
    [ObservableProperty] private string radiatorSource = "";

    /// <summary>Where the room cooling calculation inputs were taken from.</summary>
    [ObservableProperty] private string coolingSource = "";

    /// <summary>Where the room ventilation calculation inputs were taken from.</summary>
    [ObservableProperty] private string ventilationSource = "";

    /// <summary>Calculated output with reasons for missing values.</summary>
    [ObservableProperty] public partial string Summary { get; private set; }

    /// <summary>Message for the last invalid or failed change.</summary>
    [ObservableProperty] public partial string? Error { get; private set; }

    [ObservableProperty] private string insideTemperature = "20";
    [ObservableProperty] private string outsideTemperature = "-20";
    [ObservableProperty] private string airChanges = "0";
    [ObservableProperty] private string airDensity = "1.2";
    [ObservableProperty] private string airHeatCapacity = "1005";
    [ObservableProperty] private string heatingReservePercent = "0";
    [ObservableProperty] private string supplyTemperature = "75";
    [ObservableProperty] private string returnTemperature = "65";
    [ObservableProperty] private string ratedDelta = "50";
    [ObservableProperty] private string sectionWatts = "0";
    [ObservableProperty] private string exponent = "1.3";
    [ObservableProperty] private string coolingWattsPerSquareMetre = "0";
    [ObservableProperty] private string solarIrradiance = "0";
    [ObservableProperty] private string glazingSolarTransmittance = "0";
    [ObservableProperty] private string people = "0";
    [ObservableProperty] private string wattsPerPerson = "0";
    [ObservableProperty] private string equipmentWatts = "0";
    [ObservableProperty] private string coolingReservePercent = "0";
    [ObservableProperty] private string selectedCoolingWatts = "0";
    [ObservableProperty] private string requiredAirChanges = "0";
    [ObservableProperty] private string airflowPerPerson = "0";
    [ObservableProperty] private string minimumAirflow = "0";
    [ObservableProperty] private string selectedAirflow = "0";

    /// <summary>
    /// The default arm gives the manual label to every kind not listed.
    /// </summary>
    public static string KindName(EnvelopeKind kind) => kind switch
    {
        ZenriZo.Domain.Model.EnvelopeKind.Wall => Strings.ClimateWall,
        ZenriZo.Domain.Model.EnvelopeKind.Glazing => Strings.ClimateGlazing,
        ZenriZo.Domain.Model.EnvelopeKind.Ceiling => Strings.ClimateCeiling,
        ZenriZo.Domain.Model.EnvelopeKind.Floor => Strings.ClimateFloor,
        _ => Strings.ClimateManual,
    };

    /// <summary>Loads a room without dirtying the document.</summary>
    public void Show(Room? room)
    {
        // Guards against a nested load while fields are being set below.
        if (refreshing) return;
        // True when moving to another room, including from or to no room at all.
        var changed = roomId != room?.Id;
        // On the same room the current row id is kept so the same envelope row can be reselected
        // after the list is rebuilt.
        var selected = changed ? null : SelectedEnvelope?.Value.Id;
        roomId = room?.Id;
        refreshing = true;
        try
        {
            // A room with no stored climate shows the defaults of a new record.
            var design = room?.Climate ?? new RoomClimate();
            HeatingEnabled = design.HeatingEnabled;
            CoolingEnabled = design.CoolingEnabled;
            VentilationEnabled = design.VentilationEnabled;
            HeatingSource = design.HeatingSource;
            RadiatorSource = design.RadiatorSource;
            CoolingSource = design.CoolingSource;
            VentilationSource = design.VentilationSource;
            InsideTemperature = Format(design.InsideTemperature);
            OutsideTemperature = Format(design.OutsideTemperature);
            AirChanges = Format(design.AirChanges);
            AirDensity = Format(design.AirDensity);
            AirHeatCapacity = Format(design.AirHeatCapacity);
            HeatingReservePercent = Format(design.HeatingReservePercent);
            SupplyTemperature = Format(design.SupplyTemperature);
            ReturnTemperature = Format(design.ReturnTemperature);
            RatedDelta = Format(design.RatedDelta);
            SectionWatts = Format(design.SectionWatts);
            Exponent = Format(design.Exponent);
            CoolingWattsPerSquareMetre = Format(design.CoolingWattsPerSquareMetre);
            SolarIrradiance = Format(design.SolarIrradiance);
            GlazingSolarTransmittance = Format(design.GlazingSolarTransmittance);
            People = Format(design.People);
            WattsPerPerson = Format(design.WattsPerPerson);
            EquipmentWatts = Format(design.EquipmentWatts);
            CoolingReservePercent = Format(design.CoolingReservePercent);
            SelectedCoolingWatts = Format(design.SelectedCoolingWatts);
            AirflowPerSquareMetre = Format(design.AirflowPerSquareMetre);
            RequiredAirChanges = Format(design.RequiredAirChanges);
            AirflowPerPerson = Format(design.AirflowPerPerson);
            MinimumAirflow = Format(design.MinimumAirflow);
            SelectedAirflow = Format(design.SelectedAirflow);
            // Single needs exactly one matching entry in the two-entry method list.
            DeltaMethod = DeltaMethods.Single(choice => choice.Value == design.DeltaMethod);
            // Rooms are detected from the walls in the to-be plan view, and the room's outline is
            // looked up among them.
            var detected = RoomDetection.Detect(document().Walls, PlanView.ToBe);
            // The outline is null when there is no room or it matches no detected room, which
            // leaves only the manual entry.
            var outline = room is null ? null : RoomDetection.OutlineOf(room, detected);
            // The manual-area entry, with a null wall id, always comes first, so NewEnvelope's
            // first-entry default is manual.
            List<Choice<Guid?>> list = [new(null, Strings.ClimateAreaManual)];
            // DistinctBy keeps the first face of each wall, so a wall bordering the room twice is
            // listed once; numbering follows that order and lengths show in metres to two places,
            // for example 3.456 appears as "3.46 м".
            list.AddRange(outline is null
                ? []
                : RoomFaces.Of(document().Walls, WallGeometry.Build(document().Walls, PlanView.ToBe, document().Project.Floor(document().Floor).CeilingHeight), outline)
                    .DistinctBy(entry => entry.Wall.Id)
                    .Select((entry, index) => new Choice<Guid?>(entry.Wall.Id.Value, $"{Strings.AlbumWallNumber} {index + 1} · {entry.Face.Length.In(LengthUnit.Metre):0.##} м")));
            Walls = [.. list];
            // Rows are rebuilt from the stored envelope, each labelled with its element name.
            List<Choice<EnvelopeElement>> areas = [.. design.Envelope.Select(element => new Choice<EnvelopeElement>(element, element.Name))];
            Envelopes = [.. areas];
            // Reselects the kept row by id; after a room change or a removed row nothing matches
            // and the selection becomes null.
            SelectedEnvelope = Envelopes.FirstOrDefault(row => row.Value.Id == selected);
            // The envelope form and ventilation reference are reset only on a room change, so
            // reloads after a save keep them.
            if (changed)
            {
                NewEnvelope();
                VentilationReference = null;
                ApartmentVolume = "";
            }
            FloorHeating.Show(room);
            // The summary is computed from the whole plan with the floor's ceiling height, fixture
            // catalog and north angle; a null result is described as missing geometry.
            Summary = room is null ? "" : Describe(ClimateCalculation.OfRoom(
                document().Plan,
                room,
                document().Project.Floor(document().Floor).CeilingHeight,
                FixtureCatalog.Of(document().Project),
                document().Project.Floor(document().Floor).NorthAngle));
            Error = null;
            // IsAvailable is computed from roomId, so its change is announced by hand after the id
            // is set.
            OnPropertyChanged("IsAvailable");
        }
        finally { refreshing = false; }
    }

    /// <summary>
    /// Clears the form for a new row; a null selection makes the next save create a new id.
    /// </summary>
    [RelayCommand]
    private void NewEnvelope()
    {
        // The selection hook returns early on null, so it does not overwrite the defaults set
        // below.
        SelectedEnvelope = null;
        EnvelopeName = Strings.ClimateWall;
        EnvelopeKind = EnvelopeKinds[0];
        // After Show this is the manual-area entry; before any Show the list is empty and the wall
        // stays null.
        EnvelopeWall = Walls.FirstOrDefault();
        EnvelopeArea = "0";
        Transmittance = "0";
        DirectionFactor = "1";
        SolarFactor = "1";
        AdjacentTemperature = "";
        EnvelopeSource = "";
    }

    partial void OnSelectedEnvelopeChanged(Choice<EnvelopeElement>? value)
    {
        // Clearing the selection leaves the form fields as they are.
        if (value is not { Value: var element }) return;
        EnvelopeName = element.Name;
        // The kind list holds every enum value, so Single finds exactly one entry.
        EnvelopeKind = EnvelopeKinds.Single(choice => choice.Value == element.Kind);
        // A wall that is no longer among the room's faces falls back to the first entry, the
        // manual area.
        EnvelopeWall = Walls.FirstOrDefault(choice => choice.Value == element.Wall) ?? Walls.FirstOrDefault();
        EnvelopeArea = Format(element.Area);
        Transmittance = Format(element.Transmittance);
        DirectionFactor = Format(element.DirectionFactor);
        SolarFactor = Format(element.SolarFactor);
        AdjacentTemperature = element.AdjacentTemperature is { } adjacent ? Format(adjacent) : "";
        EnvelopeSource = element.Source;
    }

    [RelayCommand]
    private void SaveEnvelope()
    {
        // The room must still exist in the plan; otherwise the save is dropped without an error.
        if (roomId is not { } id || !document().Plan.Rooms.TryGetValue(id, out var room)) return;
        // Area, transmittance and both factors must parse; the adjacent temperature may be blank,
        // but any text there must parse.
        if (Parse(EnvelopeArea) is not { } area || Parse(Transmittance) is not { } loss ||
            Parse(DirectionFactor) is not { } direction || Parse(SolarFactor) is not { } solar ||
            (!string.IsNullOrWhiteSpace(AdjacentTemperature) && Parse(AdjacentTemperature) is null))
        {
            Invalid();
            return;
        }
        // Keeps the selected row's id so an edit replaces that row; a missing kind defaults to
        // wall and the manual entry gives a null wall.
        var element = new EnvelopeElement(
            SelectedEnvelope?.Value.Id ?? Guid.NewGuid(),
            EnvelopeName.Trim(),
            EnvelopeKind?.Value ?? ZenriZo.Domain.Model.EnvelopeKind.Wall,
            EnvelopeWall?.Value,
            area,
            loss,
            direction,
            string.IsNullOrWhiteSpace(AdjacentTemperature) ? null : Parse(AdjacentTemperature),
            EnvelopeSource.Trim()) { SolarFactor = solar };
        var current = room.Climate ?? new RoomClimate();
        // An index of -1 means the id is not yet in the stored envelope, so the element is
        // appended.
        var index = Array.FindIndex(current.Envelope.ToArray(), item => item.Id == element.Id);
        // Adding a row is refused once 256 exist, while editing an existing row is still allowed
        // at that count.
        if (!element.IsValid || (index < 0 && current.Envelope.Length >= 256)) { Invalid(); return; }
        // The transform works on the design read from the plan during the edit, not on the copy
        // read above.
        Change(id, design => design with { Envelope = index < 0 ? design.Envelope.Add(element) : design.Envelope.SetItem(index, element) });
        // A failed edit keeps the typed form; Change has already set the error.
        if (Error is not null) return;
        Show(document().Plan.Rooms[id]);
        // A new row had no previous selection for Show to keep, so it is reselected by id here,
        // which also reloads the form from the saved, trimmed values.
        SelectedEnvelope = Envelopes.FirstOrDefault(row => row.Value.Id == element.Id);
    }

    [RelayCommand]
    private void RemoveEnvelope()
    {
        // Needs both a loaded room and a selected row.
        if (roomId is not { } id || SelectedEnvelope is not { Value: var element }) return;
        // Filters by id, so only the selected row is removed.
        Change(id, design => design with { Envelope = [.. design.Envelope.Where(item => item.Id != element.Id)] });
        if (Error is not null) return;
        Show(document().Plan.Rooms[id]);
        // Show has dropped the selection because the id is gone; this also resets the form for a
        // new row.
        NewEnvelope();
    }

    [RelayCommand]
    private void Apply()
    {
        if (roomId is not { } id) return;
        // Each of the 24 text fields is parsed under its property name; the first one that fails
        // stops the command with an invalid error.
        Dictionary<string, decimal> values = [];
        foreach (var (name, text) in new[]
        {
            (nameof(InsideTemperature), InsideTemperature), (nameof(OutsideTemperature), OutsideTemperature), (nameof(AirChanges), AirChanges),
            (nameof(AirDensity), AirDensity), (nameof(AirHeatCapacity), AirHeatCapacity),
            (nameof(HeatingReservePercent), HeatingReservePercent), (nameof(SupplyTemperature), SupplyTemperature), (nameof(ReturnTemperature), ReturnTemperature),
            (nameof(RatedDelta), RatedDelta), (nameof(SectionWatts), SectionWatts), (nameof(Exponent), Exponent),
            (nameof(CoolingWattsPerSquareMetre), CoolingWattsPerSquareMetre), (nameof(SolarIrradiance), SolarIrradiance), (nameof(GlazingSolarTransmittance), GlazingSolarTransmittance),
            (nameof(People), People), (nameof(WattsPerPerson), WattsPerPerson), (nameof(EquipmentWatts), EquipmentWatts),
            (nameof(CoolingReservePercent), CoolingReservePercent), (nameof(SelectedCoolingWatts), SelectedCoolingWatts),
            (nameof(AirflowPerSquareMetre), AirflowPerSquareMetre), (nameof(RequiredAirChanges), RequiredAirChanges), (nameof(AirflowPerPerson), AirflowPerPerson),
            (nameof(MinimumAirflow), MinimumAirflow), (nameof(SelectedAirflow), SelectedAirflow)
        })
            if (Parse(text) is { } value) values[name] = value; else { Invalid(); return; }
        // People must be a whole number from 0 to 10000, so 2.5 fails because truncation gives 2;
        // this is what makes the int cast below exact.
        if (values[nameof(People)] is < 0 or > 10000 || decimal.Truncate(values[nameof(People)]) != values[nameof(People)])
        {
            Invalid();
            return;
        }
        // Starts from a default record, so the envelope and floor heating are absent here and must
        // come from the stored design.
        RoomClimate draft = new()
        {
            HeatingEnabled = HeatingEnabled,
            CoolingEnabled = CoolingEnabled,
            VentilationEnabled = VentilationEnabled,
            HeatingSource = HeatingSource.Trim(),
            RadiatorSource = RadiatorSource.Trim(),
            CoolingSource = CoolingSource.Trim(),
            VentilationSource = VentilationSource.Trim(),
            DeltaMethod = DeltaMethod?.Value ?? RadiatorDeltaMethod.Arithmetic,
            InsideTemperature = values[nameof(InsideTemperature)],
            OutsideTemperature = values[nameof(OutsideTemperature)],
            AirChanges = values[nameof(AirChanges)],
            AirDensity = values[nameof(AirDensity)],
            AirHeatCapacity = values[nameof(AirHeatCapacity)],
            HeatingReservePercent = values[nameof(HeatingReservePercent)],
            SupplyTemperature = values[nameof(SupplyTemperature)],
            ReturnTemperature = values[nameof(ReturnTemperature)],
            RatedDelta = values[nameof(RatedDelta)],
            SectionWatts = values[nameof(SectionWatts)],
            Exponent = values[nameof(Exponent)],
            CoolingWattsPerSquareMetre = values[nameof(CoolingWattsPerSquareMetre)],
            SolarIrradiance = values[nameof(SolarIrradiance)],
            GlazingSolarTransmittance = values[nameof(GlazingSolarTransmittance)],
            People = (int)values[nameof(People)],
            WattsPerPerson = values[nameof(WattsPerPerson)],
            EquipmentWatts = values[nameof(EquipmentWatts)],
            CoolingReservePercent = values[nameof(CoolingReservePercent)],
            SelectedCoolingWatts = values[nameof(SelectedCoolingWatts)],
            AirflowPerSquareMetre = values[nameof(AirflowPerSquareMetre)],
            RequiredAirChanges = values[nameof(RequiredAirChanges)],
            AirflowPerPerson = values[nameof(AirflowPerPerson)],
            MinimumAirflow = values[nameof(MinimumAirflow)],
            SelectedAirflow = values[nameof(SelectedAirflow)],
        };
        // The record's own validation runs before anything is stored.
        if (!draft.IsValid) { Invalid(); return; }
        // The stored envelope rows and floor heating are carried over from the plan, since this
        // form does not edit them.
        Change(id, current => draft with { Envelope = current.Envelope, FloorHeating = current.FloorHeating });
        if (Error is not null) return;
        // Reloads only if the room is still in the plan after the edit.
        if (document().Plan.Rooms.TryGetValue(id, out var room)) Show(room);
    }

    /// <summary>
    /// Applies one transform to the room's climate as a single plan edit under the climate undo
    /// label and sets Error from the outcome.
    /// </summary>
    private void Change(RoomId id, System.Func<RoomClimate, RoomClimate> change)
    {
        // A room without a stored climate is transformed from a default record; AppLog.Run
        // returning false means the edit failed.
        if (!AppLog.Run("Edit room climate design", () => document().EditPlan(plan => plan with
        {
            Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with { Climate = change(plan.Rooms[id].Climate ?? new()) }),
        }, Strings.ClimateUndo)))
        {
            // A failed edit keeps the panel contents as typed and only reports the error; callers
            // skip the reload while it is set.
            Error = Strings.OperationFailed;
            return;
        }
        // A successful edit clears any earlier error so the callers go on to reload.
        Error = null;
    }

    /// <summary>
    /// Logs and reports an invalid draft without touching any field, so the user can correct the
    /// text.
    /// </summary>
    private void Invalid()
    {
        AppLog.Warning("Invalid room climate draft");
        Error = Strings.ClimateInvalid;
    }

    /// <summary>
    /// Null means the text could not be read as a number, which every command treats as invalid
    /// input.
    /// </summary>
    private static decimal? Parse(string value) => FurnitureAccessInput.Parse(value);
    /// <summary>
    /// Prints up to 28 fractional digits without trailing zeros in the current culture, so 1.50
    /// shows as "1.5" and 20 as "20".
    /// </summary>
    private static string Format(decimal value) => value.ToString("0.############################", System.Globalization.CultureInfo.CurrentCulture);

    /// <summary>
    /// A null result means the room could not be measured and gives the geometry-missing text.
    /// </summary>
    public static string Describe(ClimateResult? result)
    {
        if (result is null) return Strings.ClimateGeometryMissing;
        // Optional results show to two decimal places, or the not-calculated text when absent.
        static string Number(decimal? value) => value is { } present ? present.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) : Strings.ClimateNotCalculated;
        // Area and volume are passed unformatted to the summary template; each missing-input code
        // then follows on its own line.
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ClimateSummary,
            result.Area, result.Volume, Number(result.HeatingWatts), Number(result.SectionOutput), Number(result.Sections),
            Number(result.CoolingWatts), Number(result.Airflow)) +
            (result.Missing.Count == 0 ? "" : Environment.NewLine + string.Join(Environment.NewLine, result.Missing.Select(MissingText)));
    }

    /// <summary>
    /// Both cooling codes share one text, and the default arm turns any other code, including
    /// unknown ones, into the ventilation-missing text.
    /// </summary>
    public static string MissingText(string code) => code switch
    {
        "ventilation-people" => Strings.VentilationPeopleMissing,
        "envelope-geometry" => Strings.ClimateEnvelopeGeometryMissing,
        "envelope-source" => Strings.ClimateEnvelopeSourceMissing,
        "heating-input" => Strings.ClimateHeatingInputMissing,
        "heating-air" => Strings.ClimateHeatingAirMissing,
        "heating-temperature" => Strings.ClimateTemperatureMissing,
        "radiator-rating" => Strings.ClimateRadiatorMissing,
        "cooling-input" or "cooling-glazing" => Strings.ClimateCoolingMissing,
        "geometry-range" => Strings.ClimateGeometryMissing,
        _ => Strings.ClimateVentilationMissing,
    };
}
