/*
 * Edits the profile cut list of one material in the current plan variant. Refresh rebuilds the
 * material choices, keeps the selected code when it still exists, reloads the edit fields when
 * needed and recomputes the result text. Load copies the selected material's list into stock,
 * kerf, source and detail text; Apply parses that text back into a list that replaces any list
 * with the same code, and Remove drops that list. The refreshing flag stops OnMaterialChanged from
 * loading while Refresh sets Material, since Refresh decides on its own whether to load.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed partial class ProfileCuttingViewModel : ObservableObject
{
    private readonly EditorContext editor;
    private bool refreshing;
    /// <summary>
    /// Plan seen by the last Refresh, compared by reference to tell whether the plan object was
    /// replaced.
    /// </summary>
    private PlanVariant? previous;

    [ObservableProperty] private IReadOnlyList<Choice<string>> materials = Array.Empty<Choice<string>>();
    [ObservableProperty] private Choice<string>? material;
    [ObservableProperty] private string stock = "", kerf = "0", source = "", details = "", result = "";
    [ObservableProperty] private string? error;

    public ProfileCuttingViewModel(EditorContext context) => editor = context;

    public void Refresh()
    {
        var code = Material?.Value;
        refreshing = true;
        try
        {
            var items = new List<Choice<string>>();
            items.AddRange(Catalog.Materials.Where(ProfileCutting.Supports).Select(material => new Choice<string>(material.Code, material.Name)));
            // Codes of stored lists that are not supported catalog materials get a choice labelled
            // with the code itself, so such a list can still be selected and removed, though Apply
            // rejects it.
            items.AddRange(editor.Document.Plan.ProfileCuts
                .Where(list => !Catalog.Materials.Any(material => material.Code == list.MaterialCode && ProfileCutting.Supports(material)))
                .Select(list => new Choice<string>(list.MaterialCode, list.MaterialCode)));
            Materials = [.. items];
            // Falls back to the first choice, or null when there are none.
            Material = Materials.FirstOrDefault(material => material.Value == code) ?? Materials.FirstOrDefault();
            // Loads only when the plan object changed or the selected code changed, so text typed
            // into the fields outlives a Refresh that changes neither.
            if (!ReferenceEquals(previous, editor.Document.Plan) || code != Material?.Value)
            {
                Load();
            }

            previous = editor.Document.Plan;
            Result = Describe(ProfileCutting.Of(editor.Document.Project, Catalog));
        }
        finally { refreshing = false; }
    }

    /// <summary>
    /// Uses the built-in catalog when the project has none.
    /// </summary>
    private Catalog Catalog => editor.Document.Project.Catalog ?? CatalogFile.BuiltIn();
    partial void OnMaterialChanged(Choice<string>? value) { if (!refreshing) { Load(); } }

    private void Load()
    {
        var material = Catalog.Materials.FirstOrDefault(item => item.Code == Material?.Value);
        Stock = material is not null && ProfileCutting.Supports(material)
            ? string.Format(CultureInfo.CurrentCulture, ZenriZo.App.Resources.Strings.ProfileStock, material.Package * 1000m)
            : ZenriZo.App.Resources.Strings.ProfileStockMissing;
        var list = editor.Document.Plan.ProfileCuts.FirstOrDefault(item => item.MaterialCode == Material?.Value);
        Kerf = Format(list?.KerfMillimetres ?? 0);
        Source = list?.Source ?? "";
        // Writes one "name; length; quantity" line per detail, the same format Apply parses.
        Details = list is null ? "" : string.Join(Environment.NewLine, list.Details.Select(detail => $"{detail.Name}; {Format(detail.Millimetres)}; {detail.Quantity}"));
        Error = null;
    }

    [RelayCommand]
    private void Apply()
    {
        try
        {
            var selected = Material;
            // A comma is accepted as the decimal mark, so "1,5" parses as 1.5; AllowDecimalPoint
            // alone rejects signs and thousands separators.
            if (selected is null || !Catalog.Materials.Any(material => material.Code == selected.Value && ProfileCutting.Supports(material))
                || !decimal.TryParse(Kerf.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var kerf))
                throw new InvalidDataException("Invalid stock or kerf.");
            // Text longer than 250,000 characters is rejected before any splitting.
            if (Details.Length > 250_000) throw new InvalidDataException("Cut list is too large.");
            var details = new List<ProfileCutDetail>();
            // Splitting on '\n' leaves a '\r' at the end of each line, which TrimEntries removes
            // from the last part. Blank lines are skipped, and at most 1001 rows are read.
            foreach (var line in Details.Split('\n').Where(line => !string.IsNullOrWhiteSpace(line)).Take(1001))
            {
                var parts = line.Split(';', StringSplitOptions.TrimEntries);
                // A row needs exactly three parts; "Post; 2400,5; 3" gives name "Post", length
                // 2400.5 and quantity 3. NumberStyles.None allows digits only in the quantity.
                if (parts.Length != 3 || !decimal.TryParse(parts[1].Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var length)
                    || !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out var quantity))
                    throw new InvalidDataException("Invalid detail row.");
                details.Add(new(parts[0], length, quantity));
            }

            var list = new ProfileCutList(selected.Value, kerf, Source.Trim(), ImmutableCollectionsMarshal.AsImmutableArray(details.ToArray()));
            // The list for the selected code is dropped and the new one appended, and the whole
            // set is validated before the project is rebuilt.
            var lists = ProfileCutting.Validate(editor.Document.Plan.ProfileCuts.Where(item => item.MaterialCode != selected.Value).Append(list));
            var project = editor.Document.Project.UpdateVariant(editor.Document.Floor, editor.Document.Variant, plan => plan with { ProfileCuts = lists });
            // The updated project is validated again before it is applied, so nothing reaches the
            // document if either check throws.
            ProfileCutting.Validate(project);
            editor.Document.Apply(project, ZenriZo.App.Resources.Strings.ProfileApply);
            Error = null;
        }
        catch (Exception ex) when (ex is InvalidDataException or ArgumentException or OverflowException)
        {
            ZenriZo.App.Services.AppLog.Warning(ex, "Profile cutting input rejected");
            // Only the caught exception types are reported here; any other exception propagates.
            Error = ZenriZo.App.Resources.Strings.ProfileInvalid;
        }
    }

    [RelayCommand]
    private void Remove()
    {
        var selected = Material;
        // With nothing selected, nothing is edited.
        if (selected is not null) editor.Document.EditPlan(plan => plan with { ProfileCuts = ImmutableCollectionsMarshal.AsImmutableArray(plan.ProfileCuts.Where(list => list.MaterialCode != selected.Value).ToArray()) }, ZenriZo.App.Resources.Strings.ProfileRemove);
    }

    /// <summary>
    /// For each explicit cut, writes a summary line, then the source (empty when null), one line
    /// per bar pattern and one line per unplaced detail.
    /// </summary>
    public static string Describe(IEnumerable<MaterialCut> cuts) => string.Join(Environment.NewLine,
        cuts.Where(cut => cut.IsExplicit).SelectMany(cut => new[] { string.Format(CultureInfo.CurrentCulture, ZenriZo.App.Resources.Strings.ProfileResult, cut.Material.Name, cut.Cut.BarCount, cut.Cut.BarMillimetres), cut.Source ?? "" }
            .Concat(cut.Cut.Bars.Select(bar => string.Format(CultureInfo.CurrentCulture, ZenriZo.App.Resources.Strings.ProfilePattern, bar.Repetitions, string.Join("; ", bar.Pieces.Select(piece => $"{piece.Label}: {piece.Millimetres:0.##}")), bar.KerfMillimetres, bar.OffcutMillimetres)))
            .Concat(cut.Unplaced.Select(detail => string.Format(CultureInfo.CurrentCulture, ZenriZo.App.Resources.Strings.ProfileUnplaced, detail.Name, detail.Millimetres, detail.Quantity)))));

    /// <summary>
    /// Drops trailing zeros and keeps up to 28 decimals, so 2.50 becomes "2.5" with the current
    /// culture's decimal mark.
    /// </summary>
    private static string Format(decimal value) => value.ToString("0.############################", CultureInfo.CurrentCulture);
}
