using System.Collections.Frozen;
using System.Reflection;
using System.Text.Json;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>IEC/AU cable-design DATA, plus the design arithmetic that READS it.</summary>
/// <remarks>
/// Same split as <see cref="EnergyTariffReference"/>: the standard numbers live OUT of code
/// in the embedded <c>cable-design-iec.json</c>, and the METHOD stays here, reading them. A record,
/// not a domain entity: reference data arrives, it is never created.
/// </remarks>
public sealed record CableDesignReference(
    string Version,
    string Material,
    string Insulation,
    string CapacitySource,
    string TemperatureSource,
    string GroupSource,
    string ProtectionSource,
    string DropSource,
    string FaultSource,
    CableCapacityRow[] Capacity,
    Dictionary<int, decimal> Temperature,
    Dictionary<int, decimal> Bunched,
    decimal CopperResistance,
    decimal Reactance)
{
    /// <summary>The built-in IEC table, loaded once — tables, source strings and all.</summary>
    public static CableDesignReference BuiltIn => Reference.Value;

    /// <summary>
    /// Built on first read of BuiltIn and cached; a missing resource or bad JSON throws from that
    /// first read, not at type load.
    /// </summary>
    private static readonly Lazy<CableDesignReference> Reference = new(() =>
    {
        // The resource name must match the assembly's default namespace plus folder plus file
        // name, or the stream is null and the load fails.
        using var stream = typeof(CableDesignReference).Assembly
            .GetManifestResourceStream("ZenriZo.Domain.Estimating.cable-design-iec.json")!;
        // Case-insensitive so the file's property names need not match the record's casing.
        return JsonSerializer.Deserialize<CableDesignReference>(stream,
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
    });

    /// <summary>
    /// The sustained current the design CAN carry — the tables and nothing more.
    /// </summary>
    /// <returns>
    /// ampacity × temperature × grouping × additional factors, or <c>null</c> when capacity cannot
    /// be established (an unapproved design, an unlisted section, an unlisted ambient). Every limit
    /// the OWNER may replace — protection, voltage drop, the fault loop — is applied by the caller
    /// over this figure, never by it.
    /// </returns>
    public decimal? Ampacity(CableDesign design)
    {
        // Sections must match a capacity row exactly; there is no rounding up to the next listed
        // size.
        if (!design.IsValid || Capacity.FirstOrDefault(row => row.Section == design.Section) is not { } tabled)
            return null;
        // Takes the smallest tabled ambient at or above the design's, so 31 °C with keys 30 and 35
        // uses the 35 factor.
        var temperature = Temperature
            .Where(pair => (decimal)pair.Key >= design.AmbientCelsius)
            .OrderBy(pair => pair.Key).FirstOrDefault();
        var grouping = Bunched
            .Where(pair => pair.Key >= design.BunchedCircuits)
            .OrderBy(pair => pair.Key).FirstOrDefault();
        // An ambient above every key, or grouping above every key, yields a default pair with
        // value 0, which gives null here.
        if (design.AmbientCelsius < Temperature.Keys.Min() || temperature.Value == 0 || grouping.Value == 0)
            return null;
        return tabled.At(design.Installation, design.LoadedConductors)
               * temperature.Value * grouping.Value * design.AdditionalFactor;
    }
}
