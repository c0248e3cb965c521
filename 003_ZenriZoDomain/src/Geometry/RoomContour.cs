using System.Globalization;
using ZenriZo.Domain.Units;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>One measured side of a contour: its length and, separately from the
/// length, by how much the walk turns at its end. A measured room is almost
/// never square, so the turn is data, never an assumption.</summary>
public readonly record struct RoomSide(Length Length, double TurnDegrees = 90);

/// <summary>A closed room contour given as lengths and turns rather than as
/// coordinates — the form a measuring tool produces. Walking the sides yields
/// points; the mismatch between the walk's end and its start is reported
/// instead of hidden.</summary>
public sealed record RoomContour(
    IReadOnlyList<PlanPoint> Points,
    Length ClosureGap)
{
    /// <summary>
    /// Sides can be separated by whitespace or semicolons, so a list pasted in several lines parses
    /// the same way.
    /// </summary>
    private static readonly char[] Separators = [' ', '\t', '\r', '\n', ';'];

    /// <summary>The gap an unclosed contour leaves between its last point and
    /// its start, reported rather than hidden: a measured room rarely walks
    /// back to exactly where it began.</summary>
    public static RoomContour Walk(PlanPoint start, IReadOnlyList<RoomSide> sides,
        bool close)
    {
        if (sides.Count < 2) throw new ArgumentException(
            "A room needs at least two measured sides.", nameof(sides));
        var points = new List<Vec2> { start.ToVec2() };
        var heading = 0.0;   // radians; the first side always runs east.
        foreach (var side in sides)
        {
            var direction = new Vec2(Math.Cos(heading), Math.Sin(heading));
            points.Add(points[^1] + direction * side.Length.ToDouble());
            // A positive turn raises the heading; with screen coordinates and Y pointing down, a
            // 90-degree turn goes from east to south.
            heading += side.TurnDegrees * Math.PI / 180;
        }
        var last = points[^1];
        var gap = Length.FromComputed(Vec2.Distance(last, points[0]));
        // The last walked point stands in for the start, so it is dropped to avoid a duplicate
        // corner.
        points.RemoveAt(points.Count - 1);   // the walk returns to its start.
        if (!close && gap.IsPositive)
            points.Add(last);   // the open chain keeps the measured end point.
        return new RoomContour(
            new List<PlanPoint>(points.Select(PlanPoint.FromComputed)),
            gap);
    }

    /// <summary>A contour built from lengths and triangle-closing diagonals,
    /// the form a measuring tool produces where no single vertex can be
    /// reached. The fans place the vertices in order on the left of the
    /// walking direction; null when no such placement exists.</summary>
    public static RoomContour? FromDiagonals(
        PlanPoint start,
        IReadOnlyList<RoomSide> sides,
        IReadOnlyList<Length> diagonals)
    {
        // For example, a hexagon needs 3 diagonals: n − 3 fan triangles from corner 0, plus the
        // closing side, fix the n − 2 remaining corners.
        if (sides.Count < 4 || diagonals.Count != sides.Count - 3) throw new ArgumentException(
            "A room of n sides needs n - 3 diagonals from its first corner.",
            nameof(diagonals));
        var origin = start.ToVec2();
        var points = new List<Vec2> { origin, origin + new Vec2(sides[0].Length.ToDouble(), 0) };
        for (var index = 2; index < sides.Count; index++)
        {
            // The final triangle uses the closing side as its distance from the origin instead of
            // a diagonal.
            var fromOrigin = index == sides.Count - 1
                ? sides[^1].Length   // the closing side is the triangle's own side.
                : diagonals[index - 2];
            if (ThirdCorner(origin, points[^1], fromOrigin.ToDouble(),
                sides[index - 1].Length.ToDouble()) is not { } corner) return null;
            points.Add(corner);
        }
        return new RoomContour(
            new List<PlanPoint>(points.Select(PlanPoint.FromComputed)),
            Length.Zero);   // the fans meet their closing side exactly.
    }

    /// <summary>The corner at a given distance from two known corners, on the
    /// left of the walking direction; null on an unreachable measurement.</summary>
    private static Vec2? ThirdCorner(Vec2 origin, Vec2 previous,
        double fromOrigin, double fromPrevious)
    {
        var along = previous - origin;
        var baseLength = along.Length;
        // This is the projection of the new corner onto the base, from the law of cosines; for
        // sides 3, 4 and base 5 the offset is 1.8 and the height 2.4.
        var offset = (fromOrigin * fromOrigin - fromPrevious * fromPrevious
            + baseLength * baseLength) / (2 * baseLength);
        var height = fromOrigin * fromOrigin - offset * offset;
        // A negative squared height means the triangle inequality fails and the measurements
        // cannot meet.
        if (height < 0) return null;
        var direction = along / baseLength;
        var left = -direction.LeftNormal();   // screen coordinates: left is negated.
        return origin + direction * offset + left * Math.Sqrt(height);
    }

    /// <summary>Each corner's interior angle in degrees, from the cross and dot
    /// of its incoming and outgoing edges. A corner that would recess where
    /// convex was measured shows up as an angle of more than 180 degrees,
    /// which is the tell of a mis-entered side.</summary>
    public IReadOnlyList<double> InteriorAngles()
    {
        var points = Points.Select(point => point.ToVec2()).ToArray();
        // Winding decides the sign of each turn, so angles come out as interior angles in either
        // orientation; a square gives 90 at every corner.
        var clockwise = Signed2xArea(points) > 0;
        var angles = new List<double>();
        angles.AddRange(points.Select((point, i) =>
        {
            // Indices wrap around, so the first and last corners use their neighbours across the
            // seam.
            var incoming = point - points[(i + points.Length - 1) % points.Length];
            var outgoing = points[(i + 1) % points.Length] - point;
            var turn = Math.Atan2(Vec2.Cross(incoming, outgoing),
                Vec2.Dot(incoming, outgoing)) * 180 / Math.PI;
            return 180 - (clockwise ? turn : -turn);
        }));
        return new List<double>(angles);
    }

    /// <summary>The shoelace sum, twice the signed area: positive when the
    /// points wind clockwise in screen coordinates.</summary>
    internal static double Signed2xArea(IReadOnlyList<Vec2> points)
    {
        var area = 0.0;
        for (var i = 0; i < points.Count; i++)
            area += Vec2.Cross(points[i], points[(i + 1) % points.Count]);
        return area;
    }

    /// <summary>Parses sides as typed: separated by whitespace or semicolons,
    /// each a length, followed by an optional turn in degrees after a slash;
    /// the turn defaults to 90 degrees, and an all-rectangular pair of sides
    /// is completed to four.</summary>
    public static bool TryParseSides(string text, LengthUnit defaultUnit,
        out IReadOnlyList<RoomSide> sides)
    {
        var result = new List<RoomSide>();
        sides = result;
        foreach (var token in text.Split(Separators, StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = token.Split('/');
            if (parts.Length > 2 || !Length.TryParse(parts[0], defaultUnit, out var length)
                || !length.IsPositive) return false;
            var turn = 90.0;
            // Commas are accepted as decimal separators for the turn, so "90,5" parses like
            // "90.5".
            if (parts.Length == 2 && !double.TryParse(parts[1].Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out turn))
                return false;
            result.Add(new RoomSide(length, turn));
        }
        // Only the pair with default or right-angle turns is mirrored into four sides; fewer than
        // three sides fails.
        if (result.Count == 2 && result.All(side => side.TurnDegrees == 90))
            result.AddRange(result.ToArray());   // two lengths suffice for a rectangle.
        return result.Count >= 3;
    }

    /// <summary>Parses diagonals as typed, one per token.</summary>
    public static bool TryParseDiagonals(string text, LengthUnit defaultUnit,
        out IReadOnlyList<Length> diagonals)
    {
        var result = new List<Length>();
        diagonals = result;
        foreach (var token in text.Split(Separators, StringSplitOptions.RemoveEmptyEntries))
        {
            if (!Length.TryParse(token, defaultUnit, out var diagonal)
                || !diagonal.IsPositive) return false;
            result.Add(diagonal);
        }
        // Empty text gives no diagonals and still succeeds; the count is checked by FromDiagonals.
        return true;
    }
}

/// <summary>Turns a room contour into model walls.</summary>
public static class RoomContourExtensions
{
    /// <summary>Adds the contour's boundary walls to the graph. Walls carry an
    /// explicit inside-face alignment — room sides are inner dimensions, exactly
    /// as they run in survey practice. The sign of the closed contour's area
    /// picks the side that lies inside.</summary>
    public static WallGraph AddRoom(
        this WallGraph graph,
        RoomContour contour,
        WallSpec spec,
        Length mergeTolerance)
    {
        // Every wall gets the same alignment, which follows from the winding of the whole contour.
        var measured = spec with { Alignment = InsideFace(contour) };
        var points = contour.Points;
        for (var index = 0; index < points.Count; index++)
            graph = graph.AddWall(points[index], points[(index + 1) % points.Count], measured,
                mergeTolerance, out _);
        return graph;
    }

    private static WallAlignment InsideFace(RoomContour contour)
    {
        var points = new List<Vec2>();
        points.AddRange(contour.Points.Select(point => point.ToVec2()));
        // A clockwise contour in screen coordinates has its interior on the right of each wall's
        // direction.
        return RoomContour.Signed2xArea(new List<Vec2>(points)) > 0
            ? WallAlignment.Right
            : WallAlignment.Left;
    }
}
