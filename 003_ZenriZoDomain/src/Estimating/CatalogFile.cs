/*
 * Reads and writes the estimating catalog as JSON, converting between a file-shaped DTO and the
 * Catalog model. Loading deserializes the file, rejects newer formats or missing required parts,
 * compiles the formulas and runs the catalog's own problem check. It then swaps stored names for
 * interface names. Writing does the reverse, turning names back into stored form before
 * serializing. The built-in catalog comes from an embedded resource and is built lazily once, and
 * its stored names seed the name translation that every Read and Write uses. Of falls back to that
 * built-in when a project has no catalog.
 */
using System;using System.Collections.Generic;using System.Collections.Immutable;using System.IO;using System.Linq;using System.Reflection;
using System.Runtime.InteropServices;using System.Text.Encodings.Web;using System.Text.Json;using System.Text.Json.Serialization;
using ZenriZo.Domain.Model;
namespace ZenriZo.Domain.Estimating
{
  public sealed class CatalogException : Exception { public CatalogException(string message, Exception inner = null) : base(message, inner) { } }

  public static class CatalogFile
  {
    public const int FormatVersion = 1;
    internal static readonly JsonSerializerOptions Options = new()
    { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true,
      Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    const string BuiltInResource = "ZenriZo.Domain.Estimating.catalog-ru-base.json";
    const string TranslationResource = "ZenriZo.Domain.Estimating.catalog-names-en.json";

    /// <summary>
    /// These three lazies chain: the stored built-in is read first, its names build the
    /// translation, and the shown built-in is the stored one renamed. Reading or writing any file
    /// through FromDto or ToDto also forces the first two.
    /// </summary>
    static readonly Lazy<Catalog> StoredBuiltIn = new(ReadBuiltIn);
    static readonly Lazy<ReferenceNames> Names = new(() => ReferenceNames.ForInterface(TranslationResource, NamesOf(StoredBuiltIn.Value)));
    static readonly Lazy<Catalog> BuiltInCatalog = new(() => Rename(StoredBuiltIn.Value, Names.Value.Shown));

    public static Catalog BuiltIn() => BuiltInCatalog.Value;
    public static Catalog Of(Project project) => project.Catalog ?? BuiltIn();

    static Catalog ReadBuiltIn()
    {
      // A missing resource throws InvalidOperationException, not CatalogException.
      using var stream = typeof(CatalogFile).Assembly.GetManifestResourceStream(BuiltInResource) ?? throw new InvalidOperationException("Resource " + BuiltInResource + " is missing.");
      return FromStoredDto(Deserialize(stream));
    }

    public static Catalog Read(Stream stream) => FromDto(Deserialize(stream));
    static CatalogDto Deserialize(Stream stream)
    {
      // A JSON literal null gives a null DTO and is reported as an empty reference. Parse errors
      // are wrapped in CatalogException with the JsonException kept as the inner exception.
      try { return JsonSerializer.Deserialize<CatalogDto>(stream, Options) ?? throw new CatalogException("The reference is empty."); }
      catch (JsonException error) { throw new CatalogException("The reference is not valid JSON: " + error.Message, error); }
    }
    public static void Write(Catalog catalog, Stream stream) => JsonSerializer.Serialize(stream, ToDto(catalog), Options);
    /// <summary>
    /// Files carry stored names and the model carries shown names, so reading renames with Shown
    /// and writing renames with Stored before the DTO is built.
    /// </summary>
    internal static Catalog FromDto(CatalogDto dto) => Rename(FromStoredDto(dto), Names.Value.Shown);
    internal static CatalogDto ToDto(Catalog catalog) => ToStoredDto(Rename(catalog, Names.Value.Stored));

    /// <summary>
    /// Each name passes through the callback under a key made of a kind prefix and the item's code,
    /// so a material with code M1 is looked up as "material:M1". Package names are renamed only
    /// when present.
    /// </summary>
    internal static Catalog Rename(Catalog catalog, Func<string, string, string> name) => catalog with
    {
      Materials = [.. catalog.Materials.Select(material => material with { Name = name("material:" + material.Code, material.Name),
        PackageName = material.PackageName is null ? null : name("package:" + material.Code, material.PackageName) })],
      Works = [.. catalog.Works.Select(work => work with { Name = name("work:" + work.Code, work.Name) })],
      Templates = [.. catalog.Templates.Select(template => template with { Name = name("template:" + template.Code, template.Name) })],
      Finishes = [.. catalog.Finishes.Select(finish => RenameFinish(finish, name))],
    };

    internal static IReadOnlyDictionary<string, string> NamesOf(Catalog catalog)
    {
      var names = new Dictionary<string, string>(StringComparer.Ordinal);
      // Rename is run here only to visit every key: the callback records each key with its current
      // name and returns it, and the renamed copy is discarded. A repeated key keeps the last name
      // seen.
      Rename(catalog, (key, name) => names[key] = name);
      return names;
    }

    static CatalogFinish RenameFinish(CatalogFinish finish, Func<string, string, string> name)
    {
      // A finish with a color base is renamed through its base key, so finishes sharing a base
      // share one translation. The base prefix of the finish's own name is replaced: with base
      // "Paint" renamed to "X", "Paint white" becomes "X white", and a name that doesn't start
      // with the base stays as it is.
      if (finish.ColorBaseCode is string baseCode && finish.ColorBaseName is string baseName)
      {
        var name_ = name("finish:" + baseCode, baseName);
        return finish with { ColorBaseName = name_, Name = finish.Name.StartsWith(baseName, StringComparison.Ordinal) ? name_ + finish.Name[baseName.Length..] : finish.Name };
      }
      return finish with { Name = name("finish:" + finish.Code, finish.Name) };
    }

    static Catalog FromStoredDto(CatalogDto dto)
    {
      // A file with a higher format number is refused; lower or equal numbers are read.
      if (dto.Format > FormatVersion) throw new CatalogException(
        $"The reference is format {dto.Format}; this version of the program reads up to {FormatVersion}.");
      // Templates, finishes and room defaults may be absent and become empty, but name, version,
      // materials and works must be present.
      if (dto.Name is null || dto.Version is null || dto.Materials is null || dto.Works is null)
        throw new CatalogException("The reference has no name, version, materials or works.");

      var catalog = new Catalog(dto.Name, dto.Version,
        [.. dto.Materials.Select(material => new CatalogMaterial(material.Code, material.Name, material.Unit, material.Package,
          material.PackageName, material.Waste) { Bar = material.Bar })],
        [.. dto.Works.Select(work => new CatalogWork(work.Code, work.Name, work.Unit, work.Stage, work.Scope, Parse(work.Quantity, work.Code),
          [.. (work.RoomTypes ?? [])],
          [.. (work.Materials ?? []).Select(use => new MaterialUse(use.Material, Parse(use.Amount, work.Code), use.Source) { Cut = use.Cut == true })])
          { LayerLimits = work.LayerLimits })])
      {
        Templates = [.. (dto.Templates ?? []).Select(template => new EstimateTemplate(template.Code, template.Name, [.. template.Works]))],
        Finishes = [.. (dto.Finishes ?? []).Select(finish => new CatalogFinish(finish.Code, finish.Surface, finish.Name, finish.Color, [.. finish.Works])
        { Swatch = finish.Swatch, ColorBaseCode = finish.ColorBaseCode, ColorBaseName = finish.ColorBaseName })],
        RoomDefaults = (dto.RoomDefaults ?? []).ToImmutableDictionary(entry => entry.RoomType, entry => new FinishDefaults(entry.Floor, entry.Walls, entry.Skirting)
          { Ceiling = entry.Ceiling, Cornice = entry.Cornice }),
      };
      // Only the first problem goes into the message, followed by a count of the rest, so three
      // problems read "first (and 2 more)".
      if (catalog.Problems() is { Count: >= 1 } problems)
      {
        var message = problems[0];
        throw new CatalogException(problems.Count == 1 ? message : $"{message} (and {problems.Count - 1} more)");
      }
      return catalog;
    }

    /// <summary>
    /// Empty optional parts are left out of the file: room types, finishes and room defaults become
    /// null, and Cut is written only when true. Templates are always written as a list, and room
    /// defaults are sorted by room type.
    /// </summary>
    static CatalogDto ToStoredDto(Catalog catalog) => new(FormatVersion, catalog.Name, catalog.Version,
      catalog.Materials.Select(material => new MaterialDto(material.Code, material.Name, material.Unit, material.Package,
        material.PackageName, material.WastePercent, material.Bar)).ToList(),
      catalog.Works.Select(work => new WorkDto(work.Code, work.Name, work.Unit, work.Stage, work.Scope, work.Quantity.Text,
        work.RoomTypes.IsEmpty ? null : [.. work.RoomTypes],
        work.Materials.Select(use => new MaterialUseDto(use.Material, use.Amount.Text, use.Source, use.Cut ? true : null)).ToList(), work.LayerLimits)).ToList(),
      catalog.Templates.Select(template => new TemplateDto(template.Code, template.Name, [.. template.Works])).ToList(),
      catalog.Finishes.IsEmpty ? null : catalog.Finishes.Select(finish => new FinishDto(finish.Code, finish.Surface, finish.Name, finish.Color, [.. finish.Works], finish.Swatch, finish.ColorBaseCode, finish.ColorBaseName)).ToList(),
      catalog.RoomDefaults.IsEmpty ? null : catalog.RoomDefaults.OrderBy(entry => entry.Key).Select(entry => new RoomDefaultsDto(entry.Key, entry.Value.Floor, entry.Value.Walls, entry.Value.Skirting, entry.Value.Ceiling, entry.Value.Cornice)).ToList());

    static Formula Parse(string text, string work)
    {
      // Formula errors become a CatalogException naming the work, with a one-based position, so
      // Position 0 is shown as "at 1".
      try { return Formula.Parse(text); }
      catch (FormulaException error) { throw new CatalogException($"Work '{work}': {error.Message} at {error.Position + 1} in «{text}».", error); }
    }
  }

  /// <summary>The file as written: the catalog itself carries compiled formulas and immutable collections.</summary>
  internal sealed record CatalogDto(int Format, string Name, string Version, List<MaterialDto> Materials, List<WorkDto> Works,
    List<TemplateDto>? Templates = null, List<FinishDto>? Finishes = null, List<RoomDefaultsDto>? RoomDefaults = null);
}
