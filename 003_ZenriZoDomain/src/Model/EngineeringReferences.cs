/*
 * Reads the built-in ventilation and outlet reference catalog from an embedded JSON resource and
 * serves lookups by kind. The catalog is read once, lazily, on the first lookup; a read that fails
 * is cached by Lazy and rethrown on every later lookup. Read rejects the whole catalog if any enum
 * kind is missing or appears twice, or if any value falls outside its allowed range. That check is
 * what lets the lookups call Single without ever finding zero or several matches.
 */
using System.Collections.Immutable;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Axis bounds are kept within ±100000, and MinimumAxis is never above MaximumAxis.
/// </summary>
public sealed record OutletReference(OutletReferenceKind Kind, decimal MinimumAxis, decimal MaximumAxis,
    ImmutableArray<ServiceSystem> Systems, string Source)
{
    /// <summary>Returns the fixed axis; null means the whole range remains an assignable band.</summary>
    public decimal? FixedAxis => MinimumAxis == MaximumAxis ? MinimumAxis : null;
}

public static class EngineeringReferences
{
    public static VentilationReference Ventilation(VentilationReferenceKind kind) =>
        BuiltIn.Value.Ventilation.Single(item => item.Kind == kind);
    public static OutletReference Outlet(OutletReferenceKind kind) =>
        BuiltIn.Value.Outlets.Single(item => item.Kind == kind);

    private sealed record Catalog(ImmutableArray<VentilationReference> Ventilation, ImmutableArray<OutletReference> Outlets);

    private static readonly Lazy<Catalog> BuiltIn = new(Read);

    private static Catalog Read()
    {
        // The resource name must match the embedded resource name exactly, or loading fails with a
        // missing-resource error.
        using var stream = typeof(EngineeringReferences).Assembly.GetManifestResourceStream(
            "ZenriZo.Domain.Model.engineering-reference-ru.json")
            ?? throw new InvalidDataException("Engineering reference resource is missing.");
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        // Enum kinds and systems are written in the JSON as names, not numbers.
        options.Converters.Add(new JsonStringEnumConverter());
        var result = JsonSerializer.Deserialize<Catalog>(stream, options)
            ?? throw new InvalidDataException("Engineering reference is empty.");
        // Comparing sorted kinds with the sorted enum values catches both missing and duplicate
        // entries. Outlets may only use cold water, hot water or sewer, and every kind except
        // Manual needs a source.
        if (result.Ventilation.IsDefault || result.Outlets.IsDefault ||
            !result.Ventilation.Select(item => item.Kind).Order().SequenceEqual(
                Enum.GetValues<VentilationReferenceKind>().Order()) ||
            !result.Outlets.Select(item => item.Kind).Order().SequenceEqual(
                Enum.GetValues<OutletReferenceKind>().Order()) ||
            result.Ventilation.Any(item => item.AirChanges < 0m || item.PerPerson < 0m ||
                item.PerSquareMetre < 0m || item.Minimum < 0m || item.ApartmentAirChanges < 0m ||
                string.IsNullOrWhiteSpace(item.Source)) ||
            result.Outlets.Any(item => item.MinimumAxis < -100000m || item.MaximumAxis > 100000m ||
                item.MinimumAxis > item.MaximumAxis || item.Systems.IsDefaultOrEmpty ||
                item.Systems.Any(system => system is not (ServiceSystem.ColdWater or ServiceSystem.HotWater or ServiceSystem.Sewer)) ||
                item.Kind != OutletReferenceKind.Manual && string.IsNullOrWhiteSpace(item.Source)))
            throw new InvalidDataException("Engineering reference data is invalid.");
        return result;
    }
}
