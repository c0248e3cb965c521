namespace ZenriZo.Domain.Model;

/// <summary>Planned future outflow.</summary>
public sealed record PlannedPayment(
    Guid Id,
    string Name,
    DateOnly Due,
    decimal Amount,
    string Payee)
{
    /// <summary>Optional linked schedule task.</summary>
    public Guid? Task { get; init; }

    /// <summary>Whether the planned payment satisfies the documented control boundary.</summary>
    public bool IsValid =>
        ControlValidation.Identity(Id, Name) &&
        ControlValidation.Date(Due) &&
        ControlValidation.Money(Amount) &&
        Payee is not null && Payee.Length <= 500;
}
