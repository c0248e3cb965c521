/*
 * Turns a cursor position into a snapped world point. It tries three sources in order: object
 * geometry in the scene, ortho or polar tracking from a base point, then the grid. If none
 * applies, it returns the raw cursor. For object snapping, each visible item near the cursor fills
 * a shared SnapTargets, and every enabled candidate is ranked by kind first and distance second.
 * The tolerance is set in screen pixels and converted to world units using the current zoom.
 * Because the target and item lists are reused on every call, one instance cannot serve concurrent
 * calls.
 */
using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Scene;
using ForgeCanvas.Viewing;

namespace ForgeCanvas.Editing;

/// <summary>Snaps p to objects, grid, or ortho/polar tracking in world coordinates.</summary>
public sealed class SnapEngine
{
    /// <summary>
    /// Limits the quadratic pairwise test. With 64 segments there are at most 2016 pairs, and
    /// segments collected after the first 64 are never intersected.
    /// </summary>
    private const int MaximumSegmentsForIntersections = 64;
    private readonly SnapTargets targets = new();
    private readonly List<CanvasItem> nearby = [];

    public SnapModes Modes { get; set; } = SnapModes.Objects;
    public bool Ortho { get; set; }
    public bool PolarTracking { get; set; } = true;
    public double PolarStepDegrees { get; set; } = 15;
    public double TolerancePixels { get; set; } = 10;
    /// <summary>Explicit snap spacing; zero or less uses the minor grid spacing.</summary>
    public double GridStep { get; set; }
    /// <summary>Minimum rendered grid spacing in screen pixels.</summary>
    public double MinimumGridPixels { get; set; } = 12;

    public SnapResult Snap(Point cursor, double pixelsPerWorld, CanvasScene? scene, Point? basePoint = null,
        IReadOnlySet<CanvasItem>? ignore = null)
    {
        // Converts the pixel tolerance to world units: 10 pixels at 2 pixels per world unit gives
        // 5.
        var tolerance = TolerancePixels / pixelsPerWorld;
        if (scene is not null && (Modes & SnapModes.Objects) != 0 &&
            TrySnapToObjects(cursor, tolerance, scene, basePoint, ignore, out var semantic))
            return semantic;
        // Tracking runs only when object snapping found nothing, and it takes precedence over the
        // grid.
        if (basePoint is { } origin && TryTrack(cursor, origin, tolerance, out var tracked)) return tracked;
        if ((Modes & SnapModes.Grid) != 0)
        {
            var step = GridStep > 0 ? GridStep : GridSpacing.For(pixelsPerWorld, MinimumGridPixels).Minor;
            // Example: with step 10, cursor (13, 27) rounds to (10, 30), which is about 4.24 away.
            // It is accepted only if that distance is within tolerance.
            var p = new Point(Math.Round(cursor.X / step) * step, Math.Round(cursor.Y / step) * step);
            if (Geometry2D.Distance(p, cursor) <= tolerance) return new SnapResult(p, SnapKind.Grid);
        }
        return new SnapResult(cursor, SnapKind.None);
    }

