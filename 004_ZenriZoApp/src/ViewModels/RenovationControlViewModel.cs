/*
 * Drives the renovation control panel. A kind selector chooses one of the entry lists: budget,
 * expenses, payments, offers, tasks, acceptance, journal or revisions. Refresh rebuilds the rows,
 * link choices, summary, warnings, Gantt bars and variant comparison from the current project, and
 * selecting a row loads its values into string draft fields. Commands turn the draft back into
 * immutable domain records, check the new control with IsValid and commit through Change, after
 * which Refresh runs. The refreshing flag keeps the Kind and Selected change handlers from calling
 * New, Load or Refresh again while Refresh or Load itself writes those properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Interop;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Persistence;
using SkiaSharp;

namespace ZenriZo.App.ViewModels;

public sealed partial class RenovationControlViewModel : ObservableObject
{
    /// <summary>
    /// Source of the document and shell. Document and Control are read through it on every access,
    /// so after Change commits a new project, later reads see that project.
    /// </summary>
    private EditorContext context;
    /// <summary>
    /// True while Refresh or Load writes Kind and Selected. OnKindChanged and OnSelectedChanged
    /// check it and then only raise notifications instead of reloading.
    /// </summary>
    private bool refreshing;
    /// <summary>
    /// Task ids that the draft task depends on. LoadDraft fills it, AddDependency extends it, New
    /// and ClearDependencies empty it, and Apply copies it into the task record.
    /// </summary>
    private readonly List<Guid> dependencies = [];
    /// <summary>
    /// Snapshot taken by MarkPoint and consumed by CompletePoint, which rejects the placement if
    /// the document, floor, variant or journal entry no longer match. It is null when no placement
    /// is pending.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, VariantId Variant, Guid Entry)? pointRequest;

    /// <summary>
    /// Builds the fixed choice lists once. Kinds and Categories follow enum declaration order, so
    /// index 0 is the first declared value, which New and Refresh use as the default. States and
    /// JournalKinds are listed explicitly, so Planned and Note come first and become the defaults.
    /// </summary>
    public RenovationControlViewModel(EditorContext context)
    {
        this.context = context;
        Kinds = [.. Enum.GetValues<ControlEntryKind>().Select(kind => new Choice<ControlEntryKind>(kind, KindName(kind)))];
        Categories = [.. Enum.GetValues<CostCategory>().Select(kind => new Choice<CostCategory>(kind, CategoryName(kind)))];
        States = [new Choice<RenovationTaskState>(RenovationTaskState.Planned, Strings.ControlPlanned), new Choice<RenovationTaskState>(RenovationTaskState.InProgress, Strings.ControlInProgress), new Choice<RenovationTaskState>(RenovationTaskState.Complete, Strings.ControlCompleted)];
        JournalKinds = [new Choice<JournalKind>(ZenriZo.Domain.Model.JournalKind.Note, Strings.ControlNote), new Choice<JournalKind>(ZenriZo.Domain.Model.JournalKind.Before, Strings.ControlBefore), new Choice<JournalKind>(ZenriZo.Domain.Model.JournalKind.HiddenWork, Strings.ControlHidden), new Choice<JournalKind>(ZenriZo.Domain.Model.JournalKind.Acceptance, Strings.ControlAcceptance)];
    }

    /// <summary>
    /// Re-read on every use, so it never refers to an earlier project after an edit has been
    /// applied.
    /// </summary>
    private ProjectDocument Document => context.Document;
    private RenovationControl Control => Document.Project.Control;
    /// <summary>
    /// Raised by MarkPoint after it records pointRequest. CompletePoint later consumes that
    /// request.
    /// </summary>
    public event EventHandler? PointRequested;
    /// <summary>
    /// Carries the selected journal entry, and is raised only when that entry has a Point.
    /// </summary>
    public event EventHandler<RenovationJournal>? ShowPointRequested;
    public IReadOnlyList<Choice<ControlEntryKind>> Kinds { get; }
    public IReadOnlyList<Choice<CostCategory>> Categories { get; }
    public IReadOnlyList<Choice<RenovationTaskState>> States { get; }
    public IReadOnlyList<Choice<JournalKind>> JournalKinds { get; }
    /// <summary>
    /// Current entry kind. Changing it runs OnKindChanged, which refreshes every Is, Has and
    /// caption property.
    /// </summary>
    [ObservableProperty] private Choice<ControlEntryKind>? kind;
    /// <summary>
    /// Rows of the current kind, built by RowsOf during Refresh. Each row is a new object, so a
    /// selection is matched again by Id rather than by reference.
    /// </summary>
    [ObservableProperty] public partial IReadOnlyList<ControlRow> Rows { get; private set; } = [];
    [ObservableProperty] private ControlRow? selected;
    /// <summary>
    /// Link choices for tasks, budget items and payments. Refresh always puts a null-valued
    /// unlinked choice first, which is what New selects through FirstOrDefault.
    /// </summary>
    [ObservableProperty] public partial IReadOnlyList<Choice<Guid?>> Tasks { get; private set; } = [];
    [ObservableProperty] public partial IReadOnlyList<Choice<Guid?>> Budgets { get; private set; } = [];
    [ObservableProperty] public partial IReadOnlyList<Choice<Guid?>> Payments { get; private set; } = [];
    [ObservableProperty] private Choice<Guid?>? task;
    [ObservableProperty] private Choice<Guid?>? budget;
    [ObservableProperty] private Choice<Guid?>? payment;
    /// <summary>
    /// Task picked for AddDependency. It reuses the Tasks list, so it can also be the unlinked
    /// choice, which AddDependency ignores.
    /// </summary>
    [ObservableProperty] private Choice<Guid?>? dependency;
    [ObservableProperty] private Choice<CostCategory>? category;
    [ObservableProperty] private Choice<RenovationTaskState>? state;
    [ObservableProperty] private Choice<JournalKind>? journalKind;
    [ObservableProperty] public partial IReadOnlyList<GanttRow> Gantt { get; private set; } = [];
    [ObservableProperty] public partial IReadOnlyList<VariantComparisonRow> Comparisons { get; private set; } = [];
    [ObservableProperty] public partial string DependencyNames { get; private set; } = "";
    [ObservableProperty] public partial string Summary { get; private set; } = "";
    [ObservableProperty] public partial string Warnings { get; private set; } = "";
    [ObservableProperty] public partial string Attachments { get; private set; } = "";
    /// <summary>
    /// Decoded image preview owned by this view model. ClearPreview disposes the old bitmap
    /// whenever it is replaced.
    /// </summary>
    [ObservableProperty] public partial Bitmap? Preview { get; private set; }
    [ObservableProperty] public partial IReadOnlyList<Choice<string>> Photos { get; private set; } = [];
    [ObservableProperty] private Choice<string>? photo;
    [ObservableProperty] public partial string? Error { get; private set; }
    /// <summary>
    /// The draft is kept as text and parsed only in Apply, so input that is still incomplete or
    /// malformed raises no error until the user applies it.
    /// </summary>
    [ObservableProperty] private string name = "";
    [ObservableProperty] private string stage = "";
    [ObservableProperty] private string quantity = "1";
    [ObservableProperty] private string unit = "";
    [ObservableProperty] private string price = "0";
    [ObservableProperty] private string date = "";
    [ObservableProperty] private string actualStart = "";
    [ObservableProperty] private string actualFinish = "";
    [ObservableProperty] private string ordered = "0";
    [ObservableProperty] private string received = "0";
    [ObservableProperty] private string worker = "";
    [ObservableProperty] private string link = "";
    [ObservableProperty] private string days = "1";
    [ObservableProperty] private string pause = "0";
    [ObservableProperty] private string source = "";
    [ObservableProperty] private string note = "";
    [ObservableProperty] private string scope = "";
    [ObservableProperty] private bool includesMaterials;
    [ObservableProperty] private string minimum = "";
    [ObservableProperty] private string maximum = "";
    [ObservableProperty] private string measured = "";
    [ObservableProperty] private bool accepted;
    /// <summary>
    /// These flags are computed from Kind and have no notifications of their own. OnKindChanged
    /// raises a change for each of them by name.
    /// </summary>
    public bool IsBudget => Kind?.Value == ControlEntryKind.Budget;
    public bool IsExpense => Kind?.Value == ControlEntryKind.Expense;
    public bool IsPayment => Kind?.Value == ControlEntryKind.Payment;
    public bool IsOffer => Kind?.Value == ControlEntryKind.Offer;
    public bool IsTask => Kind?.Value == ControlEntryKind.Task;
    public bool IsAcceptance => Kind?.Value == ControlEntryKind.Acceptance;
    public bool IsJournal => Kind?.Value == ControlEntryKind.Journal;
    public bool IsRevision => Kind?.Value == ControlEntryKind.Revision;
    /// <summary>
    /// Field visibility per kind. For example, HasDate covers a budget's required-by date, expense
    /// and journal dates, a payment's due date and a task's planned start, but not offers,
    /// acceptance or revisions.
    /// </summary>
    public bool HasCategory => IsBudget || IsExpense;
    public bool HasAmount => IsBudget || IsExpense || IsPayment || IsOffer;
    public bool HasDate => IsBudget || IsExpense || IsPayment || IsTask || IsJournal;
    public bool HasWorker => IsBudget || IsExpense || IsPayment || IsTask || IsJournal;
    public bool HasTask => IsBudget || IsPayment || IsAcceptance || IsJournal;
    public bool HasNotes => IsExpense || IsOffer || IsAcceptance || IsJournal;
    public bool HasImages => IsExpense || IsJournal;
    public bool HasUnits => IsBudget || IsAcceptance;
    public bool HasDays => IsTask || IsOffer;
    public bool HasSource => IsTask || IsAcceptance;
    /// <summary>
    /// Captions rename the shared draft fields per kind. ApplyCaption also depends on Selected, so
    /// OnSelectedChanged raises it again.
    /// </summary>
    public string NameCaption => IsOffer ? Strings.ControlContractorName : IsRevision ? Strings.ControlVersionName : Strings.AccessName;
    public string PriceCaption => IsBudget ? Strings.ControlUnitPrice : Strings.ControlAmount;
    public string DateCaption => IsBudget ? Strings.ControlRequiredDate : IsTask ? Strings.ControlPlannedStart : Strings.ControlDate;
    public string WorkerCaption => IsBudget ? Strings.ControlSupplier : IsExpense || IsPayment ? Strings.ControlPayee : Strings.ControlAssignee;
    public string SourceCaption => IsAcceptance ? Strings.ControlToleranceSource : Strings.ControlPauseSource;
    public string ApplyCaption => IsRevision ? Strings.ControlSaveRevision : Selected is null ? Strings.ControlAddRow : Strings.ControlSaveRow;
    public bool HasSelectedRow => Selected is not null;
    /// <summary>
    /// Any kind not named here, which includes Revision, falls to the versions label.
    /// </summary>
    public static string KindName(ControlEntryKind kind) => kind switch
    {
        ControlEntryKind.Budget => Strings.ControlBudget,
        ControlEntryKind.Expense => Strings.ControlExpenses,
        ControlEntryKind.Payment => Strings.ControlPayments,
        ControlEntryKind.Offer => Strings.ControlOffers,
        ControlEntryKind.Task => Strings.ControlTasks,
        ControlEntryKind.Acceptance => Strings.ControlAcceptance,
        ControlEntryKind.Journal => Strings.ControlJournal,
        _ => Strings.ControlVersions,
    };
    /// <summary>
    /// Categories not named here share the Other label.
    /// </summary>
    public static string CategoryName(CostCategory category) => category switch
    {
        CostCategory.Labour => Strings.ControlLabour,
        CostCategory.Materials => Strings.ControlMaterials,
        CostCategory.Equipment => Strings.ControlEquipment,
        CostCategory.Delivery => Strings.ControlDelivery,
        _ => Strings.ControlOther,
    };

    /// <summary>
    /// Rebuilds every derived list and text from the current project. The refreshing flag stays set
    /// for the whole pass, and the finally block resets it even if a step throws.
    /// </summary>
    public void Refresh()
    {
        refreshing = true;
        try
        {
            // On the first refresh no kind is chosen yet, so the first declared kind is used.
            Kind ??= Kinds[0];
            // The selected id is kept because the rebuilt rows are new objects. The selection is
            // restored by Id, and it becomes null if the row was deleted or belongs to another
            // kind.
            var selected = Selected?.Id;
            // Each link list starts with the null unlinked choice, followed by the current items
            // in stored order.
            Tasks = [new Choice<Guid?>(null, Strings.ControlUnlinked), .. Control.Tasks.Select(item => new Choice<Guid?>(item.Id, item.Name))];
            Budgets = [new Choice<Guid?>(null, Strings.ControlUnlinked), .. Control.Budget.Select(item => new Choice<Guid?>(item.Id, item.Name))];
            Payments = [new Choice<Guid?>(null, Strings.ControlUnlinked), .. Control.Payments.Select(item => new Choice<Guid?>(item.Id, item.Name))];
            Rows = RowsOf(Kind.Value);
            Selected = Rows.FirstOrDefault(row => row.Id == selected);
            // The format receives planned, spent, their difference, the total of planned payments,
            // and the count of budget items with a quantity but no unit price. For example,
            // planned 1000 and spent 1200 give a remaining value of -200.
            Summary = string.Format(
                CultureInfo.CurrentCulture,
                Strings.ControlSummary,
                Control.Planned,
                Control.Spent,
                Control.Planned - Control.Spent,
                Control.Payments.Sum(item => item.Amount),
                Control.Budget.Count(item => item.UnitPrice == 0 && item.Quantity > 0));
            // Lists scheduling issues first, then each journal entry that has a point whose floor
            // and variant pair no longer exists in the project.
            Warnings = string.Join(Environment.NewLine,
                Scheduling.Issues(Control).Select(DescribeIssue)
                    .Concat(Control.Journal.Where(item => item.Point is not null && !Document.Project.Floors.Any(floor => floor.Id == item.Floor && floor.Variants.Any(variant => variant.Id == item.Variant))).Select(item => item.Name + ": " + Strings.ControlLocationUnavailable)));
            BuildGantt();
            BuildComparison();
            // Selected was set while refreshing, so OnSelectedChanged skipped loading it. The
            // draft is reloaded here so it reflects the current record.
            if (Selected is not null)
                Load(Selected);
        }
        finally { refreshing = false; }
    }

    /// <summary>
    /// Resets the draft to defaults for a new entry of the current kind. Clearing Selected makes
    /// the next Apply add a row instead of replacing one.
    /// </summary>
    [RelayCommand]
    private void New()
    {
        Selected = null;
        Name = "";
        Stage = "";
        Quantity = "1";
        Unit = Strings.ControlPieces;
        Price = "0";
        // Today's date in the same yyyy-MM-dd form that ParseDate accepts.
        Date = FormatDate(DateOnly.FromDateTime(DateTime.Today));
        ActualStart = "";
        ActualFinish = "";
        Ordered = "0";
        Received = "0";
        Worker = "";
        Link = "";
        Days = "1";
        Pause = "0";
        Source = "";
        Note = "";
        Scope = "";
        Minimum = "";
        Maximum = "";
        Measured = "";
        Accepted = false;
        IncludesMaterials = false;
        Error = null;
        Category = Categories[0];
        State = States[0];
        JournalKind = JournalKinds[0];
        // Picks the unlinked choice from the lists built by the last Refresh. Before any Refresh
        // these lists are empty, so the choices become null.
        Task = Tasks.FirstOrDefault();
        Budget = Budgets.FirstOrDefault();
        Payment = Payments.FirstOrDefault();
        dependencies.Clear();
        Dependency = Tasks.FirstOrDefault();
        RefreshDependencies();
        // The preview is disposed first. Setting Photo to null afterwards runs OnPhotoChanged,
        // which finds nothing to show.
        ClearPreview();
        Attachments = "";
        Photos = [];
        Photo = null;
    }

    /// <summary>
    /// Loads a row with refreshing set, so the Kind and Selected writes inside LoadDraft do not
    /// trigger another load. The previous value is restored rather than false, so a call from
    /// Refresh leaves the flag set until Refresh finishes.
    /// </summary>
    private void Load(ControlRow row)
    {
        var previous = refreshing;
        refreshing = true;
        try
        {
            LoadDraft(row);
        }
        finally { refreshing = previous; }
    }

    /// <summary>
    /// Starts from New so fields the row's type does not use keep their defaults. New clears
    /// Selected, so the row is assigned again afterwards. A revision row matches no case, so only
    /// its name is loaded.
    /// </summary>
    private void LoadDraft(ControlRow row)
    {
        New();
        Selected = row;
        Name = row.Name;
        switch (row.Value)
        {
            case BudgetItem budget:
                // Single finds the matching category. Categories is built from every enum value,
                // so each category has exactly one choice.
                Category = Categories.Single(choice => choice.Value == budget.Category);
                Stage = budget.Stage;
                Quantity = Number(budget.Quantity);
                Unit = budget.Unit;
                Price = Number(budget.UnitPrice);
                // An optional required-by date is shown as empty text. ParseDate turns empty text
                // back into null on Apply.
                Date = budget.RequiredBy is { } required ? FormatDate(required) : "";
                Ordered = Number(budget.Ordered);
                Received = Number(budget.Received);
                Worker = budget.Supplier;
                Link = budget.Link;
                SelectTask(budget.Task);
                break;
            case Expense expense:
                Category = Categories.Single(choice => choice.Value == expense.Category);
                Price = Number(expense.Amount);
                Date = FormatDate(expense.Date);
                Worker = expense.Payee;
                Note = expense.Note;
                // An id missing from the current list yields a null choice rather than the
                // unlinked one.
                Budget = Budgets.FirstOrDefault(choice => choice.Value == expense.Budget);
                Payment = Payments.FirstOrDefault(choice => choice.Value == expense.Payment);
                // An expense holds at most one receipt, so the list has one name or none.
                ShowAttachments(expense.Receipt is null ? [] : [expense.Receipt]);
                break;
            case PlannedPayment payment:
                Price = Number(payment.Amount);
                Date = FormatDate(payment.Due);
                Worker = payment.Payee;
                SelectTask(payment.Task);
                break;
            case ContractorOffer offer:
                Scope = offer.Scope;
                Price = Number(offer.Amount);
                Days = offer.Days.ToString(CultureInfo.InvariantCulture);
                IncludesMaterials = offer.IncludesMaterials;
                Note = offer.Notes;
                break;
            case RenovationTask task:
                Date = FormatDate(task.Start);
                Days = task.Days.ToString(CultureInfo.InvariantCulture);
                Pause = task.PauseDays.ToString(CultureInfo.InvariantCulture);
                Worker = task.Assignee;
                Source = task.Source;
                // States lists only three values. Single throws if a task carries any other state.
                State = States.Single(choice => choice.Value == task.State);
                ActualStart = task.ActualStart is { } startedAt ? FormatDate(startedAt) : "";
                ActualFinish = task.ActualFinish is { } finishedAt ? FormatDate(finishedAt) : "";
                // New has already cleared the list, so this leaves only the task's own
                // dependencies.
                dependencies.AddRange(task.Dependencies);
                RefreshDependencies();
                break;
            case AcceptanceItem item:
                Unit = item.Unit;
                Source = item.Source;
                Minimum = OptionalNumber(item.Minimum);
                Maximum = OptionalNumber(item.Maximum);
                Measured = OptionalNumber(item.Measured);
                Accepted = item.Accepted;
                Note = item.Note;
                SelectTask(item.Task);
                break;
            case RenovationJournal journal:
                Date = FormatDate(journal.Date);
                JournalKind = JournalKinds.Single(choice => choice.Value == journal.Kind);
                Worker = journal.Worker;
                Note = journal.Note;
                SelectTask(journal.Task);
                ShowAttachments(journal.Photos);
                break;
        }
    }

    /// <summary>
    /// A null id matches the unlinked choice. An id with no matching task leaves Task null.
    /// </summary>
    private void SelectTask(Guid? id) => Task = Tasks.FirstOrDefault(choice => choice.Value == id);
    /// <summary>
    /// Ids that no longer match a task are shown as their Guid text rather than dropped.
    /// </summary>
    private void RefreshDependencies() => DependencyNames = string.Join(", ", dependencies.Select(id => Control.Tasks.FirstOrDefault(task => task.Id == id)?.Name ?? id.ToString()));

    /// <summary>
    /// Adds the picked task to the draft's dependencies. It skips no choice, the unlinked choice,
    /// the selected row's own id and ids already present.
    /// </summary>
    [RelayCommand]
    private void AddDependency()
    {
        if (Dependency?.Value is { } id && id != Selected?.Id && !dependencies.Contains(id))
        {
            dependencies.Add(id);
            RefreshDependencies();
        }
    }

    [RelayCommand]
    private void ClearDependencies()
    {
        dependencies.Clear();
        RefreshDependencies();
    }

    /// <summary>
    /// Turns the draft into a record of the current kind, replaces or appends it by id, and commits
    /// only if the whole control is valid. For revisions it captures a project snapshot instead.
    /// </summary>
    [RelayCommand]
    private void Apply()
    {
        if (IsRevision)
        {
            Capture();
            return;
        }
        try
        {
            // An existing row keeps its id, so Upsert replaces it in place. A new entry gets a
            // fresh id and is appended.
            var id = Selected?.Id ?? Guid.NewGuid();
            var trimmed = Name.Trim();
            // If no category is chosen, Other is used.
            var category = Category?.Value ?? CostCategory.Other;
            // Values the draft does not edit are copied from the selected record: a budget's
            // EstimateCode, an expense's Receipt, and a journal entry's floor, variant, point and
            // photos. For a new entry these are empty or null. Parse, Integer and RequiredDate
            // throw FormatException on bad text, which the catch below handles.
            var next = Kind?.Value switch
            {
                ControlEntryKind.Budget => Control with
                {
                    Budget = Upsert(Control.Budget, id, new BudgetItem(id, trimmed, category, Stage.Trim(), Parse(Quantity), Unit.Trim(), Parse(Price))
                    {
                        Task = Task?.Value,
                        RequiredBy = ParseDate(Date),
                        Ordered = Parse(Ordered),
                        Received = Parse(Received),
                        Supplier = Worker.Trim(),
                        Link = Link.Trim(),
                        EstimateCode = (Selected?.Value as BudgetItem)?.EstimateCode ?? "",
                    }, item => item.Id),
                },
                ControlEntryKind.Expense => Control with
                {
                    Expenses = Upsert(Control.Expenses, id, new Expense(id, RequiredDate(Date), trimmed, category, Parse(Price))
                    {
                        Budget = Budget?.Value,
                        Payment = Payment?.Value,
                        Payee = Worker.Trim(),
                        Note = Note.Trim(),
                        Receipt = (Selected?.Value as Expense)?.Receipt,
                    }, item => item.Id),
                },
                ControlEntryKind.Payment => Control with
                {
                    Payments = Upsert(Control.Payments, id, new PlannedPayment(id, trimmed, RequiredDate(Date), Parse(Price), Worker.Trim())
                    {
                        Task = Task?.Value,
                    }, item => item.Id),
                },
                ControlEntryKind.Offer => Control with
                {
                    Offers = Upsert(Control.Offers, id, new ContractorOffer(id, trimmed, Scope.Trim(), Parse(Price), Integer(Days), IncludesMaterials, Note.Trim()), item => item.Id),
                },
                ControlEntryKind.Task => Control with
                {
                    Tasks = Upsert(Control.Tasks, id, new RenovationTask(id, trimmed, RequiredDate(Date), Integer(Days), Integer(Pause))
                    {
                        Dependencies = [.. dependencies],
                        Assignee = Worker.Trim(),
                        Source = Source.Trim(),
                        State = State?.Value ?? RenovationTaskState.Planned,
                        ActualStart = ParseDate(ActualStart),
                        ActualFinish = ParseDate(ActualFinish),
                    }, item => item.Id),
                },
                ControlEntryKind.Acceptance => Control with
                {
                    Acceptance = Upsert(Control.Acceptance, id, new AcceptanceItem(id, trimmed, Unit.Trim(), Source.Trim())
                    {
                        Task = Task?.Value,
                        Minimum = ParseOptional(Minimum),
                        Maximum = ParseOptional(Maximum),
                        Measured = ParseOptional(Measured),
                        Accepted = Accepted,
                        Note = Note.Trim(),
                    }, item => item.Id),
                },
                ControlEntryKind.Journal => Control with
                {
                    Journal = Upsert(Control.Journal, id, new RenovationJournal(id, RequiredDate(Date), JournalKind?.Value ?? ZenriZo.Domain.Model.JournalKind.Note, trimmed, Worker.Trim(), Note.Trim())
                    {
                        Task = Task?.Value,
                        Floor = (Selected?.Value as RenovationJournal)?.Floor,
                        Variant = (Selected?.Value as RenovationJournal)?.Variant,
                        Point = (Selected?.Value as RenovationJournal)?.Point,
                        Photos = (Selected?.Value as RenovationJournal)?.Photos ?? [],
                    }, item => item.Id),
                },
                _ => Control,
            };
            // An invalid result is not applied. Only Error is set and a warning is logged.
            if (!next.IsValid)
            {
                Invalid();
                return;
            }
            // Refresh keeps the earlier selection, which is null for a new entry. Selecting by id
            // afterwards, outside refreshing, runs Load so the draft shows the stored values.
            if (Change(project => project with { Control = next }))
            {
                Refresh();
                Selected = Rows.FirstOrDefault(row => row.Id == id);
            }
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException or OverflowException)
        {
            // Only format, argument and overflow exceptions are caught here. They leave the
            // project unchanged, and any other exception propagates.
            AppLog.Warning(ex, "Invalid renovation control draft");
            Error = Strings.ControlInvalid;
        }
    }

    /// <summary>
    /// Enabled only while a row is selected. Budget items, payments and tasks are removed through
    /// Control's own Remove methods, while the other kinds are filtered out by id. Removing a
    /// revision also drops its attachment from the project.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelectedRow))]
    private void Remove()
    {
        if (Selected is not { } row)
            return;
        var id = row.Id;
        if (Change(project => row.Value switch
        {
            BudgetItem => project with { Control = Control.RemoveBudget(id) },
            Expense => project with
            {
                Control = Control with { Expenses = [.. Control.Expenses.Where(item => item.Id != id)] },
            },
            PlannedPayment => project with { Control = Control.RemovePayment(id) },
            ContractorOffer => project with
            {
                Control = Control with { Offers = [.. Control.Offers.Where(item => item.Id != id)] },
            },
            RenovationTask => project with { Control = Control.RemoveTask(id) },
            AcceptanceItem => project with
            {
                Control = Control with { Acceptance = [.. Control.Acceptance.Where(item => item.Id != id)] },
            },
            RenovationJournal => project with
            {
                Control = Control with { Journal = [.. Control.Journal.Where(item => item.Id != id)] },
            },
            ProjectRevision revision => project with
            {
                Revisions = [.. project.Revisions.Where(item => item.Id != id)],
                Attachments = project.Attachments.Remove(revision.Attachment),
            },
            _ => project,
        }))
        {
            // New clears the selection before Refresh, so Refresh does not try to restore the
            // removed id.
            New();
            Refresh();
        }
    }

    /// <summary>
    /// Builds the new project from the current one and applies it to the document under the undo
    /// label, all inside the AppLog.Run call. On failure Error shows the generic message, and on
    /// success it clears any earlier error.
    /// </summary>
    private bool Change(Func<Project, Project> change)
    {
        var success = AppLog.Run("Edit renovation control", () => Document.Apply(change(Document.Project), Strings.ControlUndo));
        Error = success ? null : Strings.OperationFailed;
        return success;
    }

    /// <summary>
    /// Replaces the item with a matching id at its position, or appends the value if none matches.
    /// For example, with A, B, C and B's id the result is A, B', C, while with an unknown id it is
    /// A, B, C, new.
    /// </summary>
    private static ImmutableArray<T> Upsert<T>(ImmutableArray<T> items, Guid id, T value, Func<T, Guid> identity)
    {
        var index = Array.FindIndex(items.ToArray(), item => identity(item) == id);
        return index < 0 ? items.Add(value) : items.SetItem(index, value);
    }

    private void Invalid()
    {
        AppLog.Warning("Invalid renovation control data or cyclic dependencies");
        Error = Strings.ControlInvalid;
    }

    /// <summary>
    /// Formats a number in the current culture with at most two decimals and no trailing zeros. For
    /// example, 3.456 becomes 3.46, 12.50 becomes 12.5 and 7.00 becomes 7.
    /// </summary>
    public static string Number(decimal value) => value.ToString("0.##", CultureInfo.CurrentCulture);
    private static string OptionalNumber(decimal? value) => value is { } number ? Number(number) : "";
    /// <summary>
    /// A null result from FurnitureAccessInput.Parse becomes a FormatException, which reaches the
    /// catch in Apply.
    /// </summary>
    private static decimal Parse(string text) => FurnitureAccessInput.Parse(text) ?? throw new FormatException("Invalid decimal input.");
    /// <summary>
    /// Blank text means no value. Any other text must parse, or it throws.
    /// </summary>
    private static decimal? ParseOptional(string text) => string.IsNullOrWhiteSpace(text) ? null : Parse(text);
    /// <summary>
    /// Parses with invariant culture and integer style, which allows surrounding whitespace and a
    /// leading sign but no group separators.
    /// </summary>
    private static int Integer(string text) => !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
        ? throw new FormatException("Invalid integer input.") : value;
    /// <summary>
    /// Uses the same fixed pattern as ParseDate, so a formatted date always parses back to the same
    /// value.
    /// </summary>
    public static string FormatDate(DateOnly date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    /// <summary>
    /// Blank text gives null. Other text must match yyyy-MM-dd exactly, so a single-digit month or
    /// day, or a different separator, throws FormatException.
    /// </summary>
    private static DateOnly? ParseDate(string text) => string.IsNullOrWhiteSpace(text) ? null : DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
        ? date : throw new FormatException("Invalid date input.");
    private static DateOnly RequiredDate(string text) => ParseDate(text) ?? throw new FormatException("Date is required.");

    /// <summary>
    /// Builds one row per item, with a detail line formatted per kind. Expenses, journal entries
    /// and revisions are listed newest first, payments by due date, and tasks by start. Offers sort
    /// by scope, then labour-only before materials-included, then by amount, so comparable offers
    /// sit next to each other cheapest first. Budget and acceptance items keep their stored order.
    /// </summary>
    private IReadOnlyList<ControlRow> RowsOf(ControlEntryKind kind) => kind switch
    {
        ControlEntryKind.Budget => [.. Control.Budget.Select(item => new ControlRow(item.Id, item.Name, string.Format(CultureInfo.CurrentCulture, Strings.ControlBudgetRow, item.Stage, item.Quantity, item.Unit, item.PlannedCost, Control.SpentOn(item.Id), item.Ordered, item.Received), item))],
        ControlEntryKind.Expense => [.. Control.Expenses.OrderByDescending(item => item.Date).Select(item => new ControlRow(item.Id, item.Name, $"{FormatDate(item.Date)} · {CategoryName(item.Category)} · {Number(item.Amount)} · {item.Payee}", item))],
        ControlEntryKind.Payment => [.. Control.Payments.OrderBy(item => item.Due).Select(item => new ControlRow(item.Id, item.Name, string.Format(CultureInfo.CurrentCulture, Strings.ControlPaymentRow, FormatDate(item.Due), item.Amount, Control.Paid(item.Id), item.Payee), item))],
        ControlEntryKind.Offer => [.. Control.Offers.OrderBy(item => item.Scope).ThenBy(item => item.IncludesMaterials).ThenBy(item => item.Amount).Select(item => new ControlRow(item.Id, item.Contractor, string.Format(CultureInfo.CurrentCulture, Strings.ControlOfferRow, item.Scope, item.Amount, item.Days, item.IncludesMaterials ? Strings.ControlMaterialsIncluded : Strings.ControlLabourOnly), item))],
        ControlEntryKind.Task => [.. Control.Tasks.OrderBy(item => item.Start).Select(item => new ControlRow(item.Id, item.Name, $"{FormatDate(item.Start)} — {FormatDate(item.Finish)} · {States.Single(choice => choice.Value == item.State).Label} · {item.Assignee}", item))],
        ControlEntryKind.Acceptance => [.. Control.Acceptance.Select(item => new ControlRow(item.Id, item.Name, string.Format(CultureInfo.CurrentCulture, Strings.ControlAcceptanceRow, OptionalNumber(item.Measured), item.Unit, item.MeetsTolerance is null ? Strings.ControlNotMeasured : item.MeetsTolerance.Value ? Strings.ControlWithinTolerance : Strings.ControlOutsideTolerance, item.Accepted ? Strings.ControlSigned : Strings.ControlUnsigned), item))],
        ControlEntryKind.Journal => [.. Control.Journal.OrderByDescending(item => item.Date).Select(item => new ControlRow(item.Id, item.Name, string.Format(CultureInfo.CurrentCulture, Strings.ControlJournalRow, FormatDate(item.Date), item.Worker, item.Photos.Length, item.Point is { } point ? Number(point.X) + ";" + Number(point.Y) : Strings.ControlUnlinked), item))],
        _ => [.. Document.Project.Revisions.OrderByDescending(item => item.CreatedAt).Select(item => new ControlRow(item.Id, item.Name, item.CreatedAt.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.CurrentCulture), item))],
    };

    /// <summary>
    /// Prefixes each message with the issue's name. A dependency-order issue includes the required
    /// date, or a dash when it has none. Any kind not named here uses the payment warning.
    /// </summary>
    public static string DescribeIssue(ScheduleIssue issue)
    {
        var text = issue.Kind switch
        {
            ScheduleIssueKind.DependencyOrder => string.Format(CultureInfo.CurrentCulture, Strings.ControlDependencyWarning, issue.RequiredDate is { } date ? FormatDate(date) : "—"),
            ScheduleIssueKind.ActualDependencyOrder => Strings.ControlActualDependencyWarning,
            ScheduleIssueKind.CompletionUnconfirmed => Strings.ControlCompletionWarning,
            ScheduleIssueKind.PauseSourceMissing => Strings.ControlPauseWarning,
            ScheduleIssueKind.AcceptanceOutOfTolerance => Strings.ControlToleranceWarning,
            ScheduleIssueKind.AcceptanceInputMissing => Strings.ControlAcceptanceWarning,
            ScheduleIssueKind.MaterialShortage => Strings.ControlMaterialWarning,
            ScheduleIssueKind.ExpenseOverBudget => Strings.ControlExpenseWarning,
            _ => Strings.ControlPaymentWarning,
        };
        return issue.Name + ": " + text;
    }
    /// <summary>
    /// Lays out one bar per task, ordered by start. The span runs from the earliest start to the
    /// latest Ready date. With no tasks it runs from today to tomorrow.
    /// </summary>
    private void BuildGantt()
    {
        var first = Control.Tasks.Select(task => task.Start).DefaultIfEmpty(DateOnly.FromDateTime(DateTime.Today)).Min();
        var last = Control.Tasks.Select(task => task.Ready).DefaultIfEmpty(first.AddDays(1)).Max();
        // Sets pixels per day, capped at 12 and shrunk so the whole span fits in 12000. For
        // example, a 500-day span gives min(12, 24), which is 12, and a 2000-day span gives 6.
        // Max(1, …) prevents division by zero when the span is a single day.
        var scale = Math.Min(12d, 12000d / Math.Max(1, last.DayNumber - first.DayNumber));
        // Each bar's left margin is its offset from the first start times the scale. Its width is
        // at least 2 so short tasks stay visible, and the pause is drawn at the same scale.
        Gantt = [.. Control.Tasks.OrderBy(task => task.Start).Select(task => new GanttRow(
            task.Name,
            FormatDate(task.Start) + " — " + FormatDate(task.Finish),
            new Thickness((task.Start.DayNumber - first.DayNumber) * scale, 0, 0, 0),
            Math.Max(2, task.Days * scale), task.PauseDays * scale, task.State == RenovationTaskState.Complete))];
    }
    /// <summary>
    /// Compares variants of the document's current floor.
    /// </summary>
    private void BuildComparison() => Comparisons = [.. VariantComparison.Of(Document.Project, Document.Floor).Select(
        item => new VariantComparisonRow(item.Name, item.Area, item.Fixtures, item.Cost, item.Problems))];

    /// <summary>
    /// Creates budget items from the computed estimate. It refuses if any budget item already has
    /// an EstimateCode, so repeated imports do not duplicate lines. The code prefixes work,
    /// material, fixture and component record where each line came from.
    /// </summary>
    [RelayCommand]
    private void ImportEstimate()
    {
        if (Control.Budget.Any(item => !string.IsNullOrWhiteSpace(item.EstimateCode)))
        {
            Error = Strings.ControlEstimateAlreadyImported;
            return;
        }
        var project = Document.Project;
        // Uses the project's own catalog when there is one, otherwise the built-in catalog.
        var estimate = Estimate.Of(project, project.Catalog ?? CatalogFile.BuiltIn(), project.Estimate);
        var items = new List<BudgetItem>();
        // Skips works marked as own and works with no quantity. Every remaining work becomes a
        // labour line.
        foreach (var work in estimate.Works.Where(item => !item.IsOwn && item.Quantity > 0))
            items.Add(new BudgetItem(Guid.NewGuid(), work.Work.Name, CostCategory.Labour, EstimateViewModel.StageName(work.Work.Stage), work.Quantity, work.Work.Unit, work.UnitPrice) { EstimateCode = $"work:{work.Place}" });
        foreach (var material in estimate.Materials)
        {
            // The material is placed in the earliest stage, by enum order, of the works that use
            // it. It falls back to the rough stage when no work uses it.
            var stage = estimate.Works.Where(work => work.Work.Materials.Any(use => use.Material == material.Material.Code)).Select(work => work.Work.Stage).DefaultIfEmpty(ZenriZo.Domain.Estimating.Stage.Rough).Min();
            items.Add(new BudgetItem(Guid.NewGuid(), material.Material.Name, CostCategory.Materials, EstimateViewModel.StageName(stage), material.Packages, material.Material.PackageName ?? material.Material.Unit, material.PackagePrice) { EstimateCode = "material:" + material.Material.Code, Link = material.Link ?? "" });
        }
        items.AddRange(estimate.Equipment.Select(item => new BudgetItem(Guid.NewGuid(), item.Name, CostCategory.Equipment, "", 1, Strings.ControlPieces, item.Cost) { EstimateCode = $"fixture:{item.Fixture.Id.Value}" }));
        items.AddRange(estimate.ServicePurchases.Select(item => new BudgetItem(Guid.NewGuid(), item.Name, CostCategory.Materials, Strings.ControlRoughStage, item.Count, Strings.ControlPieces, item.Price) { EstimateCode = $"component:{item.Id.Value}" }));
        // The imported lines are appended after the existing budget and checked together.
        var next = Control with { Budget = Control.Budget.AddRange(items) };
        if (!next.IsValid)
        {
            Invalid();
            return;
        }
        if (Change(current => current with { Control = next }))
        {
            // Switches to the first kind. If Kind changes, OnKindChanged already clears the draft
            // and refreshes. The explicit Refresh covers the case where it was already the first
            // kind.
            Kind = Kinds[0];
            Refresh();
        }
    }

    /// <summary>
    /// Appends a chain of nine one-day tasks starting today, one per day, each depending on the one
    /// before. For example, the third task starts two days from today and depends only on the
    /// second.
    /// </summary>
    [RelayCommand]
    private void AddSequence()
    {
        string[] names = [Strings.ControlStageDemolition, Strings.ControlStagePartitions, Strings.ControlStageServices, Strings.ControlStagePlaster, Strings.ControlStageScreed, Strings.ControlStageWaterproofing, Strings.ControlStageFinish, Strings.ControlStageEquipment, Strings.ControlStageAcceptance];
        var start = DateOnly.FromDateTime(DateTime.Today);
        Guid? previous = null;
        var tasks = new List<RenovationTask>();
        foreach (var name in names)
        {
            var task = new RenovationTask(Guid.NewGuid(), name, start, 1, 0)
            {
                Dependencies = previous is { } id ? [id] : [],
                Source = Strings.ControlSequenceSource,
            };
            tasks.Add(task);
            previous = task.Id;
            start = start.AddDays(1);
        }
        // The chain is added to the existing tasks and the combined list is validated as a whole.
        var next = Control with { Tasks = Control.Tasks.AddRange(tasks) };
        if (!next.IsValid)
        {
            Invalid();
            return;
        }
        if (Change(project => project with { Control = next }))
        {
            // Shows the task list so the new chain is visible.
            Kind = Kinds.Single(choice => choice.Value == ControlEntryKind.Task);
            Refresh();
        }
    }

    /// <summary>
    /// Replaces the task list with the result of Scheduling.Align and refreshes after a successful
    /// commit.
    /// </summary>
    [RelayCommand]
    private void AlignDates()
    {
        if (Change(project => project with { Control = Control with { Tasks = Scheduling.Align(Control.Tasks) } }))
            Refresh();
    }

    /// <summary>
    /// Records a revision named with the untrimmed draft name and the current time. It then selects
    /// the last entry in Revisions, which loads it into the draft.
    /// </summary>
    private void Capture()
    {
        if (Change(project => ProjectVersions.Capture(project, Name, DateTimeOffset.Now)))
        {
            Refresh();
            Selected = Rows.FirstOrDefault(row => row.Id == Document.Project.Revisions[^1].Id);
        }
    }

    /// <summary>
    /// Works only when a revision row is selected. The project returned by ProjectVersions.Restore
    /// replaces the current one through Change, so it can be undone.
    /// </summary>
    [RelayCommand]
    private void RestoreRevision()
    {
        if (Selected?.Value is ProjectRevision revision && Change(project => ProjectVersions.Restore(project, revision.Id)))
            Refresh();
    }

    /// <summary>
    /// Attaches an image to the selected saved expense or journal entry. The document is captured
    /// before the file picker, because the user can edit or switch documents while it is open.
    /// After the file is read and checked, the target is compared again before anything is changed.
    /// </summary>
    [RelayCommand]
    private async Task AddImage()
    {
        if (Selected?.Value is not Expense and not RenovationJournal || Selected is not { } row)
        {
            Error = Strings.ControlSaveBeforeImage;
            return;
        }
        var captured = Document;
        var path = await context.Shell.PickImage();
        if (path is null)
            return;
        try
        {
            await using var file = File.OpenRead(path);
            var length = file.Length;
            // Accepts files from 1 byte up to 8 MiB, which is 8,388,608 bytes.
            if (length is <= 0 or > 8 * 1024 * 1024)
                throw new InvalidDataException("Receipt or photo exceeds the image size limit.");
            // The length fits in an int because of the limit above.
            var bytes = new byte[(int)file.Length];
            await file.ReadExactlyAsync(bytes);
            // If the file grew or shrank after the size check, the bytes read would not match, so
            // the image is rejected.
            if (file.Length != bytes.Length)
                throw new InvalidDataException("Image changed during reading.");
            using var data = SKData.CreateCopy(bytes);
            using var codec = SKCodec.Create(data);
            // The pixel count is computed as long to avoid int overflow. For example, 5000 by 4000
            // is 20,000,000 pixels and is rejected, while 4000 by 4000 is exactly 16,000,000 and
            // is accepted.
            if (codec is null || codec.Info.Width <= 0 || codec.Info.Height <= 0 || (long)codec.Info.Width * codec.Info.Height > 16_000_000)
                throw new InvalidDataException("Image format or dimensions are not supported.");
            // The same document instance, row id and record type must still be selected. Otherwise
            // the image would be attached to a different entry.
            if (captured != Document || Selected?.Id != row.Id || Selected.Value.GetType() != row.Value.GetType())
            {
                Error = Strings.AccessDrawingChanged;
                AppLog.Warning("Photo target changed during image selection");
                return;
            }
            // Decoding proves the pixel data is readable. The bitmap itself is only disposed, and
            // the original bytes are what get stored.
            using var bitmap = SKBitmap.Decode(data) ?? throw new InvalidDataException("Image pixels cannot be decoded.");
            // A fresh name per image keeps attachments from colliding.
            var attachment = $"repair-{Guid.NewGuid():N}.image";
            var control = Control;
            // An expense's single receipt is replaced, while a journal entry's photo is appended.
            // If the entry no longer exists in the control, nothing changes.
            if (row.Value is Expense && control.Expenses.Any(item => item.Id == row.Id))
                control = control with { Expenses = [.. control.Expenses.Select(item => item.Id == row.Id ? item with { Receipt = attachment } : item)] };
            else if (row.Value is RenovationJournal && control.Journal.Any(item => item.Id == row.Id))
                control = control with { Journal = [.. control.Journal.Select(item => item.Id == row.Id ? item with { Photos = item.Photos.Add(attachment) } : item)] };
            else
            {
                Error = Strings.AccessDrawingChanged;
                return;
            }
            if (!control.IsValid)
            {
                Invalid();
                return;
            }
            // The attachment is stored as a new copy of the read bytes, together with the updated
            // control, in one project.
            var updated = Document.Project with
            {
                Control = control,
                Attachments = Document.Project.Attachments.Add(attachment, [.. bytes]),
            };
            // Runs before committing. Any exception it raises is reported by the catch below, and
            // the project stays unchanged.
            ProjectFile.ValidateAttachments(updated);
            if (Change(_ => updated))
                Refresh();
        }
        catch (Exception ex)
        {
            AppLog.Error(ex, "Cannot attach renovation receipt or photo");
            // Any failure while reading, decoding or validating ends here. It is logged and shown
            // as the image error.
            Error = Strings.ControlImageFailed;
        }
    }

    /// <summary>
    /// Clears the selected expense's receipt or every photo of the selected journal entry. Other
    /// row types leave the project as it is.
    /// </summary>
    [RelayCommand]
    private void RemoveImages()
    {
        if (Selected is not { } row)
            return;
        if (Change(project => row.Value switch
        {
            Expense => project with
            {
                Control = Control with { Expenses = [.. Control.Expenses.Select(item => item.Id == row.Id ? item with { Receipt = null } : item)] },
            },
            RenovationJournal => project with
            {
                Control = Control with { Journal = [.. Control.Journal.Select(item => item.Id == row.Id ? item with { Photos = [] } : item)] },
            },
            _ => project,
        }))
        {
            Refresh();
        }
    }

    /// <summary>
    /// Requires a saved journal entry. Records the document, floor, variant and entry id before
    /// raising PointRequested, so CompletePoint can detect changes made meanwhile.
    /// </summary>
    [RelayCommand]
    private void MarkPoint()
    {
        if (Selected?.Value is not RenovationJournal journal)
        {
            Error = Strings.ControlSaveBeforeImage;
            return;
        }
        pointRequest = (Document, Document.Floor, Document.Variant, journal.Id);
        PointRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses a pending point request at most once, because the request is cleared before any check.
    /// Calling it again or without a request does nothing.
    /// </summary>
    public void CompletePoint(Avalonia.Point point)
    {
        if (pointRequest is not (var document, var floor, var variant, var id))
            return;
        pointRequest = null;
        // Rejects the point if the document, floor or variant differ from when the request was
        // made, or if the journal entry was deleted.
        if (document != Document || floor != Document.Floor || variant != Document.Variant || !Control.Journal.Any(item => item.Id == id))
        {
            Error = Strings.AccessDrawingChanged;
            AppLog.Warning("Journal point target changed during placement");
            return;
        }
        // Stores the floor and variant with the point, so Refresh can later warn when that
        // location no longer exists.
        var next = Control with
        {
            Journal = [.. Control.Journal.Select(item => item.Id == id ? item with
            {
                Floor = floor,
                Variant = variant,
                Point = ZenriZo.Domain.Units.PlanPoint.FromComputed(new ZenriZo.Domain.Geometry.Vec2(point.X, point.Y)),
            } : item)],
        };
        if (!next.IsValid)
        {
            Invalid();
            return;
        }
        if (Change(project => project with { Control = next }))
            Refresh();
    }

    /// <summary>
    /// Raises ShowPointRequested only for a journal entry that has a stored point.
    /// </summary>
    [RelayCommand]
    private void ShowPoint()
    {
        if (Selected?.Value is RenovationJournal { Point: not null } item)
            ShowPointRequested?.Invoke(this, item);
    }

    /// <summary>
    /// Clears the property first, so the view receives null before the old bitmap is disposed.
    /// </summary>
    private void ClearPreview()
    {
        var previous = Preview;
        Preview = null;
        previous?.Dispose();
    }

    /// <summary>
    /// Labels attachments 1, 2, 3 and so on in stored order, then selects the last one, which
    /// triggers its preview. For example, three names give labels one to three and preview the
    /// third.
    /// </summary>
    private void ShowAttachments(IEnumerable<string> names)
    {
        ClearPreview();
        var values = names.ToArray();
        Attachments = string.Format(CultureInfo.CurrentCulture, Strings.ControlPhotoCount, values.Length);
        Photos = [.. values.Select((name, index) => new Choice<string>(name, string.Format(CultureInfo.CurrentCulture, Strings.ControlPhotoNumber, index + 1)))];
        Photo = Photos.LastOrDefault();
    }

    /// <summary>
    /// Raises notifications for every flag and caption derived from Kind. When the user changes the
    /// kind, rather than Refresh or Load, it clears the selection and draft and rebuilds the rows
    /// for the new kind.
    /// </summary>
    partial void OnKindChanged(Choice<ControlEntryKind>? value)
    {
        foreach (var property in new[] { nameof(IsBudget), nameof(IsExpense), nameof(IsPayment), nameof(IsOffer), nameof(IsTask), nameof(IsAcceptance), nameof(IsJournal), nameof(IsRevision), nameof(HasCategory), nameof(HasAmount), nameof(HasDate), nameof(HasWorker), nameof(HasTask), nameof(HasNotes), nameof(HasImages), nameof(HasUnits), nameof(HasDays), nameof(HasSource) })
            OnPropertyChanged(property);
        foreach (var property in new[] { nameof(NameCaption), nameof(PriceCaption), nameof(DateCaption), nameof(WorkerCaption), nameof(SourceCaption), nameof(ApplyCaption) })
            OnPropertyChanged(property);
        if (!refreshing)
        {
            Selected = null;
            New();
            Refresh();
        }
    }
    /// <summary>
    /// The Apply caption and the Remove command's availability depend on the selection. A row
    /// chosen by the user is loaded into the draft. Rows set during Refresh or Load are not loaded
    /// here, and clearing the selection loads nothing.
    /// </summary>
    partial void OnSelectedChanged(ControlRow? value)
    {
        OnPropertyChanged(nameof(ApplyCaption));
        RemoveCommand.NotifyCanExecuteChanged();
        if (!refreshing && value is not null)
            Load(value);
    }

    /// <summary>
    /// Shows a preview of the chosen attachment. It uses the same size and pixel limits as
    /// AddImage, and a file that exceeds them simply shows no preview. A missing attachment name
    /// also leaves the preview empty.
    /// </summary>
    partial void OnPhotoChanged(Choice<string>? value)
    {
        ClearPreview();
        if (value is null || !Document.Project.Attachments.TryGetValue(value.Value, out var data))
            return;
        try
        {
            if (data.Length > 8 * 1024 * 1024)
                return;
            using var image = SKData.CreateCopy(data.AsSpan());
            using var codec = SKCodec.Create(image);
            if (codec is null || codec.Info.Width <= 0 || codec.Info.Height <= 0 || (long)codec.Info.Width * codec.Info.Height > 16_000_000)
                return;
            // The bitmap reads from a read-only stream over a copy of the stored bytes.
            using var bytes = new MemoryStream([.. data], false);
            Preview = new Bitmap(bytes);
        }
        catch (Exception ex)
        {
            AppLog.Warning(ex, "Cannot preview a renovation image");
            Error = Strings.ControlImageFailed;
        }
    }
}
