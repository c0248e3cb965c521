/*
 * Nine schedule issue kinds covering dependency order, completion, acceptance, materials, expenses
 * and payments.
 */
namespace ZenriZo.Domain.Model;

public enum ScheduleIssueKind
{
    DependencyOrder,
    ActualDependencyOrder,
    CompletionUnconfirmed,
    PauseSourceMissing,
    AcceptanceOutOfTolerance,
    AcceptanceInputMissing,
    MaterialShortage,
    ExpenseOverBudget,
    PaymentOverpaid,
}
