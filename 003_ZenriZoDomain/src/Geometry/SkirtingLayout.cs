using System.Collections.Immutable;

namespace ZenriZo.Domain.Geometry;

/// <summary>Where the skirt runs – round every wall of the room.</summary>
/// <param name="Runs">One entry per continuous run of skirt.</param>
/// <param name="InnerCorners">Internal corners of the walls.</param>
/// <param name="OuterCorners">External corners of the walls.</param>
/// <param name="Ends">End caps, two for each door opening.</param>
public sealed record SkirtingLayout(ImmutableArray<SkirtingRun> Runs, int InnerCorners, int OuterCorners, int Ends)
{
    /// <summary>
    /// A vertex whose turn is under this many degrees is treated as a straight join, so slightly
    /// kinked walls are not counted as corners.
    /// </summary>
    private const double SmallestCornerDegrees = 10;
    /// <summary>
    /// Pieces shorter than this, in millimetres, between two cuts are dropped as too small to fit,
    /// e.g. a 20 mm sliver between a corner and a jamb.
    /// </summary>
    private const double ShortestRun = 30;
    /// <summary>
    /// A door jamb further than this from every wall segment is taken to lie on some other ring.
    /// </summary>
    private const double OnOutline = 5;

    /// <summary>Total length of all runs.</summary>
    public double LengthMillimetres => Runs.Sum(run => run.Length);

    /// <summary>Walks every ring of the room, cutting the skirt at corners and door openings.</summary>
    /// <param name="room">The enclosed room.</param>
    /// <param name="doorGaps">The two jambs of each door opening.</param>
    public static SkirtingLayout Of(DetectedRoom room, IEnumerable<(Vec2 From, Vec2 To)> doorGaps)
    {
        var gaps = doorGaps.ToArray();
        var runs = new List<SkirtingRun>();
        var innerCorners = 0;
        var outerCorners = 0;
        var ends = 0;

        // Door openings may lie along any ring: the outer one or an island.
        foreach (var (points, roomInside) in room.Islands.Select(island => (island, roomInside: false))
                     .Prepend((room.Outline, roomInside: true)))
        {
            var layout = Ring.Of(points, roomInside);
            var ringGaps = gaps.Select(layout.Interval).OfType<(double, double)>().ToArray();
            ends += 2 * ringGaps.Length;

            // A corner inside a door opening gets no skirt, so it is neither cut at nor counted.
            var corners = layout.Corners.Where(corner => !ringGaps.Any(gap => layout.Within(corner.Position, gap))).ToArray();
            innerCorners += corners.Count(corner => corner.Inner);
            outerCorners += corners.Count(corner => !corner.Inner);

            // Cuts: every kept corner and both jambs of each opening, as positions round the ring.
            var cuts = corners.Select(corner => corner.Position)
                .Concat(ringGaps.SelectMany(gap => new[] { gap.Item1, gap.Item2 }))
                .Select(layout.Wrap).Distinct().Order().ToArray();
            if (cuts.Length == 0)
            {
                runs.Add(new SkirtingRun(layout.Length, Closed: true));
                continue;
            }

            for (var i = 0; i < cuts.Length; i++)
            {
                var start = cuts[i];
                // The last run wraps past the origin back to the first cut, e.g. cuts 100 and 900
                // on a 1000 ring give runs 800 and 200.
                var end = i + 1 < cuts.Length ? cuts[i + 1] : cuts[0] + layout.Length;
                // The midpoint tells whether the span between two cuts lies inside an opening,
                // which is then left bare.
                var middle = layout.Wrap((start + end) / 2);
                if (end - start >= ShortestRun && !ringGaps.Any(gap => layout.Within(middle, gap)))
                {
                    runs.Add(new SkirtingRun(end - start, Closed: false));
                }
            }
        }

        return new SkirtingLayout([.. runs], innerCorners, outerCorners, ends);
    }

    /// <summary>Buys the skirt, trying the off-cuts left when the pieces were cut.</summary>
    public SkirtingCut Cut(double barLength)
    {
        var whole = 0;
        var pieces = 0;
        var offcuts = new List<double>();
        // Longest runs first, so their large offcuts are on hand when the shorter runs are cut.
        foreach (var run in Runs.OrderByDescending(run => run.Length))
        {
            // Example with 2400 bars: a 5000 run uses 2 whole bars and leaves rest 200.
            var count = (int)Math.Floor(run.Length / barLength);
            var rest = run.Length - count * barLength;
            whole += count;
            var runPieces = count + (rest > 0 ? 1 : 0);
            // An open run of n pieces has n-1 joins; a closed loop has n, since its two ends also
            // meet.
            pieces += run.Closed ? runPieces : Math.Max(0, runPieces - 1);
            if (rest <= 0)
            {
                continue;
            }

            // Best fit: the smallest offcut that still covers the rest, so larger remnants stay
            // for longer rests; -1 marks none found.
            var offcut = offcuts.Where(offcut => offcut >= rest).DefaultIfEmpty(-1).Min();
            if (offcut >= 0)                        // a remnant already on hand – nothing more to buy
            {
                offcuts.Remove(offcut);
                // Whatever remains of the remnant stays on hand, possibly zero.
                offcuts.Add(offcut - rest);
            }
            else
            {
                whole++;                            // the last bar is the one that is cut
                offcuts.Add(barLength - rest);
            }
        }
        return new SkirtingCut(whole, pieces);
    }

