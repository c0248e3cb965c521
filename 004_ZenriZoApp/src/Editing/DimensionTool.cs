using Avalonia;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;

namespace ZenriZo.App.Editing;

/// <summary>
/// Тексты пошаговых подсказок для трёх точек: первой, второй и
/// размещения линии; переводятся вызывающим, так что инструмент
/// остаётся без языковых зависимостей.
/// </summary>
public sealed record DimensionPrompts(string FirstPoint, string SecondPoint, string Placement);

/// <summary>
/// Указание размера: две точки на измеряемом, затем точка
/// размещения линии, которая вычерчивается, пока движется указатель.
/// </summary>
public sealed class DimensionTool : PointSequenceTool
{
    private readonly DimensionPrompts prompts;
    private readonly Func<DimensionStyle> style;

    public DimensionTool(DimensionPrompts prompts, Func<DimensionStyle> style)
    {
        this.prompts = prompts;
        this.style = style;
    }

    /// <summary>
    /// Мировые точки и знаковое смещение линии размера от отрезка.
    /// </summary>
    public event EventHandler<(Point From, Point To, double Offset)>? DimensionPlaced;

    protected override int RequiredPoints => 3;

    protected override string PromptFor(int pointsSoFar) => pointsSoFar switch
    {
        0 => prompts.FirstPoint,
        1 => prompts.SecondPoint,
        _ => prompts.Placement,
    };

    protected override void Complete(IReadOnlyList<Point> finished) =>
        DimensionPlaced?.Invoke(this, (finished[0], finished[1], OffsetOf(finished[0], finished[1], finished[2])));

    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
    {
        // With two points (the first plus the cursor), only the measured segment is previewed.
        // After that, the full dimension follows the cursor as the placement point.
        if (withCursor.Count == 2)
            context.Canvas.DrawLine((float)withCursor[0].X, (float)withCursor[0].Y,
                (float)withCursor[1].X, (float)withCursor[1].Y,
                context.Stroke(OverlayPainter.Preview));
        else
            new DimensionItem(withCursor[0], withCursor[1],
                    OffsetOf(withCursor[0], withCursor[1], withCursor[2]), style())
                .Render(context);
    }

    /// <summary>
    /// Знаковое смещение <paramref name="placement"/> от отрезка
    /// <paramref name="from"/> — <paramref name="to"/> по его нормали.
    /// Ноль для вырожденного отрезка.
    /// </summary>
    public static double OffsetOf(Point from, Point to, Point placement)
    {
        var along = new Vector(to.X - from.X, to.Y - from.Y);
        // A segment shorter than 1e-9 has no usable normal, so the offset is 0 instead of a
        // division by near zero.
        if (along.Length < 1e-9)
            return 0;
        // The right-hand unit normal (y, −x). The offset is positive on that side of from→to and
        // negative on the other, so swapping the points flips the sign.
        var normal = new Vector(along.Y, -along.X) / along.Length;
        return (placement.X - from.X) * normal.X + (placement.Y - from.Y) * normal.Y;
    }
}
