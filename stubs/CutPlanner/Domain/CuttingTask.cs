// A stand-in for the CutPlanner library: the cutting task handed to an optimizer.
namespace CutPlanner.Domain;

public enum OptimizationGoal
{
    OptimizeMaterialUsage,
    FewestStocksThenLeast,
}

public enum OptimizationEffort
{
    Exhaustive,
    Balanced,
}

public sealed class CuttingSettings
{
    public Length Kerf { get; set; }

    public Length MinUsableRemnant { get; set; }

    public OptimizationGoal Goal { get; set; }

    public OptimizationEffort Effort { get; set; }
}

/// <summary>A piece to cut, wanted Quantity times.</summary>
public sealed class Part
{
    public Length Length { get; set; }

    public int Quantity { get; set; } = 1;

    public string? Label { get; set; }
}

/// <summary>A stock length, available without limit.</summary>
public sealed class StockItem
{
    public Length Length { get; set; }
}

public sealed class CuttingTask
{
    public CuttingSettings Settings { get; set; } = new();

    public List<Part> Parts { get; set; } = [];

    public List<StockItem> Stock { get; set; } = [];
}
