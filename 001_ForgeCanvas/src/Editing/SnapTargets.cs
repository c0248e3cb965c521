/*
 * Holds the snap geometry that items report. Segments and circles feed the computed snaps, and
 * standalone points carry their own kind. SnapEngine clears it, has nearby items fill it for each
 * query, then reads the three lists.
 */
using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>Mutable semantic geometry, reset before each snap query.</summary>
public sealed class SnapTargets
{
    private readonly List<(Point Point, SnapKind Kind)> points = [];
    private readonly List<(Point Start, Point End)> segments = [];
    private readonly List<(Point Center, double Radius)> circles = [];

    public IReadOnlyList<(Point Point, SnapKind Kind)> Points => points;
    public IReadOnlyList<(Point Start, Point End)> Segments => segments;
    public IReadOnlyList<(Point Center, double Radius)> Circles => circles;

    /// <summary>Special construction points.</summary>
    public void AddPoint(Point point, SnapKind kind) => points.Add((point, kind));

    /// <summary>
    /// Each segment also adds both endpoints and its midpoint as points. For example, (0,0)–(4,2)
    /// yields midpoint (2,1).
    /// </summary>
    public void AddSegment(Point a, Point b)
    {
        segments.Add((a, b));
        points.Add((a, SnapKind.Endpoint));
        points.Add((b, SnapKind.Endpoint));
        points.Add((new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2), SnapKind.Midpoint));
    }

    /// <summary>
    /// Only the center becomes a point. The circle itself feeds only the Nearest snap.
    /// </summary>
    public void AddCircle(Point center, double radius)
    {
        circles.Add((center, radius));
        points.Add((center, SnapKind.Center));
    }

    /// <summary>
    /// Empties all three lists so that geometry from one query never carries into the next.
    /// </summary>
    internal void Clear()
    {
        points.Clear();
        segments.Clear();
        circles.Clear();
    }
}
