using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// One floor-level mark on the plan — a circle with a cross at the mark point and, beside it on a
/// leader line, the floor level and the ceiling height. The floor shows signed and zero — "±0" at
/// the level datum, an empty <c>FloorLevel</c> as an em dash. The mark stays selectable and movable
/// by its grip. Rendering-only: built fresh each frame, never persisted.
/// </summary>
public sealed class HeightMarkItem : CanvasItem
{
    private static readonly SKColor Ink = new(0x00, 0x6B, 0x5E);

    /// <summary>
    /// Grip slot of the move grip at the mark point; the drag translates the whole mark.
    /// </summary>
    public const int MoveGrip = 0;

    /// <summary>The symbol circle's radius, drawing-scale aware.</summary>
    private readonly double radius;

    /// <summary>The level text height, drawing-scale aware.</summary>
    private readonly double textSize;

    private readonly Aabb bounds;

    public HeightMarkItem(HeightMark mark, int drawingScale)
    {
        Mark = mark;
        Tag = mark.Id;
        // Both sizes grow with the scale; at scale 50 the radius is 75 and the text height 125 in
        // world units.
        radius = 1.5 * drawingScale;
        textSize = 2.5 * drawingScale;
        var box = Aabb.FromPoint(Center).Inflate(radius);
        // The box reaches past the circle to cover the leader and both text lines; 14 × scale is a
        // set allowance for the text width, and the text is never measured here.
        box = box.Include(new Point(Center.X + radius + 14 * drawingScale, Center.Y - textSize * 1.4));
        // 1.4 × text height above and below the mark point leaves room for the floor line over the
        // leader and the ceiling line under it.
        bounds = box.Include(new Point(Center.X, Center.Y + textSize * 1.4));
    }

    /// <inheritdoc />
    public override Aabb Bounds => bounds;

    /// <summary>The domain mark; its <b>Id</b> selects the Properties panel.</summary>
    public HeightMark Mark { get; }

    /// <summary>The mark point in world coordinates.</summary>
    public Point Center => new((double)Mark.Position.X, (double)Mark.Position.Y);

    /// <summary>
    /// The floor-level text beside the mark: an em dash when unset, "±0" at zero, otherwise the
    /// signed level in millimetres.
    /// </summary>
    public static string FloorText(Length? level) =>
        level is not { } floor ? "—" :
        floor.Millimetres == 0 ? "±0" :
        (floor.IsPositive ? "+" : "") + floor.Format(LengthUnit.Millimetre);

    /// <summary><see cref="FloorText"/>'s twin for the ceiling height.</summary>
    public static string CeilingText(Length? height) =>
        "h " + (height is { } ceiling ? ceiling.Format(LengthUnit.Millimetre) : "—");

    /// <inheritdoc />
    public override void Render(RenderContext context)
    {
        var ink = context.Stroke(new StrokeStyle(Ink, LineWeight.PaperMillimetres(0.25)));
        var cx = (float)Center.X;
        var cy = (float)Center.Y;
        var r = (float)radius;
        // A white fill keeps the linework beneath from running through the symbol.
        context.Canvas.DrawCircle(cx, cy, r, context.Fill(new FillStyle(SKColors.White)));
        context.Canvas.DrawCircle(cx, cy, r, ink);
        context.Canvas.DrawLine(cx - r, cy, cx + r, cy, ink);
        context.Canvas.DrawLine(cx, cy - r, cx, cy + r, ink);
        var text = new TextStyle(Ink, textSize);
        var font = context.Font(text);
        var paint = context.TextPaint(text);
        var rightMost = cx + r;
        var floor = FloorText(Mark.FloorLevel);
        var ceiling = CeilingText(Mark.CeilingHeight);
        // The leader is as long as the wider of the two texts plus half a text height, so it
        // underlines both of them.
        var end = rightMost + (float)(0.5 * textSize) + Math.Max(font.MeasureText(floor), font.MeasureText(ceiling));
        context.Canvas.DrawLine(rightMost, cy, end, cy, ink);
        var left = rightMost + (float)(0.3 * textSize);
        // The floor text sits on a baseline just above the leader.
        context.Canvas.DrawText(floor, left, cy - (float)(0.3 * textSize), SKTextAlign.Left, font, paint);
        // Ascent is negative, so subtracting it drops the ceiling text's cap line to just under
        // the leader.
        context.Canvas.DrawText(ceiling, left, cy + (float)(0.3 * textSize) - font.Metrics.Ascent, SKTextAlign.Left, font, paint);
    }

    /// <inheritdoc />
    public override void DrawHighlight(RenderContext context, StrokeStyle highlight) =>
        context.Canvas.DrawCircle((float)Center.X, (float)Center.Y, (float)radius, context.Stroke(highlight));

    /// <inheritdoc />
    public override bool HitTest(Point world, double tolerance) =>
        Geometry2D.Distance(world, Center) <= radius + tolerance;

    /// <inheritdoc />
    public override IEnumerable<Grip> GetGrips() => [new(MoveGrip, Center, GripKind.Endpoint)];

    /// <inheritdoc />
    public override void CollectSnapTargets(SnapTargets targets) =>
        targets.AddPoint(Center, SnapKind.Node);
}
