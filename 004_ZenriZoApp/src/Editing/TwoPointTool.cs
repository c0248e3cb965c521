/*
 * Gathers two clicked corners through the PointSequenceTool base, which reads RequiredPoints,
 * PromptFor and DrawPreview and hands the finished points to Complete, which raises Placed.
 */
using Avalonia;
using ForgeCanvas;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;

namespace ZenriZo.App.Editing;

/// <summary>Rectangular region: two clicks, preview rectangle.</summary>
public sealed class TwoPointTool : PointSequenceTool
{
    private string firstPrompt;
    private string secondPrompt;

    /// <summary>New region with its two prompts.</summary>
    public TwoPointTool(string firstPrompt, string secondPrompt)
    {
        this.firstPrompt = firstPrompt;
        this.secondPrompt = secondPrompt;
    }

    /// <summary>The two entered corners.</summary>
    public event EventHandler<(Point First, Point Second)>? Placed;

    protected override int RequiredPoints => 2;

    /// <summary>
    /// Zero points so far asks for the first corner; any other count asks for the second.
    /// </summary>
    protected override string PromptFor(int pointsSoFar) => pointsSoFar == 0 ? firstPrompt : secondPrompt;

    /// <summary>
    /// Indexing 0 and 1 relies on RequiredPoints being two.
    /// </summary>
    protected override void Complete(IReadOnlyList<Point> finished) =>
        Placed?.Invoke(this, (finished[0], finished[1]));

    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
    {
        // With fewer than two points there is no segment to preview yet.
        if (withCursor.Count < 2) return;
        // The preview joins the first corner to the second point.
        context.Canvas.DrawLine(
            (float)withCursor[0].X, (float)withCursor[0].Y,
            (float)withCursor[1].X, (float)withCursor[1].Y,
            context.Stroke(OverlayPainter.Preview));
    }
}
