namespace ZenriZo.App.ViewModels;

/// <summary>The lists of the renovation control sheet, one entry kind each.</summary>
public enum ControlEntryKind
{
    Task,
    Budget,
    Expense,
    Payment,
    Offer,
    Acceptance,
    Journal,
    Revision,
}
