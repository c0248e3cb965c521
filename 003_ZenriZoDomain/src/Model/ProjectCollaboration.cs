/*
 * Defines two immutable records: a dated site journal entry, with optional links to a task, floor,
 * variant, plan point and photos, and a named revision snapshot that points to an attachment.
 * Construction does no checks, so each record exposes a computed IsValid built on
 * ControlValidation helpers.
 */
using System.Collections.Immutable;

using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>Evidence-bearing site journal entry.</summary>
public sealed record RenovationJournal(
    Guid Id,
    DateOnly Date,
    JournalKind Kind,
    string Name,
    string Worker,
    string Note)
{
    public Guid? Task { get; init; }
    public FloorId? Floor { get; init; }
    public VariantId? Variant { get; init; }
    public PlanPoint? Point { get; init; }
    /// <summary>
    /// Starts empty rather than default so that an entry with no photos passes IsValid's IsDefault
    /// check.
    /// </summary>
    public ImmutableArray<string> Photos { get; init; } = ImmutableArray<string>.Empty;
    /// <summary>
    /// Photo names must be unique by ordinal comparison, so "a.jpg" twice fails but "a.jpg" with
    /// "A.jpg" passes. A Point needs both Floor and Variant, and each coordinate must lie within
    /// ±1,000,000,000.
    /// </summary>
    public bool IsValid => ControlValidation.Identity(Id, Name) && ControlValidation.Date(Date)
        && Enum.IsDefined(Kind) && Worker is { Length: <= 500 } && Note is { Length: <= 20_000 }
        && !Photos.IsDefault && Photos.Length <= 100
        && Photos.All(static name => name is { Length: > 0 } && ControlValidation.Attachment(name))
        && Photos.Distinct(StringComparer.Ordinal).Count() == Photos.Length
        && (!Point.HasValue || (Floor.HasValue && Variant.HasValue
            && Math.Abs(Point.Value.X) <= 1_000_000_000m && Math.Abs(Point.Value.Y) <= 1_000_000_000m));
}

/// <summary>Durable immutable app-state snapshot.</summary>
public sealed record ProjectRevision(
    Guid Id,
    string Name,
    DateTimeOffset CreatedAt,
    string Attachment)
{
    /// <summary>
    /// The year range is checked against CreatedAt's own offset year, not its UTC year.
    /// </summary>
    public bool IsValid => ControlValidation.Identity(Id, Name) && CreatedAt.Year is >= 1900 and <= 2200
        && Attachment is { Length: > 0 } && ControlValidation.Attachment(Attachment);
}
