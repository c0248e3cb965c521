using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;

/// <summary>
/// The level surface under a zone, reconstructed from the height marks inside its room
/// polygon: the least-squares tilted plane through the room's marks, in metres, relative
/// to <see cref="Origin"/>. <see cref="IsPlane"/> is false when there is no plane to
/// speak of: no mark at all (then <see cref="Level"/> is the assumed floor height and
/// the gradients are zero), fewer than three marks, or marks that lie on one line. In
/// those cases the profile is flat at <see cref="Level"/>.
/// </summary>
public sealed record FloorLevelProfile(
    Vec2 Origin,
    double Level,
    double AlongX,
    double AlongY,
    int Samples,
    bool IsPlane)
{
    /// <summary>The level at <paramref name="point"/>; equals <see cref="Level"/> where <see cref="IsPlane"/> is false.</summary>
    public double At(Vec2 point) => Level + AlongX * (point.X - Origin.X) + AlongY * (point.Y - Origin.Y);

    /// <summary>
    /// The profile of <paramref name="room"/>: least squares over the marks whose
    /// <see cref="HeightMark.FloorLevel"/> is stated and whose position lies inside the
    /// room polygon. Three marks not on one line fit a plane; fewer are levels (see the
    /// type); none gives (<paramref name="assumed"/>, 0, 0), plane not claimed.
    /// </summary>
    public static FloorLevelProfile Of(PlanVariant plan, DetectedRoom room, Length assumed)
    {
        // Marks with no stated floor level, or lying outside the room polygon, play no part;
        // duplicate marks at one position each count once more in the fit.
        var marks = plan.HeightMarks.Values
            .Where(mark => mark.FloorLevel is not null && room.Contains(mark.Position.ToVec2()))
            .ToArray();
        // With no mark the profile is flat at the assumed height and anchored at the room's label
        // point, since there is no mean position to centre on.
        if (marks.Length == 0) return new FloorLevelProfile(room.LabelPoint, assumed.ToDouble(), 0.0, 0.0, 0, false);

        // Centred on the mean so the least-squares normal equations do not cancel when
        // the coordinates are large. The centring changes neither the plane's value nor
        // its gradient, only where the gradient is evaluated.
        var origin = new Vec2(marks.Average(mark => (double)mark.Position.X), marks.Average(mark => (double)mark.Position.Y));
        // The mean level becomes the plane's value at the centroid; with least squares and centred
        // data the fitted plane always passes through that point.
        var level = marks.Average(mark => mark.FloorLevel!.Value.ToDouble());
        var samples = marks.Select(mark => (point: mark.Position.ToVec2() - origin, z: mark.FloorLevel!.Value.ToDouble() - level)).ToArray();

        // Because both coordinates and levels are centred, the intercept drops out and only this
        // two-by-two system for the gradients remains.
        var sxx = samples.Sum(sample => sample.point.X * sample.point.X);
        var syy = samples.Sum(sample => sample.point.Y * sample.point.Y);
        var sxy = samples.Sum(sample => sample.point.X * sample.point.Y);
        var sxz = samples.Sum(sample => sample.point.X * sample.z);
        var syz = samples.Sum(sample => sample.point.Y * sample.z);
        // Zero when every centred point lies on one line, since the X and Y sums are then fully
        // correlated.
        var determinant = sxx * syy - sxy * sxy;

        // Three marks whose normal-equation matrix is singular are collinear — a
        // straight line, not a plane. Two marks are always a straight line: least
        // squares would still find the one whose gradient is parallel to that line,
        // and a zone parallel to it would then read the rest of the plane through it.
        if (marks.Length < 3 || determinant <= Math.Max(1.0, sxx * syy) * 1e-12)
            return new FloorLevelProfile(origin, level, 0.0, 0.0, marks.Length, IsPlane: false);

        // Cramer's rule on the normal equations; for example, marks at x = −1, 0, 1 with levels
        // −0.01, 0, 0.01 and y spread give AlongX = 0.02 / 2 = 0.01.
        return new FloorLevelProfile(
            origin,
            level,
            (sxz * syy - syz * sxy) / determinant,
            (syz * sxx - sxz * sxy) / determinant,
            marks.Length,
            IsPlane: true);
    }
}
