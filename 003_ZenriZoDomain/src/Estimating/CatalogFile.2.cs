/*
 * Turns the reference catalog into JSON and back, and supplies the built-in one from an embedded
 * resource. Read deserializes into the CatalogDto records, wraps JSON errors in CatalogException,
 * and hands off to FromDto. FromDto checks the format number and required lists, compiles each
 * formula through Parse, and runs the catalog's own Problems check. Write goes the other way
 * through ToDto. Both directions share Options, so a written file reads back with the same names
 * and enum spelling.
 */
using System.Collections.Immutable;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// The reference is a file the person can have their own version of, so it
/// has a format number and complains loudly about anything it can't read —
/// a quantity that doesn't parse fails here, not in front of somebody's
/// client three screens later.
/// </summary>
public static class CatalogFile
{
    public const int FormatVersion = 1;

    private const string BuiltInResource = "ZenriZo.Domain.Estimating.catalog-ru-base.json";

    /// <summary>The reference shipped with the program — read once.</summary>
    public static Catalog BuiltIn() => BuiltInCatalog.Value;

    /// <summary>The project's own copy or, for an estimate first made anywhere else, the program's.</summary>
    public static Catalog Of(Model.Project project) => project.Catalog ?? BuiltIn();

    /// <summary>
    /// Called only through BuiltInCatalog, so the resource stream is opened and parsed at most once
    /// per process.
    /// </summary>
    private static Catalog ReadBuiltIn()
    {
        using var stream = typeof(CatalogFile).Assembly.GetManifestResourceStream(BuiltInResource)
            ?? throw new InvalidOperationException($"Resource {BuiltInResource} is missing.");
        return Read(stream);
    }

    /// <summary>
    /// Deserializing to null, for example when the document is the literal null, counts as an empty
    /// reference. Only JsonException is rewrapped; other exceptions pass through unchanged.
    /// </summary>
    public static Catalog Read(Stream stream)
    {
        CatalogDto dto;
        try
        {
            dto = JsonSerializer.Deserialize<CatalogDto>(stream, Options)
                ?? throw new CatalogException("The reference is empty.");
        }
        catch (JsonException error)
        {
            throw new CatalogException("The reference is not valid JSON: " + error.Message, error);
        }
        return FromDto(dto);
    }

    /// <summary>
    /// The catalog is written with the current FormatVersion, so re-saving an older file upgrades
    /// its number.
    /// </summary>
    public static void Write(Catalog catalog, Stream stream) => JsonSerializer.Serialize(stream, ToDto(catalog), Options);

    /// <summary>
    /// Shared by Read and Write: camelCase property names, and enums written as camelCase strings
    /// rather than numbers.
    /// </summary>
    internal static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
        // so «м²» and «м³» are written as themselves, not as an escape
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>
    /// The Lazy defers parsing until BuiltIn is first called, and its default mode lets only one
    /// thread build the value.
    /// </summary>
    private static readonly Lazy<Catalog> BuiltInCatalog = new(ReadBuiltIn);

