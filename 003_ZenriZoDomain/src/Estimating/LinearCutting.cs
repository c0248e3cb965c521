using System.Collections.Immutable;
using CutPlanner.Domain;
using CutPlanner.Optimization;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>A salable length handed to the cutting optimizer.</summary>
public sealed record LinearPiece(RoomId? Room, decimal Millimetres)
{
    /// <summary>Optional free-text label for the piece.</summary>
    public string? Label { get; init; }
}

/// <summary>One distinct stick length with the identical cut pattern repeated over it.</summary>
public sealed record CutBar(
    ImmutableArray<LinearPiece> Pieces,
    decimal OffcutMillimetres,
    int Repetitions)
{
    /// <summary>The kerf that was priced into every cut; zero means kerf-free.</summary>
    public decimal KerfMillimetres { get; init; }
}

/// <summary>
/// The optimizer's answer for one batch: the stock length used and the cut patterns over it.
/// OffcutMillimetres is per bar; BarCount is the total number of sticks to buy.
/// </summary>
public sealed record LinearCut(decimal BarMillimetres, ImmutableArray<CutBar> Bars)
{
    /// <summary>
    /// Total sticks to buy, counting each pattern once per repetition.
    /// </summary>
    public int BarCount => Bars.Sum(bar => bar.Repetitions);
}

/// <summary>
/// A LinearCut bound to its material, with the pieces that could not be placed.
/// </summary>
public sealed record MaterialCut(
    CatalogMaterial Material,
    LinearCut Cut)
{
    public bool IsExplicit { get; init; }

    public string? Source { get; init; }

    public ImmutableArray<UncutPiece> Unplaced { get; init; } = ImmutableArray<UncutPiece>.Empty;
}

/// <summary>
/// Reduces a batch's pieces to sticks of one stock length. Pieces longer than a stock
/// length take whole sticks first; the remainders are packed by
/// CutPlanner.Optimization.FirstFitDecreasingOptimizer with no kerf and no minimum
/// usable remnant.
/// </summary>
public static class LinearCutting
{
    private static readonly FirstFitDecreasingOptimizer Optimizer = new();

    /// <summary>
    /// Cuts every piece from sticks of the given length. Pieces need not arrive
    /// longest-first; zero- and negative-length pieces are skipped outright.
    /// </summary>
    public static LinearCut Cut(IEnumerable<LinearPiece> pieces, decimal barMillimetres)
    {
        var bars = new List<CutBar>();
        var leftovers = new List<LinearPiece>();
        foreach (var piece in pieces.Where(piece => piece.Millimetres > 0))
        {
            // Splits a piece into whole sticks plus a remainder, e.g. 6500 mm on 2400 mm sticks
            // gives 2 whole sticks and a 1700 mm leftover. A zero or negative barMillimetres is
            // not guarded.
            var wholeBars = (int)Math.Floor(piece.Millimetres / barMillimetres);
            var remainder = piece.Millimetres - wholeBars * barMillimetres;
            if (wholeBars > 0)
            {
                // Every piece that spans at least one stick gets its own CutBar, so identical long
                // pieces are not merged here.
                bars.Add(new CutBar(
                    ImmutableArray.Create(piece with { Millimetres = barMillimetres }),
                    OffcutMillimetres: 0,
                    Repetitions: wholeBars));
            }
            // An exact multiple of the stick length leaves no remainder and sends nothing to the
            // optimizer.
            if (remainder > 0)
            {
                leftovers.Add(piece with { Millimetres = remainder });
            }
        }

        if (leftovers.Count > 0)
        {
            var task = new CuttingTask
            {
                Settings = new CuttingSettings
                {
                    Kerf = Length.Zero,
                    MinUsableRemnant = Length.Zero,
                    Goal = OptimizationGoal.OptimizeMaterialUsage,
                    Effort = OptimizationEffort.Exhaustive,
                },
            };
            // Identical remainders from the same room collapse into one Part with a quantity;
            // pieces from different rooms stay separate so each placed piece maps back to its
            // room.
            task.Parts = [.. leftovers
                .GroupBy(piece => (piece.Room, piece.Millimetres))
                .Select(group => new Part
                {
                    Length = Length.FromMillimetres(group.Key.Millimetres),
                    Quantity = group.Count(),
                    Label = LabelOf(group.Key.Room),
                })];
            task.Stock = [new StockItem
            {
                Length = Length.FromMillimetres(barMillimetres),
            }];

            var plan = Optimizer.Optimize(task);
            // Offcut is the stick length minus what the layout uses, per stick rather than per
            // repetition; per-piece Label text is not carried across the optimizer.
            bars.AddRange(plan.Layouts.Select(layout => new CutBar(
                layout.Parts
                    .Select(placed => new LinearPiece(RoomOf(placed.Part.Label), placed.Part.Length.Millimetres))
                    .ToArray().ToImmutableArray(),
                OffcutMillimetres: barMillimetres - layout.UsedLength.Millimetres,
                Repetitions: layout.Repetitions)));
        }

        return new LinearCut(barMillimetres, bars.ToArray().ToImmutableArray());
    }

    private static string? LabelOf(RoomId? room) =>
        room is { } id ? id.Value.ToString("N") : null;

    /// <summary>
    /// Reverses LabelOf: the optimizer carries only a string label, so the room travels through it
    /// as a Guid in "N" format and is parsed back here; a null label means no room.
    /// </summary>
    private static RoomId? RoomOf(string? label) =>
        label is { } text ? new RoomId(Guid.ParseExact(text, "N")) : null;
}
