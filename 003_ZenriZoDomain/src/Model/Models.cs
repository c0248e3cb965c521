/*
 * Immutable records for renovation planning: contractor offers, scheduled tasks with dependencies
 * and actual dates, and acceptance items with measured tolerances. Each record's IsValid bounds
 * lengths and ranges itself and passes identity, money, date and measurement checks to
 * ControlValidation.
 */
namespace ZenriZo.Domain.Model;

public sealed record ContractorOffer(
    Guid Id,
    string Contractor,
    string Scope,
    decimal Amount,
    int Days,
    bool IncludesMaterials,
    string Notes)
{
    public bool IsValid =>
        ControlValidation.Identity(Id, Contractor) && Scope is { Length: > 0 and <= 1000 } &&
        ControlValidation.Money(Amount) && Days is >= 0 and <= 10000 && Notes is { Length: <= 10000 };
}

public sealed record RenovationTask(
    Guid Id,
    string Name,
    DateOnly Start,
    int Days,
    int PauseDays)
{
    public System.Collections.Immutable.ImmutableArray<Guid> Dependencies { get; init; } = [];
    public string Assignee { get; init; } = "";
    public string Source { get; init; } = "";
    public RenovationTaskState State { get; init; }
    public DateOnly? ActualStart { get; init; }
    public DateOnly? ActualFinish { get; init; }
    /// <summary>
    /// Finish counts Start as day one: start day 10 with Days 3 finishes day 12, and PauseDays 2
    /// makes Ready day 15.
    /// </summary>
    public DateOnly Finish => Start.AddDays(Days - 1);
    public DateOnly Ready => Finish.AddDays(PauseDays + 1);

    public bool IsValid =>
        ControlValidation.Identity(Id, Name) && ControlValidation.Date(Start) && Days is >= 1 and <= 3650 && PauseDays is >= 0 and <= 3650 &&
        !Dependencies.IsDefault && Dependencies.Length <= 256 && Dependencies.Distinct().Count() == Dependencies.Length && !Dependencies.Contains(Id) &&
        Assignee is { Length: <= 500 } && Source is { Length: <= 2000 } && Enum.IsDefined(State) &&
        ControlValidation.Date(ActualStart) && ControlValidation.Date(ActualFinish) &&
        (ActualFinish is null || ActualStart is not null && ActualFinish.Value >= ActualStart.Value);
}

public sealed record AcceptanceItem(
    Guid Id,
    string Name,
    string Unit,
    string Source)
{
    public Guid? Task { get; init; }
    public decimal? Minimum { get; init; }
    public decimal? Maximum { get; init; }
    public decimal? Measured { get; init; }
    public bool Accepted { get; init; }
    public string Note { get; init; } = "";

    /// <summary>
    /// Null when nothing is measured or no bound is set; bounds are inclusive, so Minimum 2,
    /// Maximum 5 and Measured 5 gives true.
    /// </summary>
    public bool? MeetsTolerance => Measured is null || Minimum is null && Maximum is null ? null :
        Minimum is not null && Measured < Minimum || Maximum is not null && Measured > Maximum ? false : true;

    public bool IsValid =>
        ControlValidation.Identity(Id, Name) && Unit is { Length: <= 50 } && Source is { Length: <= 2000 } &&
        ControlValidation.Measurement(Minimum) && ControlValidation.Measurement(Maximum) &&
        ControlValidation.Measurement(Measured) && (Minimum is null || Maximum is null || Minimum <= Maximum) &&
        Note is { Length: <= 10000 };
}
