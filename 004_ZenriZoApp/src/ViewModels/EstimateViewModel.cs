/*
 * Builds the estimate page from the current project document and turns edits on that page into new
 * estimate settings. Refresh recomputes the estimate with the project catalogue, or the built-in
 * one when the project has none, and fills the work rows, material rows, totals, checks, norms and
 * catalogue-update offer before raising change notifications. Each row gets callbacks into this
 * view model. Price, quantity, own-work, own-material, link, norm and region edits all go through
 * Change, which applies a new project with altered EstimateSettings as one undoable step under the
 * given description. Commands apply a template, export and import price lists, and move the
 * project to a newer catalogue edition.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Страница «Смета»: шаблоны нормативов, коэффициент региона, проверка сметы, нормативы,
/// свои работы и материалы, раскрой профиля и обновление справочника.
/// </summary>
public sealed partial class EstimateViewModel : ObservableObject
{
    /// <summary>
    /// Editor context whose Document is read again on every call, so commands always act on the
    /// project as it is at that moment.
    /// </summary>
    private readonly EditorContext context;
    /// <summary>
    /// Catalogue library whose Current edition is compared with the project catalogue for the
    /// update offer and the update command.
    /// </summary>
    private readonly CatalogLibrary catalogs;
    /// <summary>
    /// True only while Refresh writes the region text back, so that write does not create a
    /// settings change and an undo entry.
    /// </summary>
    private bool refreshing;
    private string? regionText;
    private EstimateTemplate? selectedTemplate;

    /// <summary>Раскрой профиля под обшивку каркаса.</summary>
    public ProfileCuttingViewModel ProfileCuts { get; }

    /// <summary>Какие шаблоны нормативов есть в справочнике проекта.</summary>
    public IReadOnlyList<EstimateTemplate> Templates { get; private set; }

    /// <summary>Шаблон, который применит кнопка.</summary>
    public EstimateTemplate? SelectedTemplate
    {
        get => selectedTemplate;
        set => SetProperty(ref selectedTemplate, value);
    }

    /// <summary>Общий коэффициент региона, например 1,15.</summary>
    public string? RegionFactorText
    {
        get => regionText;
        set
        {
            // SetProperty returns false for unchanged text, so retyping the same value changes
            // nothing. While refreshing, ReadAmount is not called at all.
            if (SetProperty(ref regionText, value) && !refreshing)
            {
                decimal factor;
                if (ReadAmount(value) is { } read)
                {
                    factor = read;
                    // Zero and negative factors are dropped without an error message. Unreadable
                    // text gets its message from ReadAmount.
                    if (factor > 0)
                    {
                        Change(settings => settings with { RegionFactor = factor }, Strings.UndoRegion);
                    }
                }
            }
        }
    }

    /// <summary>Строки и промежуточные итоги работ.</summary>
    public IReadOnlyList<EstimateWorkRow> Works { get; private set; }

    /// <summary>Строки материалов.</summary>
    public IReadOnlyList<EstimateMaterialRow> Materials { get; private set; }

    /// <summary>Итоги сметы.</summary>
    public string? Totals { get; private set; }

    /// <summary>Проблемы сметы и неразложенные детали профиля.</summary>
    public IReadOnlyList<string> Checks { get; private set; }

    /// <summary>Нормативы, из которых сложилась смета, с выключателем на каждом из них.</summary>
    public IReadOnlyList<EstimateNormRow> Norms { get; private set; }

    /// <summary>Несохранённая ошибка ввода цены, количества или формулы.</summary>
    public string? Error { get; private set; }

    /// <summary>Какая свежая версия справочника доступна и что в ней изменилось, иначе пусто.</summary>
    public string? CatalogUpdate { get; private set; }

    /// <summary>Подпись страницы: итог сметы или понятное предупреждение вместо нуля.</summary>
    public static string StatusOf(ProjectDocument current)
    {
        // A formula that cannot be evaluated counts as a zero total. Zero and negative totals both
        // show the no-prices warning instead of an amount.
        decimal total;
        try
        {
            total = Count(current).Total;
        }
        catch (FormulaException exception)
        {
            AppLog.Warning(exception, "Cannot calculate estimate formula");
            total = 0;
        }
        return total > 0
            ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.StatusEstimate,
                EstimateWorkRow.Money(total))
            : Strings.StatusEstimateNoPrices;
    }

    /// <summary>Берёт смету из текущего проекта.</summary>
    public EstimateViewModel(EditorContext context, CatalogLibrary catalogs)
    {
        this.context = context;
        this.catalogs = catalogs;
        ProfileCuts = new ProfileCuttingViewModel(context);
        Templates = Array.Empty<EstimateTemplate>();
        regionText = "";
        Works = Array.Empty<EstimateWorkRow>();
        Materials = Array.Empty<EstimateMaterialRow>();
        Totals = "";
        Checks = Array.Empty<string>();
        Norms = Array.Empty<EstimateNormRow>();
    }

    /// <summary>Пересчитывает смету заново, когда проект или настройки менялись.</summary>
    public void Refresh()
    {
        // Profile cuts are refreshed first and separately. The rest of the page reads the document
        // once into current.
        ProfileCuts.Refresh();
        var current = context.Document;
        refreshing = true;
        // A project without its own catalogue offers no templates, even though the estimate itself
        // falls back to the built-in catalogue.
        Templates = current.Project.Catalog?.Templates ?? ImmutableArray<EstimateTemplate>.Empty;
        OnPropertyChanged(nameof(Templates));
        // Keeps the user's choice across refreshes while it still exists; otherwise picks the
        // first template, or null when the list is empty.
        if (SelectedTemplate is null || !Templates.Contains(SelectedTemplate))
        {
            SelectedTemplate = Templates.FirstOrDefault();
        }
        RegionFactorText = current.Project.Estimate.RegionFactor
            .ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
        refreshing = false;
        Error = null;
        Estimate estimate;
        try
        {
            estimate = Count(current);
        }
        catch (FormulaException exception)
        {
            AppLog.Warning(exception, "Cannot calculate estimate formula");
            Error = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.EstimateFormulaError, exception.Message);
            // After a formula error the page shows an empty estimate, so the tables are blank and
            // the totals are zero, with the reason in Error.
            estimate = new Estimate(ImmutableArray<WorkLine>.Empty, ImmutableArray<MaterialLine>.Empty);
        }
        var numbers = Explication.NumbersOf(current.Project);
        var works = new List<EstimateWorkRow>();
        // One heading row per stage, in the order stages first appear. Within a stage, lines stay
        // grouped by work in first-appearance order and are then sorted by room number. Whole-flat
        // lines (no room) and rooms missing from the numbering sort as 0, so they come first. For
        // example, rooms numbered 2 and 1 plus a whole-flat line give the order whole flat, 1, 2.
        foreach (var stage in estimate.Works.GroupBy(line => line.Work.Stage))
        {
            works.Add(EstimateWorkRow.Heading(StageName(stage.Key)));
            works.AddRange(stage.GroupBy(line => line.Work)
                .SelectMany(work => work.OrderBy(line => line.Room is null ? 0 :
                    numbers.GetValueOrDefault(line.Room.Id)))
                .Select(line => new EstimateWorkRow(line,
                    line.Room is { } room
                        ? $"{numbers.GetValueOrDefault(room.Id)}. {RoomPropertiesViewModel.DisplayName(room)}"
                        : Strings.EstimateWholeFlat,
                    ChangeWorkPrice, ChangeQuantity, ChangeOwnWork)));
        }
        Works = works;
        var materials = new List<EstimateMaterialRow>();
        materials.AddRange(estimate.Materials.Select(line =>
            new EstimateMaterialRow(line, ChangeMaterialPrice, ChangeOwnMaterial, ChangeLink)));
        Materials = materials;
        Totals = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.EstimateTotals,
            EstimateWorkRow.Money(estimate.WorksCost),
            EstimateWorkRow.Money(estimate.MaterialsCost),
            EstimateWorkRow.Money(estimate.Total));
        // Any cut with unplaced details adds an incomplete-profile note under the totals. The
        // details themselves are listed in Checks below.
        if (estimate.Cuts.Any(cut => cut.Unplaced.Length > 0))
        {
            Totals += System.Environment.NewLine + Strings.ProfileIncomplete;
        }
        // Optional summary lines are appended only for positive amounts, so zero service,
        // equipment or own amounts add nothing.
        if (estimate.ServicePurchaseCost > 0)
        {
            Totals += System.Environment.NewLine + string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.ServicePurchaseSummary,
                EstimateWorkRow.Money(estimate.ServicePurchaseCost));
        }
        if (estimate.EquipmentCost > 0)
        {
            Totals += System.Environment.NewLine + string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.EstimateEquipment,
                EstimateWorkRow.Money(estimate.EquipmentCost));
        }
        if (estimate.OwnWorksSaving > 0 || estimate.OwnMaterialsCost > 0)
        {
            Totals += System.Environment.NewLine + string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.EstimateOwnTotals,
                EstimateWorkRow.Money(estimate.OwnWorksSaving),
                EstimateWorkRow.Money(estimate.OwnMaterialsCost));
        }
        // Checks and norms use the same fallback catalogue as Count, so they describe the
        // catalogue the estimate was computed with.
        var catalog = current.Project.Catalog ?? CatalogFile.BuiltIn();
        var checks = new List<string>();
        checks.AddRange(EstimateChecks.Run(estimate, catalog).Select(problem =>
            string.Format(System.Globalization.CultureInfo.CurrentCulture, CheckText(problem.Kind), problem.Name)));
        // Checks is assigned twice: first the estimate problems, then the same problems followed
        // by one line per unplaced profile detail. Only the final list is announced.
        Checks = checks;
        var unplaced = new List<string>();
        unplaced.AddRange(Checks);
        unplaced.AddRange(estimate.Cuts.SelectMany(cut => cut.Unplaced.Select(detail =>
            string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ProfileUnplaced,
                detail.Name, detail.Millimetres, detail.Quantity))));
        Checks = unplaced;
        var norms = new List<EstimateNormRow>();
        // One norm row for each material use of every catalogue work, whether or not the work
        // appears in this estimate. A row is on unless its work-and-material key is in
        // DisabledNorms.
        norms.AddRange(catalog.Works.SelectMany(work => work.Materials.Select(use =>
        {
            var key = new NormKey(work.Code, use.Material);
            return new EstimateNormRow(key, work.Name, catalog.Material(use.Material).Name,
                use.Amount.Text, use.Source ?? Strings.NormNoSource,
                !current.Project.Estimate.DisabledNorms.Contains(key), ChangeNorm);
        })));
        Norms = norms;
        // Notifications are raised only after every list and text has been assigned, so bindings
        // never see a half-built page.
        OnPropertyChanged(nameof(Checks));
        OnPropertyChanged(nameof(Norms));
        OnPropertyChanged(nameof(Works));
        OnPropertyChanged(nameof(Materials));
        OnPropertyChanged(nameof(Totals));
        OnPropertyChanged(nameof(Error));
        CatalogUpdate = DescribeUpdate(catalog);
        OnPropertyChanged(nameof(CatalogUpdate));
    }

    /// <summary>Переходит на свежую версию справочника, не трогая ваши цены и настройки.</summary>
    [RelayCommand]
    private void UpdateCatalog()
    {
        var current = context.Document;
        var applied = current.Project.Catalog ?? CatalogFile.BuiltIn();
        var newest = catalogs.Current;
        // A project without its own catalogue is counted against the built-in one, so it is moved
        // from that edition as the offer describes. The estimate settings, with prices and own
        // marks, are left as they are.
        if (newest.IsNewerEditionOf(applied))
        {
            // Only the Catalog is replaced. The Estimate settings record is carried over unchanged
            // by the with expression.
            current.Apply(current.Project with { Catalog = newest }, Strings.UndoCatalogUpdate);
        }
    }

    /// <summary>Текст строки про обновление: что в новой редакции по сравнению с теми работами,
    /// по которым ведётся смета. Без обновления — пусто.</summary>
    private string? DescribeUpdate(Catalog projectCatalog)
    {
        var newest = catalogs.Current;
        // Returns null when the project catalogue is already current or newer, which hides the
        // offer.
        if (!newest.IsNewerEditionOf(projectCatalog))
        {
            return null;
        }
        var changes = CatalogChanges.Between(projectCatalog, newest);
        var parts = new List<string>();
        Part(changes.WorksAdded, Strings.CatalogWorksAdded);
        Part(changes.WorksRemoved, Strings.CatalogWorksRemoved);
        Part(changes.MaterialsAdded, Strings.CatalogMaterialsAdded);
        Part(changes.MaterialsRemoved, Strings.CatalogMaterialsRemoved);
        Part(changes.NormsChanged, Strings.CatalogNormsChanged);
        Part(changes.FinishesAdded, Strings.CatalogFinishesAdded);
        // Only nonzero counts become parts. For example, 3 added works and 2 changed norms give
        // two formatted parts joined by a comma. When all counts are zero, the same-works text is
        // used instead.
        var what = parts.Count > 0 ? string.Join(", ", parts) : Strings.CatalogSameWorks;
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.CatalogUpdateAvailable,
            projectCatalog.Version, newest.Version, what);

        // Local helper that appends to the captured parts list.
        void Part(int count, string format)
        {
            if (count > 0)
            {
                parts.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, count));
            }
        }
    }

    /// <summary>Кладёт в смету выбранный шаблон с учётом помещений проекта.</summary>
    [RelayCommand]
    private void ApplyTemplate()
    {
        var current = context.Document;
        // Needs both a selected template and a project catalogue of its own. With no project
        // catalogue the command does nothing, unlike the estimate, which falls back to the
        // built-in one.
        if (SelectedTemplate is { } template && current.Project.Catalog is { } catalog)
        {
            // Rooms are taken from the Active layout of every floor.
            var rooms = current.Project.Floors.SelectMany(floor => floor.Active.Rooms.Values);
            current.Apply(current.Project with { Estimate = current.Project.Estimate.WithTemplate(catalog, template, rooms) },
                Strings.UndoTemplate);
        }
    }

    /// <summary>Выгружает текущие цены работ и материалов в таблицу, чтобы расценить её под регион.</summary>
    [RelayCommand]
    private async System.Threading.Tasks.Task ExportPrices()
    {
        var current = context.Document;
        var path = await context.Shell.PickPriceListToSave(Strings.PriceListName);
        // A cancelled file picker yields null and nothing is written.
        if (path is null)
        {
            return;
        }
        try
        {
            // The output is disposed when the try block ends, before any catch runs. Only I/O and
            // access errors are reported to the user; other exceptions propagate.
            using var output = SpreadsheetText.Create(path);
            PriceList.Write(output, current.Project.Catalog ?? CatalogFile.BuiltIn(), current.Project.Estimate);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot export price list");
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.SaveFailed, exception.Message));
        }
    }

    /// <summary>Подбирает цены из расценённой таблицы и сообщает, сколько цен прочитано
    /// и какие строки не распознаны.</summary>
    [RelayCommand]
    private async System.Threading.Tasks.Task ImportPrices()
    {
        var current = context.Document;
        var path = await context.Shell.PickPriceListToOpen();
        if (path is null)
        {
            return;
        }
        PriceImport import;
        try
        {
            import = PriceList.Read(new StringReader(SpreadsheetText.Read(path)),
                current.Project.Catalog ?? CatalogFile.BuiltIn());
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or FormatException)
        {
            AppLog.Warning(exception, "Cannot import price list");
            await context.Shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.PriceListFailed, exception.Message));
            return;
        }
        var settings = current.Project.Estimate;
        // SetItems overwrites prices for codes present in the import and keeps all other prices,
        // and both dictionaries change in one undo step.
        current.Apply(current.Project with
        {
            Estimate = settings with
            {
                WorkPrices = settings.WorkPrices.SetItems(import.WorkPrices),
                MaterialPrices = settings.MaterialPrices.SetItems(import.MaterialPrices)
            }
        }, Strings.UndoPriceList);
        var report = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.PriceListRead,
            import.WorkPrices.Count, import.MaterialPrices.Count);
        // At most the first 10 unknown and the first 10 unreadable entries are listed, which keeps
        // the message short for large tables.
        if (import.Unknown.Length > 0)
        {
            report += System.Environment.NewLine + string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.PriceListUnknown,
                string.Join(", ", import.Unknown.Take(10)));
        }
        if (import.Unreadable.Length > 0)
        {
            report += System.Environment.NewLine + string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.PriceListUnreadable,
                string.Join(", ", import.Unreadable.Take(10)));
        }
        await context.Shell.ShowInfo(report);
    }

    /// <summary>
    /// Any kind without its own branch is described as an unused material.
    /// </summary>
    private static string CheckText(EstimateProblemKind kind) => kind switch
    {
        EstimateProblemKind.WorkWithoutPrice => Strings.CheckWorkWithoutPrice,
        EstimateProblemKind.MaterialWithoutPrice => Strings.CheckMaterialWithoutPrice,
        EstimateProblemKind.WorkWithoutMaterials => Strings.CheckWorkWithoutMaterials,
        _ => Strings.CheckMaterialNotUsed
    };

    /// <summary>
    /// Switching a norm on removes its key from the disabled set, and switching it off adds it.
    /// </summary>
    private void ChangeNorm(NormKey key, bool isOn) => Change(
        settings => settings with
        {
            DisabledNorms = isOn ? settings.DisabledNorms.Remove(key) : settings.DisabledNorms.Add(key)
        }, Strings.UndoNorm);

    /// <summary>
    /// Computes the estimate from the project, its catalogue or the built-in one, and its estimate
    /// settings. It can throw FormulaException, which callers catch.
    /// </summary>
    private static Estimate Count(ProjectDocument current) =>
        Estimate.Of(current.Project, current.Project.Catalog ?? CatalogFile.BuiltIn(),
            current.Project.Estimate);

    /// <summary>Как называется раздел в отчёте.</summary>
    public static string StageName(Stage stage) => stage switch
    {
        Stage.Demolition => Strings.StageDemolition,
        Stage.Construction => Strings.StageConstruction,
        Stage.Rough => Strings.StageRough,
        Stage.Finish => Strings.StageFinish,
        _ => Strings.StageOther
    };

    private void ChangeWorkPrice(EstimateWorkRow row, string text)
    {
        // Rows without a line are ignored. The price is stored per work code, so it applies to
        // every line of that work in every room.
        if (row.Line is { } line && ReadAmount(text) is { } price)
        {
            Change(settings => settings with { WorkPrices = settings.WorkPrices.SetItem(line.Work.Code, price) },
                Strings.UndoPrice);
        }
    }

    private void ChangeMaterialPrice(EstimateMaterialRow row, string text)
    {
        if (ReadAmount(text) is { } price)
        {
            Change(settings => settings with
            {
                MaterialPrices = settings.MaterialPrices.SetItem(row.Line.Material.Code, price)
            }, Strings.UndoPrice);
        }
    }

    /// <summary>
    /// Own marks for works are stored per line place, so marking one room's line leaves other
    /// rooms' lines of the same work untouched.
    /// </summary>
    private void ChangeOwnWork(EstimateWorkRow row, bool own)
    {
        if (row.Line is { } line)
        {
            Change(settings => settings with
            {
                OwnWorks = own ? settings.OwnWorks.Add(line.Place) : settings.OwnWorks.Remove(line.Place)
            }, Strings.UndoOwn);
        }
    }

    /// <summary>
    /// Own marks for materials are stored per material code and cover every line of that material.
    /// </summary>
    private void ChangeOwnMaterial(EstimateMaterialRow row, bool own)
    {
        var code = row.Line.Material.Code;
        Change(settings => settings with
        {
            OwnMaterials = own ? settings.OwnMaterials.Add(code) : settings.OwnMaterials.Remove(code)
        }, Strings.UndoOwn);
    }

    private void ChangeLink(EstimateMaterialRow row, string link)
    {
        var code = row.Line.Material.Code;
        Change(settings => settings with
        {
            MaterialLinks = string.IsNullOrWhiteSpace(link)
                ? settings.MaterialLinks.Remove(code)
                : settings.MaterialLinks.SetItem(code, link.Trim())
        }, Strings.UndoLink);
    }

    private void ChangeQuantity(EstimateWorkRow row, string text)
    {
        if (row.Line is not { } line)
        {
            return;
        }
        // Empty or whitespace text removes the manual quantity for this place. Unreadable text
        // leaves the settings as they are and sets Error through ReadAmount.
        if (text.Trim().Length == 0)
        {
            Change(settings => settings with { ManualQuantities = settings.ManualQuantities.Remove(line.Place) },
                Strings.UndoQuantity);
        }
        else if (ReadAmount(text) is { } quantity)
        {
            Change(settings => settings with
            {
                ManualQuantities = settings.ManualQuantities.SetItem(line.Place, quantity)
            }, Strings.UndoQuantity);
        }
    }

    private decimal? ReadAmount(string? text)
    {
        // Removes the listed space characters and turns a comma into a point before parsing with
        // invariant culture. For example, "1 250,5" becomes "1250.5", which gives 1250.5. Only a
        // decimal point is allowed, so signs and exponents fail.
        var invariant = text!.Replace(" ", string.Empty, StringComparison.Ordinal)
            .Replace(" ", string.Empty, StringComparison.Ordinal)
            .Replace(',', '.');
        if (decimal.TryParse(invariant, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var amount))
        {
            return amount;
        }
        // A failed parse sets Error and announces it immediately. A successful parse does not
        // clear Error; Refresh does that.
        Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, text);
        OnPropertyChanged(nameof(Error));
        return null;
    }

    /// <summary>
    /// Every edit goes through this method. It builds a new project from the current document's
    /// project with the changed settings and applies it as one undoable step.
    /// </summary>
    private void Change(Func<EstimateSettings, EstimateSettings> change, string description)
    {
        var current = context.Document;
        current.Apply(current.Project with { Estimate = change(current.Project.Estimate) }, description);
    }
}
