using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;
using Avalonia;

namespace ForgeCanvas.Scene;

/// <summary>Dimension display settings.</summary>
public sealed record DimensionStyle(StrokeStyle Line, TextStyle Text)
{
    /// <summary>Gap between the measured point and extension line.</summary>
    public double ExtensionGap { get; init; } = 50;

    /// <summary>How far the extension and dimension lines overshoot past their ends.</summary>
    public double ExtensionOvershoot { get; init; } = 100;

    /// <summary>Diagonal slash tick length at each end.</summary>
    public double TickSize { get; init; } = 100;

    /// <summary>Gap between the dimension line and the centered text.</summary>
    public double TextGap { get; init; } = 40;

    /// <summary>Formats the measured length into label text; the length is in drawing units.</summary>
    public Func<double, string> Format { get; init; } = static length => length.ToString("0", System.Globalization.CultureInfo.CurrentCulture);
}

/// <summary>
/// A straight linear dimension: a parallel dimension line between two points, short perpendicular
/// extension lines back to the measured points, tick marks at both ends, and the centered length.
/// </summary>
public sealed class DimensionItem : CanvasItem, IEditableItem
{
    /// <summary>Grip id for the <see cref="From"/> point.</summary>
    public const int FromGrip = 0;

    /// <summary>Grip id for the <see cref="To"/> point.</summary>
    public const int ToGrip = 1;

    /// <summary>Grip id that drags the dimension line perpendicular (changes its offset).</summary>
    public const int LineGrip = 2;

    /// <param name="from">First measured point (world).</param>
    /// <param name="to">Second measured point (world).</param>
    /// <param name="offset">Signed distance of the dimension line from the measured line.</param>
    /// <param name="style">Display settings.</param>
    public DimensionItem(Avalonia.Point from, Avalonia.Point to, double offset, DimensionStyle style)
    {
        From = from;
        To = to;
        Offset = offset;
        Style = style;
    }

    /// <summary>First measured point (world).</summary>
    public Avalonia.Point From { get; private set; }

    /// <summary>Second measured point (world).</summary>
    public Avalonia.Point To { get; private set; }

    /// <summary>Signed distance of the dimension line from the measured points.</summary>
    public double Offset { get; private set; }

    /// <summary>Display settings.</summary>
    public DimensionStyle Style { get; private set; }

    /// <summary>Replaces the label text while keeping the measured distance; null reverts to the formatter.</summary>
    public string? TextOverride { get; private set; }

    /// <summary>Measured distance between the two points.</summary>
    public double Length => Geometry2D.Distance(From, To);

    /// <summary>Drawn label text.</summary>
    public string Label => TextOverride ?? Style.Format.Invoke(Length);

    /// <summary>The dimension line endpoints in world coordinates, after <see cref="Offset"/> is applied.</summary>
    public (Avalonia.Point Start, Avalonia.Point End) DimensionLine
    {
        get
        {
            // Normal is Direction turned by a quarter turn, so a positive Offset shifts the line
            // to one fixed side of From to To, and a negative Offset shifts it to the other.
            var shift = Normal * Offset;
            return (From + shift, To + shift);
        }
    }

    /// <inheritdoc/>
    public override Aabb Bounds
    {
        get
        {
            var (start, end) = DimensionLine;
            // The bounds reach past the dimension line on the away side far enough to hold the
            // label and the extension overshoot, then grow by TickSize in every direction for the
            // ticks.
            var away = Away * (Style.Text.Height + Style.TextGap + Style.ExtensionOvershoot);
            return Aabb.FromPoints([From, To, start, end, start + away, end + away])
                .Inflate(Style.TickSize);
        }
    }

    private Avalonia.Vector Direction
    {
        get
        {
            var delta = Geometry2D.Delta(From, To);
            // When the two points coincide, the direction defaults to the X axis, which avoids
            // dividing by zero.
            return delta.Length < 1e-9 ? new Avalonia.Vector(1, 0) : delta / delta.Length;
        }
    }

    /// <summary>
    /// Normal is Direction rotated a quarter turn: a direction of (1,0) gives a normal of (0,-1).
    /// </summary>
    private Avalonia.Vector Normal => new(Direction.Y, -Direction.X);

    /// <summary>Unit vector from the measured line towards the dimension line (and beyond).</summary>
    private Avalonia.Vector Away => Normal * (Offset < 0 ? -1 : 1);

    /// <summary>Replaces both points and the offset.</summary>
    public void Set(Avalonia.Point from, Avalonia.Point to, double offset)
    {
        From = from;
        To = to;
        Offset = offset;
        NotifyChanged();
    }

    /// <summary>Replaces the label text (pass null to revert to the formatter).</summary>
    public void SetText(string? textOverride)
    {
        TextOverride = textOverride;
        NotifyChanged();
    }

    /// <inheritdoc/>
    public override bool IsWorthDrawing(RenderContext context) =>
        context.IsPrint || context.OnScreen(Math.Max(Length, Style.Text.Height)) >= 2;

