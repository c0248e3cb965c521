/*
 * Treats one side of a wall as a polyline: Segments yields each piece with its running distances,
 * and PointAt uses them to turn a distance along the face into a point.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

public sealed record WallFace(WallId Wall, WallSide Side, Vec2 Start, Vec2 End, Length Length, Length Height, Length EndHeight, Area Gross, Area Openings)
{
    public Area Net => Gross - Openings;
    public ImmutableArray<Vec2> Trace { get; init; } = [];

    public Vec2 PointAt(double distance, double leftOffset = 0)
    {
        var segments = Segments().ToArray();
        // Past the total length, the last segment is used and clamped to its end; for example,
        // distance 12 on a 10-long straight face gives End.
        var (a,b,start,end) = segments.FirstOrDefault(s => s.DistanceEnd>=distance, segments[^1]);
        var n=(b-a).Normalized();
        return a+n*Math.Clamp(distance-start,0,end-start)+n.LeftNormal()*leftOffset;
    }

    public IEnumerable<(Vec2 A, Vec2 B, double DistanceStart, double DistanceEnd)> Segments()
    {
        var points = Trace.IsDefaultOrEmpty ? [Start, End] : Trace;
        double start = 0;
        for (int i=1;i<points.Length;i++){double end=start+Vec2.Distance(points[i-1],points[i]);yield return (points[i-1],points[i],start,end);start=end;}
    }
}