    /// <summary>A corner of a ring: its distance round the ring and whether it is internal.</summary>
    private readonly record struct Corner(double Position, bool Inner);

    /// <summary>A wall ring re-expressed as clockwise distance from a fixed origin.</summary>
    private sealed class Ring
    {
        private readonly ImmutableArray<Vec2> points;
        private readonly double[] stations;

        private Ring(ImmutableArray<Vec2> points, double[] stations, double length, ImmutableArray<Corner> corners)
        {
            this.points = points;
            this.stations = stations;
            Length = length;
            Corners = corners;
        }

        public double Length { get; }

        public ImmutableArray<Corner> Corners { get; }

        public static Ring Of(ImmutableArray<Vec2> points, bool roomInside)
        {
            var stations = new double[points.Length + 1];
            for (var i = 0; i < points.Length; i++)
            {
                stations[i + 1] = stations[i] + Vec2.Distance(points[i], points[(i + 1) % points.Length]);
            }

            // The sign of the shoelace area gives the winding; the Corner flag relies on it so
            // that the result is the same whichever way the points are listed.
            var clockwise = SignedArea(points) > 0;
            var corners = ImmutableArray.CreateBuilder<Corner>();
            for (var i = 0; i < points.Length; i++)
            {
                var incoming = points[i] - points[(i + points.Length - 1) % points.Length];
                var outgoing = points[(i + 1) % points.Length] - points[i];
                var turn = Math.Atan2(Cross(incoming, outgoing), Dot(incoming, outgoing)) * 180 / Math.PI;
                if (Math.Abs(turn) < SmallestCornerDegrees)
                {
                    continue;                       // a join that runs straight through
                }
                // Whether the wall turns toward the room side decides internal or external; on
                // islands the room lies outside, which flips it.
                var onRight = turn > 0 == clockwise;
                // A corner's position is the station of its vertex, i.e. the distance round from
                // the first point.
                corners.Add(new Corner(stations[i], onRight == roomInside));
            }
            return new Ring(points, stations, stations[^1], corners.ToImmutable());
        }

        /// <summary>Shifts a position into the range <c>0</c> to <c>Length</c>.</summary>
        public double Wrap(double position) => ((position % Length) + Length) % Length;

        /// <summary>Where a door opening lies along the ring, taking the shorter way between its two jambs; <c>null</c> when a jamb is off the ring.</summary>
        public (double Start, double End)? Interval((Vec2 From, Vec2 To) gap)
        {
            if (Locate(gap.From) is not { } from || Locate(gap.To) is not { } to)
            {
                return null;
            }
            var (start, end) = from <= to ? (from, to) : (to, from);
            // The shorter way round hidden by the door.
            return end - start <= Length / 2 ? (start, end) : (end, start + Length);
        }

        /// <summary>True when a position falls within an opening.</summary>
        public bool Within(double position, (double Start, double End) gap)
        {
            var p = Wrap(position);
            // The 1 mm margin makes cuts on the jambs themselves count as inside; the second test
            // catches positions in a gap that runs past the origin.
            return (p > gap.Start - 1 && p < gap.End + 1)
                || (p + Length > gap.Start - 1 && p + Length < gap.End + 1);
        }

        /// <summary>Distance round the ring to the nearest point of it, or <c>null</c> when the point is off it.</summary>
        private double? Locate(Vec2 point)
        {
            double? station = null;
            var distance = OnOutline;
            for (var i = 0; i < points.Length; i++)
            {
                var start = points[i];
                var span = points[(i + 1) % points.Length] - start;
                var length = Math.Sqrt(Dot(span, span));
                if (length == 0)
                {
                    continue;
                }
                // The projection is clamped to the segment, so points beyond a segment's ends
                // measure to its nearest endpoint.
                var along = Math.Clamp(Dot(point - start, span) / length, 0, length);
                var off = Vec2.Distance(point, start + span * (along / length));
                // Using <= means that when a jamb is equally close to two segments, as at a
                // vertex, the later segment wins.
                if (off <= distance)
                {
                    distance = off;
                    station = stations[i] + along;
                }
            }
            return station;
        }

        private static double SignedArea(ImmutableArray<Vec2> ring) => ring
            .Select((point, i) => Cross(point, ring[(i + 1) % ring.Length])).Sum() / 2;

        private static double Cross(Vec2 a, Vec2 b) => a.X * b.Y - a.Y * b.X;

        private static double Dot(Vec2 a, Vec2 b) => a.X * b.X + a.Y * b.Y;
    }
}