    /// <inheritdoc/>
    public override void Render(RenderContext context)
    {
        var paint = context.Stroke(Style.Line);
        var canvas = context.Canvas;
        var (start, end) = DimensionLine;
        var away = Away;

        // Short extension lines to the measured points.
        DrawSegment(canvas, From + away * Style.ExtensionGap, start + away * Style.ExtensionOvershoot, paint);
        DrawSegment(canvas, To + away * Style.ExtensionGap, end + away * Style.ExtensionOvershoot, paint);

        // Dimension line, overshooting each end slightly to frame the ticks.
        DrawSegment(canvas, start - Direction * Style.ExtensionOvershoot, end + Direction * Style.ExtensionOvershoot, paint);

        // Slash ticks at both ends.
        var tick = (Direction + Normal) * (Style.TickSize / Math.Sqrt(2));
        DrawSegment(canvas, start - tick / 2, start + tick / 2, paint);
        DrawSegment(canvas, end - tick / 2, end + tick / 2, paint);

        DrawLabel(context, start, end);
    }

    /// <inheritdoc/>
    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        var (start, end) = DimensionLine;
        DrawSegment(context.Canvas, start, end, context.Stroke(highlight));
    }

    /// <inheritdoc/>
    public override bool HitTest(Avalonia.Point world, double tolerance)
    {
        var (start, end) = DimensionLine;
        // The pick area is widened by the text height and gap so that clicking on the label
        // selects the dimension.
        return Geometry2D.DistanceToSegment(world, start, end) <= tolerance + Style.Text.Height + Style.TextGap;
    }

    /// <inheritdoc/>
    public override IEnumerable<Grip> GetGrips()
    {
        var (start, end) = DimensionLine;
        return
        [
            new Grip(FromGrip, From, GripKind.Vertex),
            new Grip(ToGrip, To, GripKind.Vertex),
            new Grip(LineGrip, Geometry2D.Midpoint(start, end), GripKind.Midpoint),
        ];
    }

    /// <inheritdoc/>
    public override void CollectSnapTargets(SnapTargets targets)
    {
        var (start, end) = DimensionLine;
        targets.AddPoint(start, SnapKind.Endpoint);
        targets.AddPoint(end, SnapKind.Endpoint);
    }

    /// <inheritdoc/>
    public object CaptureState() => (From, To, Offset);

    /// <inheritdoc/>
    public void RestoreState(object state)
    {
        var (from, to, offset) = ((Avalonia.Point, Avalonia.Point, double))state;
        Set(from, to, offset);
    }

    /// <inheritdoc/>
    public void MoveBy(Avalonia.Vector offset) => Set(From + offset, To + offset, Offset);

    /// <inheritdoc/>
    public void MoveGrip(Grip grip, Avalonia.Point position)
    {
        switch (grip.Id)
        {
            case FromGrip:
                Set(position, To, Offset);
                break;
            case ToGrip:
                Set(From, position, Offset);
                break;
            default:
                // For the line grip, the new offset is the signed distance along Normal from From
                // to the pointer, so only the pointer's perpendicular movement counts.
                Set(From, To, Geometry2D.Dot(Geometry2D.Delta(From, position), Normal));
                break;
        }
    }

    /// <summary>Rotation keeping the text readable from below or from the right.</summary>
    public double LabelAngle
    {
        get
        {
            var angle = Geometry2D.Angle(Direction);
            // A direction at 90 degrees or more is turned by half a turn so the text never reads
            // upside down; the 1e-9 margin sends an exactly vertical line to one fixed side.
            if (angle >= Math.PI / 2 - 1e-9)
            {
                return angle - Math.PI;
            }
            if (angle < -Math.PI / 2 - 1e-9)
            {
                return angle + Math.PI;
            }
            return angle;
        }
    }

    private void DrawLabel(RenderContext context, Avalonia.Point start, Avalonia.Point end)
    {
        // On screen, labels smaller than 3 pixels are not drawn.
        if (!context.IsPrint && context.OnScreen(Style.Text.Height) < 3)
        {
            return;
        }

        var font = context.Font(Style.Text);
        var center = Geometry2D.Midpoint(start, end);
        var away = Away;
        var anchor = center + away * Style.TextGap;
        var canvas = context.Canvas;
        canvas.Save();
        canvas.Translate((float)anchor.X, (float)anchor.Y);
        canvas.RotateRadians((float)LabelAngle);

        // Keep the text on the side facing away from the measured points, whichever way it is rotated.
        var textNormal = new Avalonia.Vector(Math.Sin(LabelAngle), -Math.Cos(LabelAngle));
        var vertical = Geometry2D.Dot(away, textNormal) > 0 ? 0f : -font.Metrics.Ascent;
        canvas.DrawText(Label, 0, vertical, SKTextAlign.Center, font, context.TextPaint(Style.Text));
        canvas.Restore();
    }

    private static void DrawSegment(SKCanvas canvas, Avalonia.Point a, Avalonia.Point b, SKPaint paint) =>
        canvas.DrawLine((float)a.X, (float)a.Y, (float)b.X, (float)b.Y, paint);
}
