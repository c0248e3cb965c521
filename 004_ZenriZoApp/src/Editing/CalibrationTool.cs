/*
 * Collects two clicked world points through the PointSequenceTool base and raises Measured with
 * both ends. While points are being picked, the preview draws a line from the first point to the
 * last entry.
 */
using Avalonia;
using Avalonia.Media;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;

namespace ZenriZo.App.Editing;

/// <summary>
/// Известная длина: две точки на подложке, расстояние между
/// которыми пользователь уже знает.
/// </summary>
public sealed class CalibrationTool : PointSequenceTool
{
    private readonly string firstPrompt, secondPrompt;

    public CalibrationTool(string firstPrompt, string secondPrompt)
    {
        this.firstPrompt = firstPrompt;
        this.secondPrompt = secondPrompt;
    }

    /// <summary>Мировые точки обоих концов.</summary>
    public event EventHandler<(Point Start, Point End)>? Measured;

    protected override int RequiredPoints => 2;

    /// <summary>
    /// Returns the first prompt while no point is placed; any other count gets the second prompt.
    /// </summary>
    protected override string PromptFor(int pointsSoFar) =>
        pointsSoFar == 0 ? firstPrompt : secondPrompt;

    protected override void Complete(IReadOnlyList<Point> finished) =>
        Measured?.Invoke(this, (finished[0], finished[1]));

    /// <summary>
    /// withCursor[^1] is the last entry, so with only two entries this is simply the second one.
    /// </summary>
    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor) =>
        context.Canvas.DrawLine((float)withCursor[0].X, (float)withCursor[0].Y,
            (float)withCursor[^1].X, (float)withCursor[^1].Y,
            context.Stroke(OverlayPainter.Preview));
}
