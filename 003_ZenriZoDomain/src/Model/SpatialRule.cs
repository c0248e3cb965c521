/*
 * Defines the immutable settings that plan checks read: measured rules between fixtures, kitchen
 * work-triangle limits, and problem kinds that are disabled or carry source notes. Each rule and
 * kitchen record has an Enabled flag that defaults to true and an IsValid property.
 * PlanCheckSettings.IsValid holds only when every nested rule and kitchen is valid and ids are
 * unique within each list.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Checks;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Describes one measured spatial rule between fixtures with an optional minimum or maximum.
/// Code sources are carried as labels only.
/// </summary>
public sealed partial record SpatialRule(Guid Id, string Name, SpatialMeasure Measure,
    FixtureId First, FixtureId? Second, decimal? Minimum, decimal? Maximum, string Source)
{
    /// <summary>
    /// Init-only, so a rule is switched off by copying it with a with-expression.
    /// </summary>
    public bool Enabled { get; init; } = true;
}

public sealed record KitchenWorkTriangle(Guid Id, string Name,
    FixtureId? Refrigerator, FixtureId? Sink, FixtureId? Cooktop)
{
    public bool Enabled { get; init; } = true;
    /// <summary>
    /// These leg limits default to 0, and IsValid compares them only when both are nonzero.
    /// </summary>
    public decimal MinimumLeg { get; init; }
    public decimal MaximumLeg { get; init; }
    public decimal MaximumPerimeter { get; init; }
    public decimal AllowedIntrusion { get; init; }
    /// <summary>
    /// The 2000 default already passes IsValid, which needs at least 1 here while the other
    /// measures may be 0.
    /// </summary>
    public decimal ClearHeight { get; init; } = 2000;

    /// <summary>Source label only; no external standard text is retrieved.</summary>
    public string Source { get; init; } = "";

    /// <summary>
    /// Null fixtures are skipped, but present ones must be non-empty and distinct; a Sink and
    /// Cooktop with the same FixtureId fail. MinimumLeg 1200 with MaximumLeg 900 fails, while 1200
    /// with 0 passes.
    /// </summary>
    public bool IsValid => Id != Guid.Empty && Name is { Length: > 0 and <= 200 } &&
                           MinimumLeg is >= 0 and <= 100_000 && MaximumLeg is >= 0 and <= 100_000 &&
                           MaximumPerimeter is >= 0 and <= 300_000 && AllowedIntrusion is >= 0 and <= 10_000 &&
                           ClearHeight is >= 1 and <= 100_000 &&
                           (MinimumLeg == 0 || MaximumLeg == 0 || MinimumLeg <= MaximumLeg) &&
                           Source is { Length: <= 2000 } &&
                           new[] { Refrigerator, Sink, Cooktop }.OfType<FixtureId>().All(id => id.Value != Guid.Empty) &&
                           new[] { Refrigerator, Sink, Cooktop }.OfType<FixtureId>().Distinct().Count() ==
                           new[] { Refrigerator, Sink, Cooktop }.OfType<FixtureId>().Count();
}

public sealed record PlanCheckSettings
{
    public ImmutableHashSet<ProblemKind> Disabled { get; init; } = ImmutableHashSet<ProblemKind>.Empty;
    public ImmutableDictionary<ProblemKind, string> SourceNotes { get; init; } = ImmutableDictionary<ProblemKind, string>.Empty;
    public ImmutableArray<SpatialRule> SpatialRules { get; init; } = [];
    public ImmutableArray<KitchenWorkTriangle> Kitchens { get; init; } = [];

    /// <summary>
    /// Enum.IsDefined rejects cast values outside ProblemKind. A default ImmutableArray set through
    /// a with-expression fails the IsDefault checks.
    /// </summary>
    public bool IsValid => Disabled is not null && Disabled.All(kind => Enum.IsDefined(kind)) &&
                           SourceNotes is not null && SourceNotes.All(pair => Enum.IsDefined(pair.Key) && pair.Value is not null && pair.Value.Length <= 2000) &&
                           !SpatialRules.IsDefault && SpatialRules.Length <= 2000 && SpatialRules.All(rule => rule is not null && rule.IsValid) &&
                           SpatialRules.Select(rule => rule.Id).Distinct().Count() == SpatialRules.Length &&
                           !Kitchens.IsDefault && Kitchens.Length <= 500 && Kitchens.All(kitchen => kitchen is not null && kitchen.IsValid) &&
                           Kitchens.Select(kitchen => kitchen.Id).Distinct().Count() == Kitchens.Length;
}
