using System.Collections.Immutable;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Import;

/// <summary>
/// One outcome category of the pre-import summary: a count the import skipped.
/// </summary>
public sealed record SkippedKind(string Code, int Count);

/// <summary>
/// A mapped project plus the skipped-kind summary and the imported counts.
/// </summary>
public sealed record RemplannerImportResult(
    Model.Project Project,
    ImmutableArray<SkippedKind> Skipped)
{
    /// <summary>Imported walls.</summary>
    public int Walls { get; init; }

    /// <summary>Openings attached to the imported walls.</summary>
    public int Openings { get; init; }

    /// <summary>Rooms kept.</summary>
    public int Rooms { get; init; }

    /// <summary>Fixtures matched.</summary>
    public int Fixtures { get; init; }

    /// <summary>Imported panels.</summary>
    public int Panels { get; init; }
}
