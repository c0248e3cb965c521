/*
 * Mirrors one room's lighting design as editable text fields. Show loads them and Apply writes
 * them back. Show copies the room's design, or a new default one when the room has none, into
 * strings, looks up the reference target for the room type, and builds the summary through
 * Describe. Apply parses the strings back into decimals, validates them, and replaces the room's
 * lighting through the document's undoable EditPlan. roomId links the two calls: Apply does
 * nothing until Show has loaded a room.
 */
using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Estimating;

namespace ZenriZo.App.ViewModels;

/// <summary>Edits and verifies room lighting.</summary>
public sealed partial class LightingDesignViewModel : ObservableObject
{
	/// <summary>
	/// The delegate is called on each use, so every step reads whatever document it returns at that
	/// moment.
	/// </summary>
	private readonly Func<ProjectDocument> document;
	private RoomId? roomId;
	/// <summary>Whether a room is loaded to edit.</summary>
	public bool IsAvailable => roomId is not null;
	/// <summary>
	/// When false, Apply stores null and removes the room's lighting design.
	/// </summary>
	[ObservableProperty] private bool enabled;
	[ObservableProperty] private bool useReferenceTarget = true;
	[ObservableProperty] private string target = "200";
	[ObservableProperty] private string targetSource = "";
	[ObservableProperty] private string plane = "0";
	[ObservableProperty] private string utilization = "";
	[ObservableProperty] private string maintenance = "";
	[ObservableProperty] private string sampleLumens = "0";
	[ObservableProperty] private string sampleWatts = "0";
	[ObservableProperty] public partial string Summary { get; private set; }
	[ObservableProperty] public partial string ReferenceTarget { get; private set; }
	[ObservableProperty] public partial string? Error { get; private set; }

	public LightingDesignViewModel(Func<ProjectDocument> document)
	{
		this.document = document;
		Summary = "";
		ReferenceTarget = "";
	}

	/// <summary>Loads the selected room's design or an explicit empty starting state.</summary>
	public void Show(Room room)
	{
		roomId = room?.Id;
		// A room without a design still fills the fields from a new LightingDesign's defaults, but
		// Enabled stays false so nothing is stored until it is switched on.
		var design = room?.Lighting ?? new();
		Enabled = room?.Lighting is not null;
		UseReferenceTarget = design.UseReferenceTarget;
		Target = Number(design.TargetLux);
		TargetSource = design.TargetSource;
		Plane = Number(design.WorkingPlaneMillimetres);
		// Blank text stands for an unset factor, and Apply turns blank back into null.
		Utilization = design.UtilizationFactor is { } u ? Number(u) : "";
		Maintenance = design.MaintenanceFactor is { } m ? Number(m) : "";
		SampleLumens = Number(design.SampleLumens);
		SampleWatts = Number(design.SampleWatts);
		var reference = LightingReference.BuiltIn.Target(room?.Type ?? RoomType.Unspecified);
		ReferenceTarget = reference is null ? Strings.LightNoTarget
			: string.Format(CultureInfo.CurrentCulture, Strings.LightReferenceTarget,
				reference.Lux, reference.Row);
		Summary = room is null ? "" : Describe(document(), room);
		Error = null;
		// IsAvailable is computed from roomId, so its change has to be announced by hand.
		OnPropertyChanged("IsAvailable");
	}

	/// <summary>Summarises verification and the resulting single-point sample.</summary>
	public static string Describe(ProjectDocument current, Room room)
	{
		if (room.Lighting is null) return Strings.LightDisabled;
		// A null outline means the detected rooms give no shape for this room, and no figures are
		// computed.
		var geometry = RoomDetection.OutlineOf(room,
			RoomDetection.Detect(current.Walls, PlanView.ToBe));
		if (geometry is null) return Strings.LightNotChecked;
		var calc = LightingCalculation.Of(current.Plan, room, geometry,
			FixtureCatalog.Of(current.Project), current.Project.Floor(current.Floor).CeilingHeight,
			CatalogFile.Of(current.Project));
		// Each optional result shows the not-checked text in place of a number, and the last
		// argument adds a not-checked note while the calculation is incomplete.
		return string.Format(CultureInfo.CurrentCulture, Strings.LightSummary,
			calc.Fixtures, Number(calc.Lumens), calc.AverageLux is { } a ? Number(a)
				: Strings.CableNotChecked, calc.TargetLux is { } t ? Number(t)
				: Strings.CableNotChecked, calc.RequiredLumens is { } l ? Number(l)
				: Strings.CableNotChecked, calc.RequiredCount is { } c ? Number(c)
				: Strings.CableNotChecked, calc.RequiredWatts is { } w ? Number(w)
				: Strings.CableNotChecked, calc.IsComplete ? "" : Strings.LightNotChecked);
	}

	[RelayCommand]
	private void Apply()
	{
		if (roomId is not { } id) return;
		LightingDesign? design = null;
		if (Enabled)
		{
			// Required fields must parse, while the two factors may be blank but not malformed.
			// Any failure sets Error and leaves the plan unchanged.
			if (Parse(Target) is not { } target || Parse(Plane) is not { } plane ||
				Parse(SampleLumens) is not { } lumens || Parse(SampleWatts) is not { } watts ||
				(!string.IsNullOrWhiteSpace(Utilization) && Parse(Utilization) is null) ||
				(!string.IsNullOrWhiteSpace(Maintenance) && Parse(Maintenance) is null))
			{ Error = Strings.LightInvalid; return; }
			design = new()
			{
				UseReferenceTarget = UseReferenceTarget,
				TargetLux = target,
				TargetSource = TargetSource.Trim(),
				WorkingPlaneMillimetres = plane,
				UtilizationFactor = string.IsNullOrWhiteSpace(Utilization) ? null : Parse(Utilization),
				MaintenanceFactor = string.IsNullOrWhiteSpace(Maintenance) ? null : Parse(Maintenance),
				SampleLumens = lumens,
				SampleWatts = watts
			};
			if (!design.IsValid) { Error = Strings.LightInvalid; return; }
		}
		// Only this room's Lighting is replaced. A false result from AppLog.Run is reported as a
		// failed operation.
		if (!AppLog.Run("Edit lighting design", () => document().EditPlan(
			plan => plan with { Rooms = plan.Rooms.SetItem(id, plan.Rooms[id] with { Lighting = design }) },
			Strings.UndoLightingDesign))) { Error = Strings.OperationFailed; return; }
		Error = null;
	}

	/// <summary>
	/// Commas become points, so "1,5" reads as 1.5. Only a decimal point is allowed, so "-3" or
	/// "1e2" gives null.
	/// </summary>
	private static decimal? Parse(string text)
		=> decimal.TryParse(text.Trim().Replace(',', '.'), NumberStyles.AllowDecimalPoint,
			CultureInfo.InvariantCulture, out var value) ? value : null;
	/// <summary>
	/// Shows at most two decimals in the current culture, for example 200.00 as "200". Parse
	/// accepts either separator, so the shown text reads back.
	/// </summary>
	private static string Number(decimal value) => value.ToString("0.##", CultureInfo.CurrentCulture);
}
