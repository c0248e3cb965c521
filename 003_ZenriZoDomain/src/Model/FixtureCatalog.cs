/*
 * Loads, checks and saves the catalog of fixture types. The built-in catalog is parsed on first
 * use from an embedded JSON resource through Read, FromDto and Validate, and each name is then
 * passed through ReferenceNames with the Russian name as fallback. Of(Project) overlays a
 * project's custom types on that built-in set by code. Read and Write share one set of JSON
 * options, and both directions validate the catalog.
 */
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Units;
using L = ZenriZo.Domain.Units.Length;

namespace ZenriZo.Domain.Model;

/// <summary>The addressable appliance library: built-in models plus custom models owned by one project.</summary>
public sealed record FixtureCatalog(ImmutableArray<FixtureType> Types)
{
    /// <summary>
    /// Embedded resource names, qualified by the assembly's default namespace.
    /// </summary>
    private const string BuiltInResource = "ZenriZo.Domain.Model.fixtures-ru-base.json";
    private const string TranslationResource = "ZenriZo.Domain.Model.fixture-names-en.json";
    /// <summary>
    /// Property names and enum values are written in camelCase. Read and Write share these options
    /// so a written file reads back the same.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
    };

    /// <summary>
    /// The resource is parsed only on the first BuiltIn call, and every later call returns that
    /// same instance.
    /// </summary>
    private static readonly Lazy<FixtureCatalog> BuiltInCatalog = new(ReadBuiltIn);

    public static FixtureCatalog BuiltIn() => BuiltInCatalog.Value;

    /// <summary>Built-in models plus those supplied by project; a project model replaces a built-in one with the same code.</summary>
    public static FixtureCatalog Of(Project project)
    {
        // Ordinal set of the project's codes, used to drop the built-in types that the project
        // overrides.
        var custom = project.CustomFixtureTypes.Select(type => type.Code).ToHashSet(StringComparer.Ordinal);
        // With no custom types this returns the shared built-in instance itself rather than a
        // copy.
        if (custom.Count == 0) return BuiltIn();
        // Built-in order is kept and custom types are appended after it. For example, built-in A,
        // B, C with custom B' gives A, C, B'.
        var types = new List<FixtureType>(BuiltIn().Types.Where(type => !custom.Contains(type.Code)));
        foreach (var type in project.CustomFixtureTypes) types.Add(type);
        return new FixtureCatalog([.. types]);
    }

    /// <summary>
    /// Uses ordinal string equality and returns null when no type has the code.
    /// </summary>
    public FixtureType? Type(string code) => Types.FirstOrDefault(type => type.Code == code);

    /// <summary>Matching an addressable external code such as a Remplanner fixture code.</summary>
    public FixtureType? ForRemplanner(string code) =>
        Types.FirstOrDefault(type => type.Remplanner.Contains(code));

    /// <summary>Scanning one discipline.</summary>
    public IEnumerable<FixtureType> Of(FixtureDiscipline discipline) =>
        Types.Where(type => type.Discipline == discipline);

    /// <summary>
    /// A JSON null document and malformed JSON both become InvalidDataException. Validation errors
    /// from FromDto pass through as they are.
    /// </summary>
    public static FixtureCatalog Read(Stream stream)
    {
        try
        {
            return FromDto(
                JsonSerializer.Deserialize<FixtureCatalogDto>(stream, Options)
                    ?? throw new InvalidDataException("The fixture reference is empty."));
        }
        catch (JsonException error)
        {
            throw new InvalidDataException("The fixture reference is not valid JSON.", error);
        }
    }

    public static void Write(FixtureCatalog catalog, Stream stream)
    {
        // Validation comes first, so an invalid catalog throws before any bytes reach the stream.
        catalog.Validate();
        JsonSerializer.Serialize(stream, ToDto(catalog), Options);
    }

    internal static FixtureCatalog FromDto(FixtureCatalogDto dto)
    {
        // If the JSON has no "format" member, the constructor default of 1 applies.
        if (dto.Format != 1 || dto.Types is null)
            throw new InvalidDataException("The fixture reference has an unsupported format or no types.");
        // A missing name falls back to the code. Missing power, flux, accent flag, outline and
        // Remplanner list become 0, 0, false and empty arrays. Sizes are read as millimetres.
        var catalog = new FixtureCatalog(dto.Types.Select(type => new FixtureType(
                type.Code ?? throw new InvalidDataException("A fixture type has no code."),
                type.Name ?? type.Code,
                type.Discipline,
                type.Symbol,
                L.Mm(type.Width),
                L.Mm(type.Depth),
                L.Mm(type.Height),
                L.Mm(type.Elevation),
                (type.Remplanner ?? []).ToImmutableArray())
            {
                EstimateAs = type.EstimateAs,
                Outline = (type.Outline ?? []).Select(point => PlanPoint.Mm(point.X, point.Y)).ToImmutableArray(),
                PowerWatts = type.PowerWatts ?? 0m,
                LuminousFluxLumens = type.LuminousFlux ?? 0m,
                AccentLight = type.AccentLight ?? false,
                Group = type.Group,
            }).ToImmutableArray());
        catalog.Validate();
        return catalog;
    }

    public void Validate()
    {
        // A code must be non-blank ASCII letters, digits or dashes, and unique by ordinal
        // comparison. Width and depth must be strictly positive, while height and elevation may be
        // zero.
        if (Types.Any(type =>
                string.IsNullOrWhiteSpace(type.Code)
                || type.Code.Any(character => !char.IsAsciiLetterOrDigit(character) && character != '-')
                || string.IsNullOrWhiteSpace(type.Name)
                || !type.Width.IsPositive || !type.Depth.IsPositive
                || type.Height < L.Zero || type.Elevation < L.Zero
                || !Enum.IsDefined(type.Discipline)
                || !Enum.IsDefined(type.Symbol))
            || Types.Select(type => type.Code).Distinct(StringComparer.Ordinal).Count() != Types.Length)
            throw new InvalidDataException("Fixture codes, names, dimensions or disciplines are invalid.");
        // An installation template must name a built-in code. A custom type cannot serve as
        // another type's template.
        if (Types.Any(type => type.EstimateAs is { } template && BuiltIn().Type(template) is null))
            throw new InvalidDataException("The fixture type has an invalid installation template.");
        if (Types.Any(type => type.PowerWatts < 0m || type.LuminousFluxLumens < 0m))
            throw new InvalidDataException("A fixture type cannot have a negative power or luminous flux.");
        if (Types.Any(type => type.Group is { } group && (string.IsNullOrWhiteSpace(group)
                                                          || group.Any(c => !char.IsAsciiLetterOrDigit(c) && c != '-'))))
            throw new InvalidDataException("A fixture group code must be letters, digits or dashes.");
        // Outlines are optional. When present, their points are read relative to the fixture's
        // centre.
        foreach (var type in Types.Where(type => !type.Outline.IsDefaultOrEmpty))
        {
            if (type.Outline.Length < 3)
                throw new InvalidDataException("A fixture outline needs at least three vertices.");
            var geometryFactory = new NetTopologySuite.Geometries.GeometryFactory();
            // The first vertex is appended again because the polygon needs a closed ring.
            var footprint = geometryFactory.CreatePolygon(type.Outline
                .Append(type.Outline[0])
                .Select(point => new NetTopologySuite.Geometries.Coordinate((double)point.X, (double)point.Y))
                .ToArray());
            // Each vertex must lie within half the width and half the depth. For example, a 600 mm
            // wide fixture allows X from -300 to 300.
            if (!footprint.IsValid || footprint.Area <= 0
                                   || type.Outline.Any(point =>
                                       Math.Abs(point.X) > type.Width.Millimetres / 2m
                                       || Math.Abs(point.Y) > type.Depth.Millimetres / 2m))
                throw new InvalidDataException(
                    "A fixture outline must be a simple polygon within its dimensions.");
        }

        // Every Remplanner code must be unique across all types, so ForRemplanner can match at
        // most one type.
        var codes = Types.SelectMany(type => type.Remplanner).ToArray();
        if (codes.Any(string.IsNullOrWhiteSpace) || codes.Distinct(StringComparer.Ordinal).Count() != codes.Length)
            throw new InvalidDataException("A Remplanner code is empty or assigned to more than one fixture type.");
    }

    /// <summary>
    /// A zero power or flux, a false accent flag and an empty outline are written as null. FromDto
    /// maps these nulls back to the same values.
    /// </summary>
    internal static FixtureCatalogDto ToDto(FixtureCatalog catalog) =>
        new(
            catalog.Types.Select(type => new FixtureTypeDto(
                type.Code,
                type.Name,
                type.Discipline,
                type.Symbol,
                type.Width.Millimetres,
                type.Depth.Millimetres,
                type.Height.Millimetres,
                type.Elevation.Millimetres,
                [.. type.Remplanner],
                type.EstimateAs,
                type.Outline.IsDefaultOrEmpty ? null
                    : [.. type.Outline.Select(point => new FixtureOutlinePointDto(point.X, point.Y))],
                type.PowerWatts == 0m ? null : type.PowerWatts,
                type.LuminousFluxLumens == 0m ? null : type.LuminousFluxLumens,
                type.AccentLight ? true : null,
                type.Group)).ToList());

    private static FixtureCatalog ReadBuiltIn()
    {
        // If the embedded resource is missing, this throws InvalidOperationException instead of a
        // data error.
        using var stream = typeof(FixtureCatalog).Assembly.GetManifestResourceStream(BuiltInResource)
                           ?? throw new InvalidOperationException(
                               $"Resource {BuiltInResource} is missing.");
        var catalog = Read(stream);
        var names = ReferenceNames.ForInterface(
            TranslationResource, catalog.Types.ToDictionary(type => type.Code, type => type.Name));
        // Only Name changes. Codes, sizes and order stay as read from the resource.
        return new FixtureCatalog(catalog.Types.Select(type => type with { Name = names.Shown(type.Code, type.Name) })
            .ToArray().ToImmutableArray());
    }
}

/// <summary>
/// Format defaults to 1, the only version FromDto accepts.
/// </summary>
internal sealed record FixtureCatalogDto(List<FixtureTypeDto> Types, int Format = 1);
