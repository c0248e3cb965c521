namespace ZenriZo.Domain.Model;

/// <summary>Planned budget line item.</summary>
public sealed record BudgetItem(
    Guid Id,
    string Name,
    CostCategory Category,
    string Stage,
    decimal Quantity,
    string Unit,
    decimal UnitPrice)
{
    /// <summary>Planned total for the line item.</summary>
    public decimal PlannedCost => Quantity * UnitPrice;

    /// <summary>Optional linked schedule task.</summary>
    public Guid? Task { get; init; }

    /// <summary>Construction due/install date for procurement planning.</summary>
    public DateOnly? RequiredBy { get; init; }
    /// <summary>Quantity already ordered.</summary>
    public decimal Ordered { get; init; }
    /// <summary>Quantity already received.</summary>
    public decimal Received { get; init; }
    /// <summary>Optional supplier, vendor, distributor, or quote reference.</summary>
    public string Supplier { get; init; } = "";
    /// <summary>Optional quote, product, or spreadsheet link.</summary>
    public string Link { get; init; } = "";
    /// <summary>Source estimate item code such as CTE-STR-001.</summary>
    public string EstimateCode { get; init; } = "";

    /// <summary>Whether the item satisfies the documented control boundary.</summary>
    public bool IsValid =>
        ControlValidation.Identity(Id, Name) &&
        Enum.IsDefined(Category) &&
        Stage is not null && Stage.Length <= 200 &&
        Quantity is >= 0 and <= 1_000_000_000 &&
        Unit is not null && Unit.Length is > 0 and <= 50 &&
        ControlValidation.Money(UnitPrice) &&
        ControlValidation.Date(RequiredBy) &&
        Ordered is >= 0 and <= 1_000_000_000 &&
        Received is >= 0 and <= 1_000_000_000 &&
        Supplier is not null && Supplier.Length <= 500 &&
        Link is not null && Link.Length <= 4_000 &&
        EstimateCode is not null && EstimateCode.Length <= 500;
}
