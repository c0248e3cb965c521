namespace ZenriZo.Domain.Model;

/// <summary>Recorded actual cost.</summary>
public sealed record Expense(
    Guid Id,
    DateOnly Date,
    string Name,
    CostCategory Category,
    decimal Amount)
{
    /// <summary>Optional related budget item.</summary>
    public Guid? Budget { get; init; }
    /// <summary>Optional payment that represents money leaving the account.</summary>
    public Guid? Payment { get; init; }
    /// <summary>Payee or vendor name.</summary>
    public string Payee { get; init; } = "";
    /// <summary>Additional historical note, including payment method when useful.</summary>
    public string Note { get; init; } = "";
    /// <summary>Safe relative path to the receipt backup.</summary>
    public string Receipt { get; init; }

    /// <summary>Whether the expense satisfies the documented control boundary.</summary>
    public bool IsValid =>
        ControlValidation.Identity(Id, Name) &&
        ControlValidation.Date(Date) &&
        Enum.IsDefined(Category) &&
        ControlValidation.Money(Amount) &&
        Payee is not null && Payee.Length <= 500 &&
        Note is not null && Note.Length <= 10_000 &&
        ControlValidation.Attachment(Receipt);
}
