/*
 * Lets the user edit size, rotation, label and electrical panel settings of the selected plan
 * objects. Show reads the document's current plan, keeps only ids that still exist, and fills each
 * text field with the value all chosen objects share, or with empty text when they differ. Each
 * text change runs a generated handler that parses the text, sets Error on bad input, and
 * otherwise routes one change through Apply. Apply calls EditPlan once, so every edit covers the
 * whole selection as a single undo step. The refreshing flag stops Show's own field assignments
 * from being written back as edits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Numeric editing of the selected plan objects. Multi-selections show
/// shared values and apply one edit to every selected object, as one
/// undo step.
/// </summary>
public sealed partial class ObjectPropertiesViewModel : ObservableObject
{
    private readonly Func<ProjectDocument> document;

    /// <summary>
    /// Ids captured by the last Show call; edits apply to these until Show runs again.
    /// </summary>
    private PlanObjectId[] objects = [];
    /// <summary>
    /// Set only while Show fills the fields, so the change handlers return without editing.
    /// </summary>
    private bool refreshing;

    [ObservableProperty] private string widthText = "";
    [ObservableProperty] private string depthText = "";
    [ObservableProperty] private string rotationText = "";
    [ObservableProperty] private string labelText = "";
    [ObservableProperty] private string incomingModulesText = "";
    [ObservableProperty] private string modulesPerRowText = "";
    [ObservableProperty] private string panelReserveText = "";

    public ObjectPropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
    }

    public bool HasSelection => objects.Length > 0;

    /// <summary>True when every selected object is an electrical panel.</summary>
    public bool HasPanels =>
        objects.Length > 0 &&
        objects.All(id => !document().Plan.Objects.ContainsKey(id)
            || document().Plan.Objects[id].Kind == PlanObjectKind.ElectricalPanel);

    public string Heading =>
        string.Format(CultureInfo.CurrentCulture, Strings.SelectedObjects, objects.Length);

    /// <summary>Shows the editors for the selected objects (ids may be stale or unknown).</summary>
    public void Show(IEnumerable<PlanObjectId> selected)
    {
        var all = document().Plan.Objects;
        objects = [.. selected.Where(all.ContainsKey)];
        var chosen = objects.Select(id => all[id]).ToArray();
        refreshing = true;
        WidthText = Common<Length?>(chosen, item => item.Width)?.Format(LengthUnit.Millimetre) ?? "";
        DepthText = Common<Length?>(chosen, item => item.Depth)?.Format(LengthUnit.Millimetre) ?? "";
        RotationText = Common<double?>(chosen, item => item.Rotation)?.ToString("0.#", CultureInfo.CurrentCulture) ?? "";
        LabelText = Common(chosen, item => item.Label) ?? "";
        IncomingModulesText = Common<int?>(chosen,
                item => (item.ElectricalPanel ?? ElectricalPanelSettings.Default).IncomingModules)
            ?.ToString(CultureInfo.CurrentCulture) ?? "";
        ModulesPerRowText = Common<int?>(chosen,
                item => (item.ElectricalPanel ?? ElectricalPanelSettings.Default).ModulesPerRow)
            ?.ToString(CultureInfo.CurrentCulture) ?? "";
        PanelReserveText = Common<decimal?>(chosen,
                item => (item.ElectricalPanel ?? ElectricalPanelSettings.Default).ReservePercent)
            ?.ToString("0.##", CultureInfo.CurrentCulture) ?? "";
        // Clears an error left from the previous selection.
        Error = null;
        refreshing = false;

        // These are computed from objects, so the view is told explicitly that they changed.
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(Heading));
        OnPropertyChanged(nameof(HasPanels));
    }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>
    /// Applies a panel setting: 0 incoming modules, 1 modules per row,
    /// otherwise the reserve percentage.
    /// </summary>
    private void ApplyPanel(string text, int field)
    {
        // Empty text is ignored, so clearing a field leaves the stored value unchanged.
        if (refreshing || text.Length == 0 || !HasPanels)
            return;
        // Commas become dots and only a decimal point is allowed, so "2,5" parses as 2.5 and is
        // accepted for the reserve. For fields 0 and 1 it is rejected as not whole; 1001 is
        // rejected as over 1000, and 0 is rejected only for modules per row.
        if (!decimal.TryParse(text.Replace(',', '.'), NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out var value)
            || value < 0
            || field < 2 && (value != decimal.Truncate(value) || value > 1000 || field == 1 && value == 0))
        {
            Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
            return;
        }

        Apply(item =>
        {
            // Objects without panel settings start from the defaults, so one edited field stores
            // the other defaults with it.
            var panel = item.ElectricalPanel ?? ElectricalPanelSettings.Default;
            panel = field switch
            {
                0 => panel with { IncomingModules = (int)value },
                1 => panel with { ModulesPerRow = (int)value },
                _ => panel with { ReservePercent = value },
            };
            return item with { ElectricalPanel = panel };
        });
    }

    private void ApplyLength(string text, Func<PlanObject, Length, PlanObject> change)
    {
        if (refreshing || text.Length == 0)
            return;
        // The text is read with millimetres as the default unit; zero or negative lengths are
        // rejected.
        if (Length.TryParse(text, LengthUnit.Millimetre, out var length) && length.IsPositive)
            Apply(item => change(item, length));
        else
            Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
    }

    private void Apply(Func<PlanObject, PlanObject> change)
    {
        Error = null;
        // A local copy keeps the lambda on the selection as it was when the edit began. Ids
        // removed from the plan since then are skipped rather than looked up.
        var selected = objects;
        document().EditPlan(
            plan => plan with
            {
                Objects = selected
                    .Where(plan.Objects.ContainsKey)
                    .Aggregate(plan.Objects,
                        (current, id) => current.SetItem(id, change(current[id]))),
            },
            Strings.UndoObject);
    }

    /// <summary>
    /// The single shared value of the chosen objects, or null if they differ.
    /// </summary>
    private static T? Common<T>(IReadOnlyList<PlanObject> chosen, Func<PlanObject, T> read)
    {
        // An empty selection and differing values both give default. For the nullable value types
        // used in Show this is null, which Show turns into an empty field. For example, widths 600
        // and 600 give 600, while 600 and 800 give empty.
        if (chosen.Count == 0)
            return default;
        var first = read(chosen[0]);
        return chosen.All(item => EqualityComparer<T>.Default.Equals(read(item), first)) ? first : default;
    }

    partial void OnWidthTextChanged(string value) =>
        ApplyLength(value, (item, width) => item with { Width = width });

    partial void OnDepthTextChanged(string value) =>
        ApplyLength(value, (item, depth) => item with { Depth = depth });

    partial void OnRotationTextChanged(string value)
    {
        if (refreshing || value.Length == 0)
            return;
        if (double.TryParse(value.Replace(',', '.'), NumberStyles.Float,
                CultureInfo.InvariantCulture, out var degrees) && double.IsFinite(degrees))
        {
            // The remainder keeps the sign, so 450 is stored as 90 and -30 stays -30.
            Apply(item => item with { Rotation = degrees % 360 });
        }
        else
        {
            Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, value);
        }
    }

    partial void OnLabelTextChanged(string value)
    {
        if (refreshing)
            return;
        // Unlike the numeric fields, empty text is applied here: blank text removes the label by
        // storing null.
        Apply(item => item with
        {
            Label = string.IsNullOrWhiteSpace(value) ? null : value.Trim(),
        });
    }

    partial void OnIncomingModulesTextChanged(string value) => ApplyPanel(value, 0);

    partial void OnModulesPerRowTextChanged(string value) => ApplyPanel(value, 1);

    partial void OnPanelReserveTextChanged(string value) => ApplyPanel(value, 2);
}
