/*
 * Models a wall centre line as either a straight chord or a circular arc derived from a bulge
 * depth, and answers distance-along queries on it. Of computes the centre, radius, start angle and
 * signed sweep once. PointAt, TangentAt, Project and Stations then work from a distance measured
 * from Start, using AngleAt or the chord direction. PlanGeometry bundles the derived wall, opening
 * and junction shapes, keyed by id.
 */
using System.Collections.Immutable;

using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>リビジョン済みのプランから導出される派生ジオメトリ。真実の源ではなく、決定論的な派生物。</summary>
public sealed record PlanGeometry(ImmutableDictionary<WallId, WallShape> Walls, ImmutableDictionary<OpeningId, OpeningGeometry> Openings, ImmutableArray<JunctionShape> Junctions);
/// <summary>壁1枚の中心線の形状。直線（bulge の絶対値が <see cref="StraightBulge"/> 未満）または弧（bulge は弦の中点からの膨らみの深さ）。</summary>
public sealed class WallPath
{
    public const double StraightBulge = 0.5;
    private const double ArcTolerance = 0.5; // maximum chord deviation for arc stations
    private readonly Vec2 center;
    private readonly double radius;
    private readonly double startAngle;
    private readonly double sweep; // signed radians; zero for a straight chord

    private WallPath(Vec2 start, Vec2 end, Vec2 center, double radius, double startAngle, double sweep)
    {
        this.Start = start;
        this.End = end;
        this.center = center;
        this.radius = radius;
        this.startAngle = startAngle;
        this.sweep = sweep;
        // For an arc, Length is radius times the absolute sweep, so it is measured along the curve
        // rather than along the chord.
        this.Length = this.IsArc ? radius * Math.Abs(sweep) : Vec2.Distance(start, end);
    }

    public Vec2 Start { get; }
    public Vec2 End { get; }
    public double Length { get; }
    public bool IsArc => this.sweep != 0;

    public static WallPath Of(Vec2 start, Vec2 end, double bulge)
    {
        Vec2 chord = end - start;
        double length = chord.Length;
        // Small bulges and near-zero chords give a straight path, which also avoids dividing by
        // the chord length below.
        if (Math.Abs(bulge) < StraightBulge || length < Vec2.Epsilon)
        {
            return new WallPath(start, end, start, 0, 0, 0);
        }
        // Clamping the bulge to half the chord caps the arc at a semicircle, which keeps the
        // Asin-based sweep correct. For example, chord 6 and bulge 1 give radius (9+1)/2 = 5,
        // sweep 2·asin(0.6) ≈ 1.287 rad, and length ≈ 6.44.
        double value = Math.Clamp(bulge, -length / 2, length / 2);
        double depth = Math.Abs(value);
        double radius = (length * length / 4 + depth * depth) / (2 * depth);
        Vec2 normal = (chord / length).LeftNormal();
        // mid is the arc's apex: it is pushed off the chord midpoint along the left normal by the
        // signed bulge, and the centre lies one radius back along that normal.
        Vec2 mid = (start + end) / 2 + normal * value;
        Vec2 center = mid - normal * (Math.Sign(value) * radius);
        Vec2 fromCenter = start - center;
        // The sign of the cross product tells which way the arc turns from start towards the apex
        // around the centre, and that sign is given to the sweep.
        int direction = Math.Sign(Vec2.Cross(fromCenter, mid - center));
        double sweep = 2 * Math.Asin(Math.Min(1, length / (2 * radius)));
        return new WallPath(start, end, center, radius, Math.Atan2(fromCenter.Y, fromCenter.X), direction * sweep);
    }

    public Vec2 TangentAt(double distance)
    {
        if (!this.IsArc)
        {
            return (this.End - this.Start).Normalized();
        }
        double angle = this.AngleAt(distance);
        return new Vec2(-Math.Sin(angle), Math.Cos(angle)) * Math.Sign(this.sweep); // unit tangent, direction of travel
    }

    /// <summary>
    /// A positive leftOffset moves the point to the left of the direction of travel from Start to
    /// End.
    /// </summary>
    public Vec2 PointAt(double distance, double leftOffset = 0) =>
        (this.IsArc ? this.center + new Vec2(Math.Cos(this.AngleAt(distance)), Math.Sin(this.AngleAt(distance))) * this.radius
                    : this.Start + (this.End - this.Start).Normalized() * distance)
        + this.TangentAt(distance).LeftNormal() * leftOffset;

    /// <summary>線形座標（始点から沿って測る距離）を返す。</summary>
    public double Project(Vec2 point)
    {
        if (!this.IsArc)
        {
            return Math.Clamp(Vec2.ProjectionParameter(point, this.Start, this.End), 0, 1) * this.Length;
        }
        var local = point - this.center;
        // Multiplying by the sweep sign measures the angle in the direction of travel, so
        // clockwise and counterclockwise arcs project alike.
        double theta = (Math.Atan2(local.Y, local.X) - this.startAngle) * Math.Sign(this.sweep);
        theta = (theta % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI); // wrapped into [0, 2π)
        double extent = Math.Abs(this.sweep);
        if (theta <= extent)
        {
            return theta / extent * this.Length;
        }
        // theta - extent is the gap past End, and 2π - theta is the gap before Start. For example,
        // extent π/2 and theta 3π/2 compare π against π/2, giving 0; ties also give 0.
        return theta - extent < 2 * Math.PI - theta ? this.Length : 0; // off-sweep: nearest endpoint
    }

    public double DistanceTo(Vec2 point) => Vec2.Distance(point, this.PointAt(this.Project(point)));

    /// <summary>線分近似のステーション（塗りつぶしのラング）。弧では弦の偏差が <see cref="ArcTolerance"/> 以下になるよう等分する。直線の壁では両端がそのまま返される。</summary>
    public IReadOnlyList<double> Stations(double from, double to)
    {
        if (!this.IsArc || to <= from)
        {
            return [from, to];
        }
        // This is the arc length whose chord sags by ArcTolerance; Max(-1, …)
        // keeps Acos defined when radius is below half the tolerance.
        double arcStep = 2 * this.radius * Math.Acos(Math.Max(-1, 1 - ArcTolerance / this.radius));
        // Stations are spaced evenly at no more than arcStep. For example, radius 100 gives
        // arcStep ≈ 20, so the range 0–50 needs 3 segments: 0, 16.7, 33.3, 50.
        int count = Math.Max(1, (int)Math.Ceiling((to - from) / arcStep));
        var stations = new List<double>();
        stations.AddRange(Enumerable.Range(0, count + 1).Select(i => from + (to - from) * i / count));
        return stations.AsReadOnly();
    }

    /// <summary>
    /// The angle grows linearly with distance; a zero-length path returns startAngle instead of
    /// dividing by zero.
    /// </summary>
    private double AngleAt(double distance) => this.startAngle + this.sweep * (this.Length > 0 ? distance / this.Length : 0);
}