    private bool TrySnapToObjects(Point cursor, double tolerance, CanvasScene scene, Point? basePoint,
        IReadOnlySet<CanvasItem>? ignore, out SnapResult result)
    {
        CollectTargets(Aabb.FromPoint(cursor).Inflate(tolerance), scene, ignore);
        // The starting priority of int.MaxValue means the first candidate within tolerance always
        // replaces it.
        var best = new Candidate(cursor, SnapKind.None, int.MaxValue, double.PositiveInfinity);

        void Consider(Point point, SnapKind kind)
        {
            var distance = Geometry2D.Distance(point, cursor);
            var priority = Priority(kind);
            // A lower priority wins regardless of distance, and distance only breaks ties. So an
            // endpoint 8 units away beats a nearest point 1 unit away.
            if (distance <= tolerance && (priority < best.Priority || (priority == best.Priority && distance < best.Distance)))
                best = new Candidate(point, kind, priority, distance);
        }

        foreach (var (point, kind) in targets.Points)
            if (IsEnabled(kind)) Consider(point, kind);

        if (IsEnabled(SnapKind.Intersection))
        {
            var segments = targets.Segments;
            var limit = Math.Min(segments.Count, MaximumSegmentsForIntersections);
            // Starting second at first + 1 tests each pair exactly once and never pairs a segment
            // with itself.
            for (var first = 0; first < limit; first++)
            for (var second = first + 1; second < limit; second++)
                if (Geometry2D.TryIntersectSegments(
                        segments[first].Start, segments[first].End,
                        segments[second].Start, segments[second].End,
                        out var point))
                    Consider(point, SnapKind.Intersection);
        }

        foreach (var (a, b) in targets.Segments)
        {
            if (basePoint is { } origin && IsEnabled(SnapKind.Perpendicular))
            {
                // Finds the foot of the perpendicular from the base point. It is kept only when t
                // falls between 0 and 1, meaning the foot lies on the segment itself.
                var t = Geometry2D.ProjectionParameter(origin, a, b);
                if (t is >= 0 and <= 1) Consider(Geometry2D.PointAt(a, b, t), SnapKind.Perpendicular);
            }
            if (IsEnabled(SnapKind.Nearest)) Consider(Geometry2D.ClosestPointOnSegment(cursor, a, b), SnapKind.Nearest);
        }
        if (IsEnabled(SnapKind.Nearest))
            foreach (var (center, radius) in targets.Circles)
            {
                var ray = Geometry2D.Delta(center, cursor);
                // Projects the cursor radially onto the circle. This is skipped when the cursor
                // sits at the center, where the direction is undefined.
                if (ray.Length > 1e-9) Consider(center + ray / ray.Length * radius, SnapKind.Nearest);
            }

        result = new SnapResult(best.Point, best.Kind);
        return best.Kind != SnapKind.None;
    }

    private bool TryTrack(Point cursor, Point origin, double tolerance, out SnapResult result)
    {
        result = default;
        if (!Ortho && !PolarTracking) return false;
        var delta = Geometry2D.Delta(origin, cursor);
        // A cursor within tolerance of the origin produces no tracking.
        if (delta.Length < tolerance) return false;
        var step = (Ortho ? 90.0 : PolarStepDegrees) * Math.PI / 180;
        // Example: with a 15° polar step, a delta at 17° rounds to 15°. The cursor is then
        // projected onto that ray using the dot product. Ortho uses 90° steps instead.
        var angle = Math.Round(Geometry2D.Angle(delta) / step) * step;
        var direction = Geometry2D.FromAngle(angle);
        var projected = origin + direction * Geometry2D.Dot(delta, direction);
        // Ortho locks to its axis; polar tracking is a snap, so it still requires pointer proximity.
        if (!Ortho && Geometry2D.Distance(projected, cursor) > tolerance) return false;
        result = new SnapResult(projected, Ortho ? SnapKind.Ortho : SnapKind.Polar, origin);
        return true;
    }

    private void CollectTargets(Aabb area, CanvasScene scene, IReadOnlySet<CanvasItem>? ignore)
    {
        targets.Clear();
        nearby.Clear();
        scene.Query(area, nearby);
        // Items that are hidden, on a hidden or missing layer, or in the ignore set contribute no
        // targets.
        foreach (var item in nearby)
            if (item.IsVisible && item.Layer is { IsVisible: true } && ignore?.Contains(item) != true)
                item.CollectSnapTargets(targets);
    }

    /// <summary>
    /// Any kind not listed is never considered among object candidates.
    /// </summary>
    private bool IsEnabled(SnapKind kind) => kind switch
    {
        SnapKind.Endpoint => Modes.HasFlag(SnapModes.Endpoint),
        SnapKind.Intersection => Modes.HasFlag(SnapModes.Intersection),
        SnapKind.Midpoint => Modes.HasFlag(SnapModes.Midpoint),
        SnapKind.Center => Modes.HasFlag(SnapModes.Center),
        SnapKind.Node => Modes.HasFlag(SnapModes.Node),
        SnapKind.Perpendicular => Modes.HasFlag(SnapModes.Perpendicular),
        SnapKind.Nearest => Modes.HasFlag(SnapModes.Nearest),
        _ => false
    };

    /// <summary>
    /// Nearest and any other kind share the lowest rank, 5.
    /// </summary>
    private static int Priority(SnapKind kind) => kind switch
    {
        SnapKind.Endpoint => 0, SnapKind.Intersection => 1, SnapKind.Center => 2, SnapKind.Midpoint => 3,
        SnapKind.Perpendicular => 4, _ => 5
    };

    private readonly record struct Candidate(Point Point, SnapKind Kind, int Priority, double Distance);
}
