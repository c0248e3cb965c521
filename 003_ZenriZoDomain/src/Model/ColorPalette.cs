/*
 * Describes named, sourced palette colours and keeps lists of them consistent: `ColorSwatch`
 * checks one entry, and `ColorPalette.Validate` checks a whole list. `Read`, `Write` and `Merge`
 * all pass their lists through `Validate`, so each list they accept or return has at most 1000
 * valid entries with unique (Palette, Code) pairs. Files are camelCase JSON with a format number
 * of 1 and a 1 MiB size limit. `WithColor` gives a catalog finish a colour by reusing a matching
 * coloured finish or adding a new one, and returns a new catalog instead of changing the one
 * passed in.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenriZo.Domain.Model;

public sealed record ColorSwatch(string Palette, string Code, string Name, string Rgb,
    string Source, string UsageRights)
{
    /// <summary>
    /// Rgb must be exactly seven characters, a '#' followed by six ASCII hex digits such as
    /// "#A1B2C3". JsonIgnore keeps this computed flag out of exported files.
    /// </summary>
    [JsonIgnore]
    public bool IsValid => !string.IsNullOrWhiteSpace(Palette) && Palette.Length <= 120
        && !string.IsNullOrWhiteSpace(Code) && Code.Length <= 80
        && !string.IsNullOrWhiteSpace(Name) && Name.Length <= 120
        && Rgb is { Length: 7 } && Rgb[0] == '#'
        && Rgb.Skip(1).All(char.IsAsciiHexDigit)
        && !string.IsNullOrWhiteSpace(Source) && Source.Length <= 1000
        && !string.IsNullOrWhiteSpace(UsageRights) && UsageRights.Length <= 1000;
    public override string ToString() => $"{Palette} · {Code} · {Name}";
}

public static class ColorPalette
{
    private static readonly JsonSerializerOptions Json = new JsonSerializerOptions {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true
    };
    private sealed record PaletteFile(int Format, ImmutableArray<ColorSwatch> Colors);
    public static ImmutableArray<ColorSwatch> Validate(ImmutableArray<ColorSwatch> colors)
    {
        // An empty array passes, but a default array does not. The null test runs before the
        // Select, so a null entry throws here instead of being dereferenced when the keys are
        // built.
        if (colors.IsDefault || colors.Length > 1000 || colors.Any(color => color is null || !color.IsValid)
            || colors.Select(color => (color.Palette, color.Code)).Distinct().Count() != colors.Length)
            throw new InvalidDataException("Color palette contains invalid or duplicate data.");
        return colors;
    }

    /// <summary>Reads a bounded portable palette without executing project data.</summary>
    public static ImmutableArray<ColorSwatch> Read(Stream input)
    {
        // The stream must be seekable so its Length can be checked before any parsing. An empty
        // input, or one over 1,048,576 bytes, is rejected.
        if (!input.CanSeek || input.Length is <= 0 or > 1_048_576)
            throw new InvalidDataException("Palette file must be within 1 MiB.");
        var file = JsonSerializer.Deserialize<PaletteFile>(input, Json);
        // Rejects a JSON literal null as well as any format number other than 1.
        if (file is null || file.Format != 1) throw new InvalidDataException("Unsupported palette format.");
        return Validate(file.Colors);
    }

    /// <summary>Writes a validated portable palette within the same 1 MiB limit.</summary>
    public static void Write(Stream output, ImmutableArray<ColorSwatch> colors)
    {
        // The colours are validated before serializing, and the size is checked after serializing,
        // so nothing reaches the output when either check fails.
        var bytes = JsonSerializer.SerializeToUtf8Bytes(new PaletteFile(1, Validate(colors)), Json);
        if (bytes.Length > 1_048_576)
            throw new InvalidDataException("Palette export exceeds 1 MiB; split the palette.");
        output.Write(bytes);
    }

    /// <summary>Merges an imported palette, rejecting conflicting definitions for an existing code.</summary>
    public static ImmutableArray<ColorSwatch> Merge(ImmutableArray<ColorSwatch> current,
        ImmutableArray<ColorSwatch> imported)
    {
        var result = Validate(current).ToDictionary(color => (color.Palette, color.Code));
        foreach (var color in Validate(imported))
        {
            // Record equality compares all six fields. Re-importing an identical swatch is
            // accepted, but the same key with any differing field throws.
            if (result.TryGetValue((color.Palette, color.Code), out var existing) && existing != color)
                throw new InvalidDataException("Palette code conflicts with existing data.");
            result[(color.Palette, color.Code)] = color;
        }
        // Validating the union enforces the 1000-entry cap on the combined list; for example, 600
        // current plus 500 new distinct swatches fails here.
        return Validate([.. result.Values]);
    }

    /// <summary>
    /// Derives — or reuses — a colored variant of <paramref name="finish"/> for a specific
    /// model. Two models that pick the same shade share one finish code; a different shade of
    /// the same product gets its own, named after the parent so the board still reads naturally.
    /// </summary>
    public static (Catalog Catalog, string Code) WithColor(Catalog catalog, CatalogFinish finish,
        ColorSwatch color)
    {
        // Record equality requires the passed finish to match the catalog's current entry for that
        // code, so an outdated copy is rejected.
        if (!color.IsValid || catalog.Finish(finish.Code) != finish)
            throw new InvalidDataException("Color assignment requires valid finish and color data.");
        // When the finish is already a coloured variant, its parent's code and name are used.
        // Recolouring "Oak · P 12" therefore produces "Oak · P 14" rather than a chained name.
        var baseCode = finish.ColorBaseCode ?? finish.Code;
        var baseName = finish.ColorBaseName ?? finish.Name;
        // A finish is reused only if it has the same base, swatch, surface and ordered works.
        var existing = catalog.Finishes.FirstOrDefault(item => item.ColorBaseCode == baseCode
            && item.Swatch == color && item.Surface == finish.Surface
            && item.Works.SequenceEqual(finish.Works));
        if (existing is not null) return (catalog, existing.Code);
        // The 5000-finish cap is checked only when a new finish is about to be added.
        if (catalog.Finishes.Length >= 5000)
            throw new InvalidDataException("Too many colored finishes.");
        var code = "color-" + Guid.NewGuid().ToString("N");
        var derived = finish with { Code = code, Name = $"{baseName} · {color.Palette} {color.Code}",
            Color = color.Rgb, ColorBaseCode = baseCode, ColorBaseName = baseName, Swatch = color };
        return (catalog with { Finishes = catalog.Finishes.Add(derived) }, code);
    }
}
