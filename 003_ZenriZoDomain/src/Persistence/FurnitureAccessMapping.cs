/*
 * Converts passage records to and from their persistence DTOs and checks passage and furniture
 * opening collections, throwing ProjectFileException with the Corrupted error on any breach.
 * Validate checks a whole plan's passages and then each fixture's openings. FromDto and Openings
 * first build an immutable array, then run the same checks before returning it, so loaded data is
 * checked at the point it is read. ToDto only copies fields and checks nothing.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using PassageRecord = ZenriZo.Domain.Model.Passage;
using PassageDto = ZenriZo.Domain.Persistence.PassageDto;

namespace ZenriZo.Domain.Persistence;

/// <summary>Maps furniture passage channels and validates passages and furniture openings.</summary>
internal static class FurnitureAccessMapping
{
    public static void Validate(PlanVariant plan)
    {
        ValidatePassages(plan.Passages);
        foreach (var fixture in plan.Fixtures.Values)
            ValidateOpenings(fixture.Openings);
    }

    private static void ValidatePassages(ImmutableArray<PassageRecord> passages)
    {
        // Rejects a default array, more than 512 entries, null or invalid entries, and repeated
        // Ids. The null test comes before the Id projection, so short-circuiting stops a null
        // entry from being dereferenced. For example, Ids A, B, A give two distinct values against
        // a length of three, so it throws.
        if (passages.IsDefault
            || passages.Length > 512
            || passages.Any(passage => passage is null || !passage.IsValid)
            || passages.Select(passage => passage.Id).Distinct().Count() != passages.Length)
            throw new ProjectFileException(ProjectFileError.Corrupted, "Passage parameters are invalid.");
    }

    public static ImmutableArray<FixtureOpening> Openings(IReadOnlyList<FixtureOpening>? openings)
    {
        // Null or empty input becomes Empty rather than a default array, so the IsDefault check
        // does not reject missing openings.
        var value = openings is null || openings.Count is 0
            ? ImmutableArray<FixtureOpening>.Empty
            : [.. openings];
        ValidateOpenings(value);
        return value;
    }

    private static void ValidateOpenings(ImmutableArray<FixtureOpening> openings)
    {
        // Same rules as for passages, but with a limit of 64 openings.
        if (openings.IsDefault
            || openings.Length > 64
            || openings.Any(opening => opening is null || !opening.IsValid)
            || openings.Select(opening => opening.Id).Distinct().Count() != openings.Length)
            throw new ProjectFileException(ProjectFileError.Corrupted, "Furniture opening parameters are invalid.");
    }

    /// <summary>
    /// Flattens Start and End into separate X and Y values.
    /// </summary>
    public static List<PassageDto> ToDto(ImmutableArray<PassageRecord> passages) =>
        passages.Select(passage => new PassageDto(
            passage.Id.Value,
            passage.Name,
            passage.Start.X,
            passage.Start.Y,
            passage.End.X,
            passage.End.Y,
            passage.Width,
            passage.Height,
            passage.IncludeOpenings,
            passage.Source)).ToList();

    public static ImmutableArray<PassageRecord> FromDto(IReadOnlyList<PassageDto>? passages)
    {
        // Missing or empty input returns an empty array without validation.
        if (passages is null || passages.Count is 0) return [];
        var value = (passages ?? Array.Empty<PassageDto>()).Select(passage =>
        {
            // A null entry fails at once, before the remaining entries are built.
            if (passage is null) throw new ProjectFileException(ProjectFileError.Corrupted, "Passage is missing.");
            return new PassageRecord(
                new(passage.Id),
                passage.Name,
                PlanPoint.Mm(passage.StartX, passage.StartY),
                PlanPoint.Mm(passage.EndX, passage.EndY),
                passage.Width,
                passage.Height,
                passage.IncludeOpenings) { Source = passage.Source };
        }).ToImmutableArray();
        // Runs after all records are built, so repeated Ids and the size limit are checked on the
        // finished array.
        ValidatePassages(value);
        return value;
    }
}
