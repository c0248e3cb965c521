/*
 * Checks stock cutting. LinearCutting.Cut packs piece lengths into bars of a given length. A piece
 * longer than a bar takes whole bars plus a remainder, and identical bars merge into one entry
 * with a repetition count. ProfileCutting.Of reads a plan's profile cut lists against catalog
 * stock, adds the kerf to every cut, and labels pieces by floor, variant and detail. It reports
 * pieces longer than the stock as unplaced instead of cutting them.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using Xunit;

namespace ZenriZo.Tests.Domain;

public sealed class CuttingTests
{
    [Fact]
    public void Linear_pieces_are_cut_from_whole_sticks_first_and_identical_sticks_are_merged()
    {
        // 6500 mm takes two whole 3000 mm sticks and leaves 500 mm; the four 1500s fill two
        // identical sticks; 1000 and the 500 share the last one.
        var pieces = new[] { 1500m, 1500m, 1500m, 1500m, 1000m, 6500m }.Select(length => new LinearPiece(null, length));

        var cut = LinearCutting.Cut(pieces, 3000m);

        // Five bars: two whole sticks for 6500, two identical bars of two 1500s, and one holding
        // 1000 and the 500 remainder.
        Assert.Equal(5, cut.BarCount);
        // Only the last bar has waste: 3000 − 1500 = 1500.
        Assert.Equal(1500m, cut.Bars.Sum(bar => bar.OffcutMillimetres * bar.Repetitions));
        Assert.Contains(cut.Bars, bar => bar.Repetitions == 2 && bar.Pieces.All(piece => piece.Millimetres == 1500m));
    }

    [Fact]
    public void Profile_cut_lists_are_laid_out_with_kerf_and_report_pieces_longer_than_the_stock()
    {
        // The catalog gives the stock as 3 in its own unit; the offcuts below show it cut as 3000
        // mm bars.
        var catalog = new Catalog("Test", "1",
            [new CatalogMaterial("skirting", "Skirting", "м", 3m, "3 m length", 0m)], []);
        var project = Project.Create("Test", "Floor", "Variant", Length.Mm(2700));
        var floor = project.Floors[0];
        project = project.UpdateVariant(floor.Id, floor.ActiveVariant, plan => plan with
        {
            ProfileCuts = [new ProfileCutList("skirting", 4m, "site measure",
                [new ProfileCutDetail("A", 1000m, 3), new ProfileCutDetail("B", 3500m, 1)])],
        });

        var cut = Assert.Single(ProfileCutting.Of(project, catalog));

        // Three 1000 mm pieces would fill one 3000 mm bar exactly, but each cut takes 4 mm.
        Assert.Equal(2, cut.Cut.BarCount);
        // One bar takes two pieces: 3000 − 2 × 1004 = 992. The other takes one: 3000 − 1004 =
        // 1996.
        Assert.Equal([992m, 1996m], cut.Cut.Bars.Select(bar => bar.OffcutMillimetres).Order());
        Assert.All(cut.Cut.Bars.SelectMany(bar => bar.Pieces), piece => Assert.Equal("Floor / Variant / A", piece.Label));
        // Detail B at 3500 mm exceeds the 3000 mm stock, so it is reported whole with its count
        // rather than cut.
        Assert.Equal(new UncutPiece("Floor / Variant / B", 3500m, 1), Assert.Single(cut.Unplaced));
    }
}
