/*
 * Holds one renovation's budget items, expenses, planned payments, offers, tasks, acceptance items
 * and journal entries as immutable arrays, with totals and a validity check over them. IsValid
 * runs ControlValidation.Items on each collection, then checks that ID references resolve and that
 * tasks pass the Scheduling dependency check. The Remove methods return a new copy without the
 * item, with every reference to it cleared, so the links ReferencesAreValid checks keep resolving.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
namespace ZenriZo.Domain.Model;
public sealed record RenovationControl
{
    public ImmutableArray<BudgetItem> Budget { get; init; } = ImmutableArray<BudgetItem>.Empty;
    public ImmutableArray<Expense> Expenses { get; init; } = ImmutableArray<Expense>.Empty;
    public ImmutableArray<PlannedPayment> Payments { get; init; } = ImmutableArray<PlannedPayment>.Empty;
    public ImmutableArray<ContractorOffer> Offers { get; init; } = ImmutableArray<ContractorOffer>.Empty;
    public ImmutableArray<RenovationTask> Tasks { get; init; } = ImmutableArray<RenovationTask>.Empty;
    public ImmutableArray<AcceptanceItem> Acceptance { get; init; } = ImmutableArray<AcceptanceItem>.Empty;
    public ImmutableArray<RenovationJournal> Journal { get; init; } = ImmutableArray<RenovationJournal>.Empty;
    /// <summary>
    /// Sums every budget line's planned cost; an empty budget gives 0.
    /// </summary>
    public decimal Planned => Budget.Sum(item => item.PlannedCost);
    public decimal Spent => Expenses.Sum(item => item.Amount);
    /// <summary>
    /// Unlinked expenses have a null Budget, which never equals the given ID, so they count toward
    /// Spent but not here.
    /// </summary>
    public decimal SpentOn(Guid budget) => Expenses.Where(item => item.Budget == budget).Sum(item => item.Amount);
    /// <summary>
    /// As with SpentOn, expenses with no payment link are left out.
    /// </summary>
    public decimal Paid(Guid payment) => Expenses.Where(item => item.Payment == payment).Sum(item => item.Amount);
    /// <summary>
    /// OfType drops null receipts, and Distinct keeps a name used both as a receipt and a journal
    /// photo only once.
    /// </summary>
    public IEnumerable<string> Attachments => Expenses.Select(item => item.Receipt).OfType<string>()
        .Concat(Journal.SelectMany(item => item.Photos))
        .Distinct();
    /// <summary>
    /// Tasks are capped at 1000 items and the other collections at the default 10,000. Each
    /// collection must also be non-default, hold no null or invalid item and have distinct IDs.
    /// </summary>
    public bool IsValid =>
        ControlValidation.Items(Budget, item => item.Id, item => item.IsValid)
        && ControlValidation.Items(Expenses, item => item.Id, item => item.IsValid)
        && ControlValidation.Items(Payments, item => item.Id, item => item.IsValid)
        && ControlValidation.Items(Offers, item => item.Id, item => item.IsValid)
        && ControlValidation.Items(Tasks, item => item.Id, item => item.IsValid, 1000)
        && ControlValidation.Items(Acceptance, item => item.Id, item => item.IsValid)
        && ControlValidation.Items(Journal, item => item.Id, item => item.IsValid)
        && ReferencesAreValid()
        && Scheduling.HasAcyclicDependencies(Tasks);
    /// <summary>
    /// Builds the ID sets once so each lookup is a hash check. A null reference always passes; a
    /// set one must match an existing item, e.g. an expense pointing at a removed payment's ID
    /// fails.
    /// </summary>
    private bool ReferencesAreValid()
    {
        var budget = Budget.Select(item => item.Id).ToHashSet();
        var payments = Payments.Select(item => item.Id).ToHashSet();
        var tasks = Tasks.Select(item => item.Id).ToHashSet();
        return Expenses.All(item => (!item.Budget.HasValue || budget.Contains(item.Budget.Value))
                                    && (!item.Payment.HasValue || payments.Contains(item.Payment.Value)))
               && Budget.Select(item => item.Task)
                   .Concat(Payments.Select(item => item.Task))
                   .Concat(Acceptance.Select(item => item.Task))
                   .Concat(Journal.Select(item => item.Task))
                   .All(id => !id.HasValue || tasks.Contains(id.Value));
    }
    /// <summary>
    /// Linked expenses are kept but unlinked, so their amounts still count in Spent.
    /// AsImmutableArray wraps the new array without copying it.
    /// </summary>
    public RenovationControl RemoveBudget(Guid id) => this with
    {
        Budget = ImmutableCollectionsMarshal.AsImmutableArray(Budget.Where(item => item.Id != id).ToArray()),
        Expenses = ImmutableCollectionsMarshal.AsImmutableArray(Expenses.Select(item => item.Budget == id ? item with { Budget = null } : item).ToArray())
    };
    public RenovationControl RemovePayment(Guid id) => this with
    {
        Payments = ImmutableCollectionsMarshal.AsImmutableArray(Payments.Where(item => item.Id != id).ToArray()),
        Expenses = ImmutableCollectionsMarshal.AsImmutableArray(Expenses.Select(item => item.Payment == id ? item with { Payment = null } : item).ToArray())
    };
    /// <summary>
    /// Also strips the ID from other tasks' Dependencies and unlinks budget items, payments,
    /// acceptance items and journal entries that pointed at it; those records themselves are kept.
    /// </summary>
    public RenovationControl RemoveTask(Guid id) => this with
    {
        Tasks = ImmutableCollectionsMarshal.AsImmutableArray(Tasks.Where(item => item.Id != id).Select(item => item with
            {
                Dependencies = ImmutableCollectionsMarshal.AsImmutableArray(item.Dependencies.Where(dependency => dependency != id).ToArray())
            }).ToArray()),
        Budget = ImmutableCollectionsMarshal.AsImmutableArray(Budget.Select(item => item.Task == id ? item with { Task = null } : item).ToArray()),
        Payments = ImmutableCollectionsMarshal.AsImmutableArray(Payments.Select(item => item.Task == id ? item with { Task = null } : item).ToArray()),
        Acceptance = ImmutableCollectionsMarshal.AsImmutableArray(Acceptance.Select(item => item.Task == id ? item with { Task = null } : item).ToArray()),
        Journal = ImmutableCollectionsMarshal.AsImmutableArray(Journal.Select(item => item.Task == id ? item with { Task = null } : item).ToArray())
    };
}
internal static class ControlValidation
{
    /// <summary>
    /// IDs must not be Guid.Empty, and names need 1 to 500 characters.
    /// </summary>
    public static bool Identity(Guid id, string name) =>
        id != Guid.Empty && name is not null && name.Length is > 0 and <= 500;
    /// <summary>
    /// Accepts 0 up to one trillion inclusive; negative amounts fail.
    /// </summary>
    public static bool Money(decimal value) => value >= 0 && value <= 1_000_000_000_000m;
    public static bool Date(DateOnly? date) => !date.HasValue || date.Value.Year is >= 1900 and <= 2200;
    public static bool Measurement(decimal? value) => !value.HasValue || value.Value is >= -1_000_000_000 and <= 1_000_000_000;
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so null passes outright, and any other name needs 1 to 200
    /// characters, no "..", and no control characters, slashes, backslashes or colons; "a/b.jpg"
    /// fails.
    /// </summary>
    public static bool Attachment(string? name) =>
        name is null || name.Length is > 0 and <= 200
        && !name.Contains("..", StringComparison.Ordinal)
        && name.All(character => !char.IsControl(character)
            && character is not '/' and not '\\' and not ':');
    /// <summary>
    /// A default array fails at once. Three items with only two distinct IDs give a count of 2
    /// against a length of 3, so duplicates fail.
    /// </summary>
    public static bool Items<T>(ImmutableArray<T> items, Func<T, Guid> id, Func<T, bool> valid, int maximum = 10_000) =>
        !items.IsDefault && items.Length <= maximum && items.All(item => item is not null && valid(item))
        && items.Select(id).Distinct().Count() == items.Length;
}
