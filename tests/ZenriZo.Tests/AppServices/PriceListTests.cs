/*
 * Checks the price list round trip. PriceList.Write puts the catalog's work and material prices
 * through SpreadsheetText into a CSV file. PriceList.Read parses that text back against the same
 * catalog and sorts each row into one of four groups: accepted work prices, accepted material
 * prices, codes the catalog lacks, and rows whose price cannot be parsed. Each test instance gets
 * its own temporary folder, which Dispose deletes.
 */
using System.Text;
using ZenriZo.App.Services;
using ZenriZo.Domain.Estimating;
using Xunit;

namespace ZenriZo.Tests.AppServices;

public sealed class PriceListTests : IDisposable
{
    /// <summary>
    /// One material and one work; "putty" and "plaster" are the only codes Read can accept as
    /// known, so any other code lands in Unknown.
    /// </summary>
    private static readonly Catalog Catalog = new("test", "1",
        [new CatalogMaterial("putty", "Шпаклёвка; финишная", "kg", 25m, "мешок", 5m)],
        [new CatalogWork("plaster", "Штукатурка стен", "m2", Stage.Finish, WorkScope.Room, Formula.Parse("1"), [], [])]);

    private readonly string path = Path.Combine(Directory.CreateTempSubdirectory("zenrizo-prices-").FullName, "prices.csv");

    public void Dispose() => Directory.Delete(Path.GetDirectoryName(path)!, recursive: true);

    [Fact]
    public void PricesWrittenAreReadBack()
    {
        var settings = EstimateSettings.Empty with
        {
            WorkPrices = EstimateSettings.Empty.WorkPrices.Add("plaster", 450.5m),
            MaterialPrices = EstimateSettings.Empty.MaterialPrices.Add("putty", 1200m),
        };
        // The using block disposes the output before the file is read back, so the reader sees the
        // whole written text.
        using (var output = SpreadsheetText.Create(path)) PriceList.Write(output, Catalog, settings);

        var import = PriceList.Read(new StringReader(SpreadsheetText.Read(path)), Catalog);
        Assert.Equal(450.5m, import.WorkPrices["plaster"]);
        Assert.Equal(1200m, import.MaterialPrices["putty"]);
        Assert.Empty(import.Unknown);
        Assert.Empty(import.Unreadable);
    }

    [Fact]
    public void AnEditedWindows1251ListReportsUnknownAndUnreadableRows()
    {
        // Code page 1251 is not built into .NET; registering the provider is what makes
        // GetEncoding(1251) work here.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        File.WriteAllBytes(path, Encoding.GetEncoding(1251).GetBytes(
            "kind;code;name;unit;price\r\nwork;plaster;Штукатурка;m2;1 234,50\r\nmaterial;putty;Шпаклёвка;мешок;двести\r\nmaterial;primer;Грунт;л;300\r\n"));

        var import = PriceList.Read(new StringReader(SpreadsheetText.Read(path)), Catalog);
        // "1 234,50" reads as 1234.50, so a space group separator and a decimal comma are both
        // accepted.
        Assert.Equal(1234.50m, import.WorkPrices["plaster"]);
        Assert.Empty(import.MaterialPrices);
        Assert.Equal(["primer"], import.Unknown);
        // Rows are numbered with the header as row 1, so the material row whose price is a word is
        // reported as "3" and its price is not kept.
        Assert.Equal(["3"], import.Unreadable);
        // A comma-separated header that is not the expected kind;code;name;unit;price header
        // throws instead of yielding an empty import.
        Assert.Throws<FormatException>(() => PriceList.Read(new StringReader("a,b\n1,2\n"), Catalog));
    }
}
