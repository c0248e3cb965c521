using System.Globalization;
using ForgeCanvas.Geometry;
using Avalonia;

namespace ForgeCanvas.Editing;

/// <summary>
/// Interpreter for typed point coordinates during drawing: absolute Cartesian
/// (<c>x;y</c>), relative Cartesian (<c>@x;y</c>), polar (<c>@distance&lt;angle</c>)
/// or signed distance from the base point (<c>distance</c>) along the cursor direction.
/// Angles are counterclockwise in degrees, 0 = east.
/// </summary>
public static class CoordinateInput
{
    /// <returns>True if <paramref name="text"/> designates a point to position.</returns>
    public static bool TryParse(string text, Point? basePoint, Point cursor, out Point result)
    {
        result = default;
        var value = text.Trim();
        if (value.Length == 0)
        {
            return false;
        }
        var relative = value.StartsWith('@');
        if (relative)
        {
            // '@' only matters for Cartesian input. Polar input is always relative to the base
            // point.
            value = value[1..].Trim();
        }
        var polar = value.Split('<');
        switch (polar.Length)
        {
            case 2 when basePoint is { } anchor && TryNumber(polar[0], out var distance) && TryNumber(polar[1], out var degrees):
                var radians = degrees * Math.PI / 180.0;
                // Y is negated so positive angles turn counterclockwise on a downward Y axis. From
                // (0,0), "@10<90" gives about (0,-10).
                result = anchor + new Vector(Math.Cos(radians), -Math.Sin(radians)) * distance;
                return true;
            // Polar syntax without a base point or valid numbers is rejected instead of being read
            // as Cartesian.
            case 2: return false;
            default:
                // "3;4" and "3 4" are equivalent. With the comma handling in TryNumber, "1,5;2"
                // gives (1.5,2).
                var parts = value.Split([';', ' '], StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && TryNumber(parts[0], out var x) && TryNumber(parts[1], out var y))
                {
                    if (!relative)
                    {
                        result = new Point(x, y);
                        return true;
                    }
                    if (basePoint is not { } origin)
                    {
                        return false;
                    }
                    result = origin + new Vector(x, y);
                    return true;
                }
                // A lone number is a signed distance toward the cursor. "@5" is rejected.
                if (parts.Length == 1 && !relative && TryNumber(parts[0], out var length) && basePoint is { } anchorPoint)
                {
                    var direction = Geometry2D.Delta(anchorPoint, cursor);
                    // With the cursor on the base point, there is no direction to follow.
                    if (direction.Length < 1e-9)
                    {
                        return false;
                    }
                    // Base (0,0), cursor (3,4), "10" gives (6,8). "-10" gives (-6,-8).
                    result = anchorPoint + direction / direction.Length * length;
                    return true;
                }
                return false;
        }
    }

    /// <summary>Indicates whether the text requires a base point (relative, polar or distance value).</summary>
    public static bool NeedsBasePoint(string text)
    {
        var value = text.Trim();
        // Returns true for any '@' text, even if it later fails to parse.
        if (value.StartsWith('@'))
        {
            return true;
        }
        var polar = value.Split('<');
        return polar.Length == 2 ? TryNumber(polar[0], out _) && TryNumber(polar[1], out _) : TryNumber(value, out _);
    }

    /// <summary>
    /// The invariant culture keeps parsing independent of the user's locale. A comma always becomes
    /// a decimal point, so "1,000" reads as 1.
    /// </summary>
    private static bool TryNumber(string text, out double value)
        => double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
}
