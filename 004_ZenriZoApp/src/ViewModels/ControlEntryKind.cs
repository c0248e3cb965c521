namespace ZenriZo.App.ViewModels;

/// <summary>The lists of the renovation control sheet, one entry kind each.</summary>
public enum ControlEntryKind
{
    Budget,
    Expense,
    Payment,
    Offer,
    Task,
    Acceptance,
    Journal,
    Revision,
}
