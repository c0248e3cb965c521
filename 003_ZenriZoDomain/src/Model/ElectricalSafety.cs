/*
 * Describes electrical panels and their circuits: settings feed a panel assembly that turns its
 * circuits' module counts into a row count and capacity, and each circuit records its consumers,
 * cable and protection.
 */
using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

public sealed record ElectricalPanelSettings(int IncomingModules = 2, int ModulesPerRow = 12, decimal ReservePercent = 20m)
{
    public static readonly ElectricalPanelSettings Default = new();
}

public sealed record PanelAssembly(
    PlanObject Panel,
    ElectricalPanelSettings Settings,
    ImmutableArray<CircuitLine> Circuits)
{
    public int OccupiedModules => Settings.IncomingModules + Circuits.Sum(line => line.Modules);

    /// <summary>
    /// Reserve is added on top of the occupied modules and rounded up: 12 occupied with 20% reserve
    /// gives 12 × 1.2 = 14.4, so 15.
    /// </summary>
    public int RequiredModules => (int)Math.Ceiling(OccupiedModules * (1m + Settings.ReservePercent / 100m));

    /// <summary>
    /// Max keeps at least one row even when no modules are required; 15 required at 12 per row
    /// gives 2 rows and a capacity of 24.
    /// </summary>
    public int Rows => Math.Max(1, (int)Math.Ceiling(RequiredModules / (decimal)Settings.ModulesPerRow));

    public int Capacity => Rows * Settings.ModulesPerRow;
}

public sealed record ElectricalCircuit(CircuitId Id, string Name)
{
    public ImmutableHashSet<FixtureId> Consumers { get; init; } = [];

    public PlanObjectId? Panel { get; init; }

    public string Cable { get; init; } = "";

    public CableDesign Design { get; init; }

    public ElectricalSafety Safety { get; init; }

    public decimal Voltage { get; init; } = 230m;

    public int Phases { get; init; } = 1;

    public decimal DemandFactor { get; init; } = 1m;

    public decimal BreakerAmps { get; init; }

    public int BreakerModules { get; init; } = 1;

    public decimal RcdMilliamps { get; init; }

    public int ProtectionModules { get; init; }
}
