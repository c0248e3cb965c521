using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

using Geometry = NetTopologySuite.Geometries.Geometry;

/// <summary>
/// The barriers of one bathroom that may limit its zones, with a shared work budget: every
/// evaluation over them runs bounded, and when the budget runs out or the geometry fails the
/// evaluation gives its conservative fallback and the bathroom is marked for review.
/// </summary>
public sealed class BathroomBarrierSet
{
    /// <summary>The most geometry steps all evaluations over one bathroom may take together.</summary>
    private const int WorkLimit = 250_000;

    private static readonly GeometryFactory Factory = new();
    private int steps;

    public BathroomBarrierSet(BathroomSettings? settings, Geometry boundary)
    {
        // Only barriers that can limit zones take part; a curtain or an unverified barrier
        // leaves the zones as built.
        Items = (settings?.Barriers ?? [])
            .Where(barrier => barrier.CanLimitZones)
            .Select(barrier => (barrier, ShapeOf(barrier)))
            .Where(item => item.Item2.Intersects(boundary))
            .ToArray();
    }

    public IReadOnlyList<(BathroomBarrier Barrier, Geometry Shape)> Items { get; }

    /// <summary>A drawn shape was replaced by its fallback, so the zones show as built.</summary>
    public bool FellBack { get; private set; }

    /// <summary>Some evaluation gave its fallback; the barrier result needs a person's review.</summary>
    public bool NeedsReview { get; private set; }

    /// <summary>The first geometry failure, when one (not the work limit) caused a fallback.</summary>
    public Exception? Failure { get; private set; }

    /// <summary>The plan footprint of a barrier: its centre line widened by its thickness.</summary>
    public static Geometry ShapeOf(BathroomBarrier barrier) =>
        Factory.CreateLineString(new[]
            {
                new Coordinate((double)barrier.Start.X, (double)barrier.Start.Y),
                new Coordinate((double)barrier.End.X, (double)barrier.End.Y),
            })
            .Buffer((double)barrier.ThicknessMillimetres / 2, new BufferParameters { EndCapStyle = EndCapStyle.Flat });

    /// <summary>The reach around these barriers from a zone seed, or null when it cannot be built in budget.</summary>
    public BathroomBarrierReach? Reach(Geometry seed, double radius, double bottom, double top, Geometry boundary) =>
        Bounded<BathroomBarrierReach?>(() => new BathroomBarrierReach(this, seed, radius, bottom, top, boundary), null, true);

    /// <summary>
    /// Runs an evaluation within the work budget; on the limit or a failure returns the fallback
    /// and marks the set for review (and as fallen back when <paramref name="display"/> is set).
    /// </summary>
    public T Bounded<T>(Func<T> evaluate, T fallback, bool display)
    {
        try
        {
            return evaluate();
        }
        catch (Exception error)
        {
            if (error is not WorkLimitException) Failure ??= error;
            NeedsReview = true;
            FellBack |= display;
            return fallback;
        }
    }

    /// <summary>Counts one unit of work; past the budget every further step stops its evaluation.</summary>
    public void Step()
    {
        if (++steps > WorkLimit) ExceedLimit();
    }

    /// <summary>Stops the running evaluation as over its work limit.</summary>
    public static void ExceedLimit() => throw new WorkLimitException();

    private sealed class WorkLimitException() : Exception("The bathroom barrier evaluation exceeded its work limit.");
}
