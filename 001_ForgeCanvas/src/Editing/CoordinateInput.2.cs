using System;
using System.Globalization;
using Avalonia;
using ForgeCanvas.Geometry;

namespace ForgeCanvas.Editing;

/// <summary>
/// Turns a typed coordinate entry into a point, the way a desktop CAD
/// package's dynamic input takes over mid drawing:
/// <list type="bullet">
/// <item><c>x;y</c> or <c>x y</c> — absolute coordinates</item>
/// <item><c>@x;y</c> or <c>@x y</c> — offset from the current base point</item>
/// <item><c>@length&lt;angle</c> — polar offset, degrees with 0 to the right
/// and 90 up to match screen axes; negative lengths reverse the direction</item>
/// <item><c>length</c> alone — distance along the direction from the base
/// point toward the cursor</item>
/// </list>
/// </summary>
public static class CoordinateInput
{
    public static bool TryParse(string text, Point? basePoint, Point cursor, out Point result)
    {
        result = default;
        var entry = text.Trim();
        if (entry.Length == 0)
            return false;

        var relative = entry.StartsWith('@');
        if (relative)
            entry = entry[1..].Trim();

        // A polar entry needs exactly one '<'; more fall through to the other forms and then fail.
        var polar = entry.Split('<', StringSplitOptions.None);
        if (polar.Length == 2)
        {
            // Polar entries always need a base point, with or without '@'.
            if (basePoint is not { } origin ||
                !TryNumber(polar[0], out var length) || !TryNumber(polar[1], out var degrees))
                return false;
            var radians = degrees * Math.PI / 180.0;
            // Sine is negated because screen Y grows downward; for example @10<90 moves up by 10.
            result = origin + new Vector(Math.Cos(radians), -Math.Sin(radians)) * length;
            return true;
        }

        // Splitting on both separators means "3;4", "3 4" and "3; 4" all parse alike.
        var parts = entry.Split([';', ' '], StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2 && TryNumber(parts[0], out var x) && TryNumber(parts[1], out var y))
        {
            if (relative)
            {
                if (basePoint is not { } origin)
                    return false;
                result = origin + new Vector(x, y);
                return true;
            }
            result = new Point(x, y);
            return true;
        }

        // Distance typed mid-draw: project onto the direction to the cursor.
        if (parts.Length == 1 && !relative && TryNumber(parts[0], out var distance) && basePoint is { } start)
        {
            var direction = Geometry2D.Delta(start, cursor);
            var length = direction.Length;
            // With the cursor on the base point there is no direction, so the entry fails.
            if (length < Geometry2D.Epsilon)
                return false;
            result = start + direction / length * distance;
            return true;
        }

        return false;
    }

    /// <summary>True when the text parses only relative to a base point.</summary>
    public static bool NeedsBasePoint(string text)
    {
        var entry = text.Trim();
        if (entry.StartsWith('@'))
            return true;
        var polar = entry.Split('<', StringSplitOptions.None);
        if (polar.Length == 2)
            return TryNumber(polar[0], out _) && TryNumber(polar[1], out _);
        // A lone number is a distance, which always needs a base point.
        return TryNumber(entry, out _);
    }

    private static bool TryNumber(string text, out double value) => double.TryParse(
        text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
}
