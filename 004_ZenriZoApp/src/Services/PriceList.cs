using System.Collections.Immutable;
using System.Globalization;
using System.Text;
using ZenriZo.Domain.Estimating;

namespace ZenriZo.App.Services;

/// <summary>Prices read back from a price list, with the rows that could not be used.</summary>
/// <param name="Unknown">Codes the catalog does not have.</param>
/// <param name="Unreadable">Line numbers of rows whose kind or price could not be read.</param>
public sealed record PriceImport(
    ImmutableDictionary<string, decimal> WorkPrices,
    ImmutableDictionary<string, decimal> MaterialPrices,
    ImmutableArray<string> Unknown,
    ImmutableArray<string> Unreadable);

/// <summary>
/// The estimate's prices as a semicolon-separated table (kind; code; name; unit; price), one row
/// per work and material of the catalog, to be priced in a spreadsheet and read back.
/// </summary>
public static class PriceList
{
    private const string Work = "work";
    private const string Material = "material";
    private static readonly string[] Header = ["kind", "code", "name", "unit", "price"];

    public static void Write(TextWriter output, Catalog catalog, EstimateSettings settings)
    {
        WriteRow(output, Header);
        foreach (var work in catalog.Works)
            WriteRow(output, [Work, work.Code, work.Name, work.Unit, Price(settings.WorkPrices, work.Code)]);
        // A material is priced per package, so the package's name is its unit here.
        foreach (var material in catalog.Materials)
            WriteRow(output, [Material, material.Code, material.Name, material.PackageName ?? material.Unit, Price(settings.MaterialPrices, material.Code)]);
    }

    /// <summary>
    /// Reads a price list. A text that is not one throws <see cref="FormatException"/>; rows with
    /// an empty price are passed over.
    /// </summary>
    public static PriceImport Read(TextReader input, Catalog catalog)
    {
        var header = input.ReadLine();
        var separator = header?.Contains(';') == true ? ';' : ',';
        if (header is null || !Split(header, separator).Take(Header.Length).SequenceEqual(Header, StringComparer.OrdinalIgnoreCase))
            throw new FormatException("The table is not a price list: its first row must be " + string.Join(separator, Header) + ".");
        var works = ImmutableDictionary.CreateBuilder<string, decimal>();
        var materials = ImmutableDictionary.CreateBuilder<string, decimal>();
        var unknown = ImmutableArray.CreateBuilder<string>();
        var unreadable = ImmutableArray.CreateBuilder<string>();
        var number = 1;
        for (var line = input.ReadLine(); line is not null; line = input.ReadLine())
        {
            number++;
            if (string.IsNullOrWhiteSpace(line)) continue;
            var cells = Split(line, separator);
            var kind = cells[0].Trim().ToLowerInvariant();
            var code = cells.Count > 1 ? cells[1].Trim() : "";
            var text = cells.Count > 4 ? cells[4] : "";
            if (kind is not (Work or Material) || code.Length == 0) { unreadable.Add(number.ToString(CultureInfo.InvariantCulture)); continue; }
            if (string.IsNullOrWhiteSpace(text)) continue;
            // The project keeps prices from 0 to 1e9; anything else is a mistake in the row.
            if (ParsePrice(text) is not { } price || price < 0 || price > 1_000_000_000m) { unreadable.Add(number.ToString(CultureInfo.InvariantCulture)); continue; }
            var known = kind == Work ? catalog.Works.Any(work => work.Code == code) : catalog.Materials.Any(material => material.Code == code);
            if (!known) unknown.Add(code);
            else (kind == Work ? works : materials)[code] = price;
        }
        return new PriceImport(works.ToImmutable(), materials.ToImmutable(), unknown.ToImmutable(), unreadable.ToImmutable());
    }

    private static string Price(ImmutableDictionary<string, decimal> prices, string code) =>
        prices.TryGetValue(code, out var price) ? price.ToString("0.##", CultureInfo.CurrentCulture) : "";

    /// <summary>Reads "1 234,50", "1234.5" or "1,234.50": the last of ',' and '.' is the decimal mark.</summary>
    private static decimal? ParsePrice(string text)
    {
        var digits = new string(text.Where(character => !char.IsWhiteSpace(character) && character != '\u00A0').ToArray());
        var mark = digits.LastIndexOfAny([',', '.']);
        if (mark >= 0)
            digits = digits[..mark].Replace(",", "", StringComparison.Ordinal).Replace(".", "", StringComparison.Ordinal) + "." + digits[(mark + 1)..];
        return decimal.TryParse(digits, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var price) ? price : null;
    }

    private static void WriteRow(TextWriter output, IEnumerable<string> cells) =>
        output.WriteLine(string.Join(';', cells.Select(cell =>
            cell.IndexOfAny([';', '"', '\r', '\n']) >= 0 ? "\"" + cell.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"" : cell)));

    /// <summary>One row's cells; a quoted cell may hold the separator and doubled quotes.</summary>
    private static List<string> Split(string line, char separator)
    {
        var cells = new List<string>();
        var cell = new StringBuilder();
        var quoted = false;
        for (var index = 0; index < line.Length; index++)
        {
            var character = line[index];
            if (quoted && character == '"' && index + 1 < line.Length && line[index + 1] == '"') { cell.Append('"'); index++; }
            else if (character == '"') quoted = !quoted;
            else if (character == separator && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(character);
        }
        cells.Add(cell.ToString());
        return cells;
    }
}
