/*
 * Loads, merges, checks and saves the catalog of fixture types. The shipped catalog is read once
 * from an embedded JSON resource through Read, which maps the DTO records to domain types in
 * FromDto and validates the result. Write validates first and then maps back through ToDto.
 * Of(Project) lays a project's custom types over the shipped set by code, and Validate consults
 * the shipped catalog when a type names an EstimateAs template.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using CutPlanner.Domain;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Materials;
using ZenriZo.Domain.Units;
using Length = ZenriZo.Domain.Units.Length;

namespace ZenriZo.Domain.Model;

/// <summary>Typical Russian refurbishment fixtures.</summary>
public sealed record FixtureCatalog(ImmutableArray<FixtureType> Types)
{
    private const string BuiltInResource = "ZenriZo.Domain.Model.fixtures-ru-base.json";
    /// <summary>
    /// Property names are camelCase, and enums are written as camelCase strings; integer enum
    /// values are still accepted when reading.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true) },
    };
    /// <summary>
    /// Nothing is read until the first BuiltIn call, and that single parsed instance is then shared
    /// by every later caller.
    /// </summary>
    private static readonly Lazy<FixtureCatalog> BuiltInCatalog = new(ReadBuiltIn);

    public static FixtureCatalog BuiltIn() => BuiltInCatalog.Value;

    /// <summary>The shipped typical types plus this project's own custom types. A saved custom
    /// type overrides the shipped type carrying the same code.</summary>
    public static FixtureCatalog Of(Project project)
    {
        // Codes compare ordinally, so a custom "sink" replaces a shipped "sink" but not a shipped
        // "Sink".
        var custom = project.CustomFixtureTypes.Select(static type => type.Code).ToHashSet(StringComparer.Ordinal);
        // With no custom types, the shared built-in instance is returned as is.
        if (custom.Count == 0) return BuiltIn();
        var types = new List<FixtureType>();
        // Shipped types that are not overridden come first, in file order, followed by the custom
        // types in project order.
        types.AddRange(BuiltIn().Types.Where(type => !custom.Contains(type.Code)));
        foreach (var type in project.CustomFixtureTypes) types.Add(type);
        // The array is freshly built and kept nowhere else, so it is wrapped without a second
        // copy.
        return new FixtureCatalog(ImmutableCollectionsMarshal.AsImmutableArray(types.ToArray()));
    }

    /// <summary>
    /// Returns null when no type has the code; Validate guarantees there is at most one match.
    /// </summary>
    public FixtureType? Type(string code) => Types.FirstOrDefault(type => type.Code == code);

    /// <summary>
    /// Matching is exact and case-sensitive, and Validate keeps each Remplanner code on at most one
    /// type.
    /// </summary>
    public FixtureType? ForRemplanner(string code) =>
        Types.FirstOrDefault(type => type.Remplanner.Contains(code));

    public IEnumerable<FixtureType> Of(FixtureDiscipline discipline) =>
        Types.Where(type => type.Discipline == discipline);

    public static FixtureCatalog Read(Stream stream)
    {
        try
        {
            // A JSON null document yields null and is reported as empty, while syntax errors
            // surface as InvalidDataException with the JsonException inside.
            var dto = JsonSerializer.Deserialize<FixtureCatalogDto>(stream, Options)
                ?? throw new InvalidDataException("The fixture reference is empty.");
            return FromDto(dto);
        }
        catch (JsonException error)
        {
            throw new InvalidDataException("The fixture reference is not valid JSON.", error);
        }
    }

    public static void Write(FixtureCatalog catalog, Stream stream)
    {
        // Validating first means an invalid catalog writes nothing to the stream.
        catalog.Validate();
        JsonSerializer.Serialize(stream, ToDto(catalog), Options);
    }

    internal static FixtureCatalog FromDto(FixtureCatalogDto dto)
    {
        // A file without a format field reads as format 1 through the record's constructor
        // default.
        if (dto.Format != 1 || dto.Types is null)
            throw new InvalidDataException("The fixture reference has an unsupported format or no types.");
        // A missing name falls back to the code, and missing Remplanner or outline lists become
        // empty; every dimension is read as millimetres.
        var catalog = new FixtureCatalog([..dto.Types.Select(type => new FixtureType(
            type.Code ?? throw new InvalidDataException("A fixture type has no code."),
            type.Name ?? type.Code,
            type.Discipline,
            type.Symbol,
            Length.Mm(type.Width),
            Length.Mm(type.Depth),
            Length.Mm(type.Height),
            Length.Mm(type.Elevation),
            [..type.Remplanner ?? []])
        {
            EstimateAs = type.EstimateAs,
            Outline = [..(type.Outline ?? []).Select(point => PlanPoint.Mm(point.X, point.Y))],
        })]);
        catalog.Validate();
        return catalog;
    }

    public void Validate()
    {
        // Codes may contain only ASCII letters, digits and hyphens. Width and depth must be above
        // zero, while height and elevation may be zero. Enums given as integers must be defined
        // members.
        if (Types.Any(type => string.IsNullOrWhiteSpace(type.Code) ||
                type.Code.Any(character => !char.IsAsciiLetterOrDigit(character) && character != '-') ||
                string.IsNullOrWhiteSpace(type.Name) ||
                !type.Width.IsPositive || !type.Depth.IsPositive ||
                type.Height < Length.Zero || type.Elevation < Length.Zero ||
                !Enum.IsDefined(type.Discipline) ||
                !Enum.IsDefined(type.Symbol)) ||
            Types.Select(static type => type.Code).Distinct(StringComparer.Ordinal).Count() != Types.Length)
            throw new InvalidDataException("Fixture codes, names, dimensions or disciplines are invalid.");
        // The template must name a shipped type; a project's custom type is not accepted.
        if (Types.Any(type => type.EstimateAs is { } template && BuiltIn().Type(template) is null))
            throw new InvalidDataException("The fixture type has an invalid installation template.");
        foreach (var type in Types.Where(static type => !type.Outline.IsDefaultOrEmpty))
        {
            if (type.Outline.Length < 3)
                throw new InvalidDataException("A fixture outline needs at least three vertices.");
            var factory = new GeometryFactory();
            // The vertex list is stored open, so the first vertex is appended to close the ring.
            var outline = factory.CreatePolygon([
                ..type.Outline.Append(type.Outline[0]).Select(static point => new Coordinate((double)point.X, (double)point.Y)),
            ]);
            // Vertices are relative to the fixture centre: with width 600 and depth 400, X must
            // stay within ±300 and Y within ±200.
            var halfWidth = type.Width.Millimetres / 2m;
            var halfDepth = type.Depth.Millimetres / 2m;
            // IsValid rejects self-crossing rings, and the area test rejects collinear vertices.
            if (!outline.IsValid || outline.Area <= 0 ||
                type.Outline.Any(point => Math.Abs(point.X) > halfWidth || Math.Abs(point.Y) > halfDepth))
                throw new InvalidDataException("A fixture outline must be a simple polygon within its dimensions.");
        }
        // Uniqueness is checked across the whole catalog, not within each type.
        var remplanners = Types.SelectMany(static type => type.Remplanner).ToArray();
        if (remplanners.Any(string.IsNullOrWhiteSpace) ||
            remplanners.Distinct(StringComparer.Ordinal).Count() != remplanners.Length)
            throw new InvalidDataException("A Remplanner code is empty or assigned to more than one fixture type.");
    }

    /// <summary>
    /// An empty outline is written as null, which FromDto reads back as empty.
    /// </summary>
    internal static FixtureCatalogDto ToDto(FixtureCatalog catalog) => new([..catalog.Types.Select(type => new FixtureTypeDto(
        type.Code,
        type.Name,
        type.Discipline,
        type.Symbol,
        type.Width.Millimetres,
        type.Depth.Millimetres,
        type.Height.Millimetres,
        type.Elevation.Millimetres,
        [..type.Remplanner],
        type.EstimateAs,
        type.Outline.IsDefaultOrEmpty ? null : [..type.Outline.Select(static point => new FixtureOutlinePointDto(point.X, point.Y))]))]);

    private static FixtureCatalog ReadBuiltIn()
    {
        using var stream = typeof(FixtureCatalog).Assembly.GetManifestResourceStream(BuiltInResource) ??
            throw new InvalidOperationException($"Resource {BuiltInResource} is missing.");
        return Read(stream);
    }
}

/// <summary>
/// ToDto omits the format, so every written file declares format 1.
/// </summary>
internal sealed record FixtureCatalogDto(List<FixtureTypeDto> Types, int Format = 1);

internal sealed record FixtureTypeDto(
    string Code,
    string Name,
    FixtureDiscipline Discipline,
    FixtureSymbol Symbol,
    decimal Width,
    decimal Depth,
    decimal Height,
    decimal Elevation,
    List<string> Remplanner,
    string? EstimateAs = null,
    List<FixtureOutlinePointDto>? Outline = null);

/// <summary>
/// Millimetre offsets from the fixture's centre.
/// </summary>
internal sealed record FixtureOutlinePointDto(decimal X, decimal Y);