    /// <summary>
    /// Only formats newer than FormatVersion are refused. A file with no format field deserializes
    /// to 0 and is read as the current format.
    /// </summary>
    internal static Catalog FromDto(CatalogDto dto)
    {
        if (dto.Format > FormatVersion)
        {
            throw new CatalogException(
                $"The reference is format {dto.Format}; this version of the program reads up to {FormatVersion}.");
        }
        // Templates, finishes, room defaults, room types, material uses and the Cut flag are
        // optional and become empty or false below. Name, version, materials and works are not.
        if (dto.Name is null || dto.Version is null || dto.Materials is null || dto.Works is null)
        {
            throw new CatalogException("The reference has no name, version, materials or works.");
        }

        var catalog = new Catalog(
            dto.Name,
            dto.Version,
            dto.Materials.Select(material => new CatalogMaterial(
                material.Code, material.Name, material.Unit, material.Package, material.PackageName, material.Waste)
            { Bar = material.Bar }).ToImmutableArray(),
            dto.Works.Select(work => new CatalogWork(
                    work.Code, work.Name, work.Unit, work.Stage, work.Scope,
                    Parse(work.Quantity, work.Code),
                    (work.RoomTypes ?? []).ToArray().ToImmutableArray(),
                    (work.Materials ?? []).Select(use => new MaterialUse(
                        use.Material, Parse(use.Amount, work.Code), use.Source)
                    { Cut = use.Cut ?? false }).ToArray().ToImmutableArray())
                { LayerLimits = work.LayerLimits })
                .ToArray().ToImmutableArray())
        {
            // ToImmutableDictionary throws ArgumentException if two room defaults entries share a
            // RoomType.
            Templates = (dto.Templates ?? []).Select(template =>
                new EstimateTemplate(template.Code, template.Name, template.Works.ToArray().ToImmutableArray()))
                .ToArray().ToImmutableArray(),
            Finishes = (dto.Finishes ?? []).Select(finish => new CatalogFinish(
                    finish.Code, finish.Surface, finish.Name, finish.Color, finish.Works.ToArray().ToImmutableArray())
                { Swatch = finish.Swatch, ColorBaseCode = finish.ColorBaseCode, ColorBaseName = finish.ColorBaseName })
                .ToArray().ToImmutableArray(),
            RoomDefaults = (dto.RoomDefaults ?? [])
                .ToImmutableDictionary(entry => entry.RoomType, entry => new FinishDefaults(
                    entry.Floor, entry.Walls, entry.Skirting) { Ceiling = entry.Ceiling, Cornice = entry.Cornice }),
        };

        // The checks run on the built catalog, after every formula has parsed. With three problems
        // the message is the first one followed by "(and 2 more)".
        var problems = catalog.Problems();
        if (problems is { Count: >= 1 })
        {
            throw new CatalogException(problems.Count == 1 ? problems[0] : $"{problems[0]} (and {problems.Count - 1} more)");
        }
        return catalog;
    }

    /// <summary>
    /// Empty room types, a false Cut and empty finishes or room defaults are written as null. They
    /// read back as the same empty values. Room defaults are sorted by key so the same catalog
    /// always produces the same file.
    /// </summary>
    internal static CatalogDto ToDto(Catalog catalog) => new(
        FormatVersion,
        catalog.Name,
        catalog.Version,
        catalog.Materials.Select(material => new MaterialDto(
            material.Code, material.Name, material.Unit, material.Package, material.PackageName, material.WastePercent,
            material.Bar)).ToList(),
        catalog.Works.Select(work => new WorkDto(
            work.Code, work.Name, work.Unit, work.Stage, work.Scope, work.Quantity.Text,
            work.RoomTypes.IsEmpty ? null : [.. work.RoomTypes],
            work.Materials.Select(use => new MaterialUseDto(
                use.Material, use.Amount.Text, use.Source, use.Cut ? true : null)).ToList(),
            work.LayerLimits)).ToList(),
        catalog.Templates.Select(template => new TemplateDto(
            template.Code, template.Name, [.. template.Works])).ToList(),
        Finishes: catalog.Finishes.IsEmpty
            ? null
            : catalog.Finishes.Select(finish => new FinishDto(
                finish.Code, finish.Surface, finish.Name, finish.Color, [.. finish.Works],
                finish.Swatch, finish.ColorBaseCode, finish.ColorBaseName)).ToList(),
        RoomDefaults: catalog.RoomDefaults.IsEmpty
            ? null
            : catalog.RoomDefaults
                .OrderBy(entry => entry.Key)
                .Select(entry => new RoomDefaultsDto(
                    entry.Key, entry.Value.Floor, entry.Value.Walls, entry.Value.Skirting,
                    entry.Value.Ceiling, entry.Value.Cornice)).ToList());

    /// <summary>
    /// The work code goes into the message, so a broken amount points at the work that holds it.
    /// The reported position is error.Position plus one, so a Position of 4 shows as 5.
    /// </summary>
    private static Formula Parse(string text, string work)
    {
        try { return Formula.Parse(text); }
        catch (FormulaException error)
        {
            throw new CatalogException($"Work '{work}': {error.Message} at {error.Position + 1} in «{text}».", error);
        }
    }
}

/// <summary>
/// The file as written — the catalog itself carries compiled formulas and
/// immutable collections, which serialize into something unreadable.
/// </summary>
internal sealed record CatalogDto(
    int Format,
    string Name,
    string Version,
    List<MaterialDto> Materials,
    List<WorkDto> Works,
    List<TemplateDto>? Templates = null,
    List<FinishDto>? Finishes = null,
    List<RoomDefaultsDto>? RoomDefaults = null);
