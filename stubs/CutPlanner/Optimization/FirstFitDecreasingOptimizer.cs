// A stand-in for the CutPlanner library: first-fit decreasing 1-D cutting with kerf.
using CutPlanner.Domain;

namespace CutPlanner.Optimization;

/// <summary>One piece placed on a bar.</summary>
public sealed record PlacedPart(Part Part);

/// <summary>A cut pattern on one stock item, repeated Repetitions times.</summary>
/// <param name="UsedLength">The sum of the placed pieces, kerf excluded.</param>
/// <param name="Cuts">The number of cuts, one per placed piece.</param>
public sealed record StockLayout(StockItem Stock, IReadOnlyList<PlacedPart> Parts, Length UsedLength, int Cuts, int Repetitions);

/// <summary>Pieces of a part that fit no stock item.</summary>
public sealed record UnplacedPart(Part Part, int Quantity);

public sealed record CuttingPlan(IReadOnlyList<StockLayout> Layouts, IReadOnlyList<UnplacedPart> Unplaced);

public sealed class FirstFitDecreasingOptimizer
{
    /// <summary>
    /// Sorts the pieces longest first and puts each on the first open bar it fits on
    /// (the pieces already there, one kerf after each, and the new piece), opening a new
    /// bar of the longest stock when none fits. Bars with the same pieces in the same
    /// order are merged into one layout with a repetition count.
    /// </summary>
    public CuttingPlan Optimize(CuttingTask task)
    {
        var kerf = task.Settings.Kerf.Millimetres;
        var stock = task.Stock.OrderByDescending(item => item.Length.Millimetres).FirstOrDefault();
        var unplaced = new List<UnplacedPart>();
        var pieces = new List<Part>();
        foreach (var part in task.Parts.Where(part => part.Quantity > 0))
        {
            if (stock is null || part.Length.Millimetres > stock.Length.Millimetres)
                unplaced.Add(new UnplacedPart(part, part.Quantity));
            else
                pieces.AddRange(Enumerable.Repeat(part, part.Quantity));
        }

        var bars = new List<(List<Part> Pieces, decimal Used)>();
        foreach (var piece in pieces.OrderByDescending(piece => piece.Length.Millimetres))
        {
            var length = piece.Length.Millimetres;
            var index = bars.FindIndex(bar =>
                bar.Used + bar.Pieces.Count * kerf + length <= stock!.Length.Millimetres);
            if (index < 0)
            {
                bars.Add(([], 0m));
                index = bars.Count - 1;
            }
            var (placed, used) = bars[index];
            placed.Add(piece);
            bars[index] = (placed, used + length);
        }

        var layouts = new List<StockLayout>();
        foreach (var (placed, used) in bars)
        {
            var same = layouts.FindIndex(layout => layout.Parts
                .Select(item => (item.Part.Length.Millimetres, item.Part.Label))
                .SequenceEqual(placed.Select(piece => (piece.Length.Millimetres, piece.Label))));
            if (same >= 0)
                layouts[same] = layouts[same] with { Repetitions = layouts[same].Repetitions + 1 };
            else
                layouts.Add(new StockLayout(stock!, [.. placed.Select(piece => new PlacedPart(piece))],
                    Length.FromMillimetres(used), placed.Count, 1));
        }
        return new CuttingPlan(layouts, unplaced);
    }
}
