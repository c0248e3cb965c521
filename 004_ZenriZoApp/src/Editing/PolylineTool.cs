using Avalonia;
using ForgeCanvas;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;

namespace ZenriZo.App.Editing;

/// <summary>Open polyline: clicks add points; double click or Return finishes.</summary>
public sealed class PolylineTool : PointSequenceTool
{
    /// <summary>
    /// The prompt never changes, so every point asks the same thing.
    /// </summary>
    private string prompt;

    /// <summary>New polyline with its status-line prompt.</summary>
    public PolylineTool(string prompt)
    {
        this.prompt = prompt;
    }

    /// <summary>The finished point sequence, at least two points.</summary>
    public event EventHandler<IReadOnlyList<Point>>? Completed;

    /// <summary>
    /// Zero means no fixed count; the sequence ends only on double click or Return.
    /// </summary>
    protected override int RequiredPoints => 0;

    protected override string PromptFor(int pointsSoFar) => prompt;

    protected override void Complete(IReadOnlyList<Point> finished) =>
        Completed?.Invoke(this, finished);

    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
    {
        var paint = context.Stroke(OverlayPainter.Preview);
        // Starts at one so each segment joins a point to the one before; with a single point
        // nothing is drawn.
        for (var index = 1; index < withCursor.Count; index++)
        {
            context.Canvas.DrawLine(
                (float)withCursor[index - 1].X, (float)withCursor[index - 1].Y,
                (float)withCursor[index].X, (float)withCursor[index].Y, paint);
        }
    }
}
