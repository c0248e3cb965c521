/*
 * Draws a text string at an anchor point, rotated by Rotation radians about that anchor. Measure
 * builds a local box from the font metrics and the anchor choices, then world bounds from its
 * rotated corners, and runs on construction and before each change notification, so box and bounds
 * match the current text and style. Render and the highlight translate and rotate the canvas and
 * then draw in local coordinates, while HitTest turns the point back into those coordinates.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Scene;

/// <summary>Real text. The draw anchor is anchor point plus chosen horizontal and vertical edge anchors.</summary>
public sealed class TextItem : CanvasItem, IEditableItem
{
    /// <summary>
    /// On screen, text smaller than this many pixels tall is skipped, but printing always draws it.
    /// </summary>
    private const double SmallestReadablePixels = 3;
    private LocalBox local;
    private Aabb bounds;

    public TextItem(
        Point anchor,
        string text,
        TextStyle style,
        HorizontalAnchor horizontal = HorizontalAnchor.Left,
        VerticalAnchor vertical = VerticalAnchor.Baseline,
        double rotation = 0)
    {
        Anchor = anchor;
        Text = text;
        Style = style;
        Horizontal = horizontal;
        Vertical = vertical;
        Rotation = rotation;
        Measure();
    }

    public Point Anchor { get; private set; }
    public string Text { get; private set; }
    public TextStyle Style { get; private set; }
    public HorizontalAnchor Horizontal { get; }
    public VerticalAnchor Vertical { get; }
    public double Rotation { get; private set; }
    public override Aabb Bounds => bounds;

    public void Set(Point anchor, string text, double rotation)
    {
        Anchor = anchor;
        Text = text;
        Rotation = rotation;
        Measure();
        NotifyChanged();
    }

    public void Set(Point anchor, string text) => Set(anchor, text, Rotation);

    public void SetStyle(TextStyle style)
    {
        Style = style;
        Measure();
        NotifyChanged();
    }

    public override bool IsWorthDrawing(RenderContext context)
        => context.IsPrint || context.OnScreen(Style.Height) >= SmallestReadablePixels;

    public override void Render(RenderContext context)
    {
        var canvas = context.Canvas;
        // Save and Restore keep the translate and rotate from affecting later drawing.
        canvas.Save();
        canvas.Translate((float)Anchor.X, (float)Anchor.Y);
        canvas.RotateRadians((float)Rotation);
        // Left alignment is used because local.Left already holds the horizontal anchor offset.
        canvas.DrawText(
            Text,
            (float)local.Left,
            (float)local.BaselineY,
            SKTextAlign.Left,
            context.Font(Style),
            context.TextPaint(Style));
        canvas.Restore();
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
    {
        var canvas = context.Canvas;
        canvas.Save();
        canvas.Translate((float)Anchor.X, (float)Anchor.Y);
        canvas.RotateRadians((float)Rotation);
        canvas.DrawRect((float)local.Left, (float)local.Top, (float)(local.Right - local.Left), (float)(local.Bottom - local.Top),
            context.Stroke(highlight));
        canvas.Restore();
    }

    /// <summary>
    /// The single grip is the anchor; MoveGrip ignores the grip id and moves the anchor to the
    /// dragged point.
    /// </summary>
    public override IEnumerable<Grip> GetGrips() => [new Grip(0, Anchor, GripKind.Center)];

    public override void CollectSnapTargets(SnapTargets targets) => targets.AddPoint(Anchor, SnapKind.Endpoint);

    public object CaptureState() => (Anchor, Text, Rotation);

    public void RestoreState(object state)
    {
        var (anchor, text, rotation) = ((Point, string, double))state;
        Set(anchor, text, rotation);
    }

    public void MoveBy(Vector offset) => Set(Anchor + offset, Text, Rotation);

    public void MoveGrip(Grip grip, Point position) => Set(position, Text, Rotation);

    public override bool HitTest(Point world, double tolerance)
    {
        var delta = Geometry2D.Delta(Anchor, world);
        // Rotating by -Rotation undoes ToWorld's rotation, so the point is compared with the
        // unrotated local box, widened by tolerance on every side.
        double cos = Math.Cos(-Rotation), sin = Math.Sin(-Rotation);
        double x = delta.X * cos - delta.Y * sin;
        double y = delta.X * sin + delta.Y * cos;
        return x >= local.Left - tolerance && x <= local.Right + tolerance &&
               y >= local.Top - tolerance && y <= local.Bottom + tolerance;
    }

    private void Measure()
    {
        using var font = RenderContext.CreateFont(Style);
        float width = font.MeasureText(Text);
        var metrics = font.Metrics;
        // SkiaSharp reports ascent as negative (above the baseline) and descent as positive, so
        // with ascent -8, descent 2 and Top anchoring the baseline sits at 8 and the box spans 0
        // to 10; Middle puts the baseline at 3 and the box from -5 to 5.
        double ascent = metrics.Ascent, descent = metrics.Descent;
        double left = Horizontal switch
        {
            HorizontalAnchor.Center => -width / 2,
            HorizontalAnchor.Right => -width,
            _ => 0
        };
        double baseline = Vertical switch
        {
            VerticalAnchor.Top => -ascent,
            VerticalAnchor.Middle => -(ascent + descent) / 2,
            VerticalAnchor.Bottom => -descent,
            _ => 0
        };
        local = new LocalBox(left, left + width, baseline + ascent, baseline + descent, baseline);
        // The four corners are rotated into world space and boxed, so rotated text gets an
        // enclosing axis-aligned box.
        bounds = Aabb.FromPoints(new[] { ToWorld(local.Left, local.Top), ToWorld(local.Right, local.Top),
            ToWorld(local.Right, local.Bottom), ToWorld(local.Left, local.Bottom) });
    }

    /// <summary>
    /// Rotation comes first and then translation by the anchor, the same order Render applies to
    /// the canvas.
    /// </summary>
    private Point ToWorld(double x, double y)
    {
        double cos = Math.Cos(Rotation), sin = Math.Sin(Rotation);
        return new Point(Anchor.X + x * cos - y * sin, Anchor.Y + x * sin + y * cos);
    }

    private readonly record struct LocalBox(double Left, double Right, double Top, double Bottom, double BaselineY);
}
