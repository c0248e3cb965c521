using Avalonia;
using ForgeCanvas;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;

namespace ZenriZo.App.Editing;

/// <summary>Two clicks per segment; after each segment the next begins at the previous end.</summary>
public sealed class WallTool : PointSequenceTool
{
    private DrawingPrompts prompts;

    /// <summary>New tool with the given prompts and a default preview thickness.</summary>
    public WallTool(DrawingPrompts prompts)
    {
        this.prompts = prompts;
        // Default preview width of 100 world millimetres until the caller sets one.
        PreviewThickness = 100;
    }

    /// <summary>A segment was entered. Endpoints in world millimetres.</summary>
    public event EventHandler<(Point Start, Point End)>? WallPlaced;

    /// <summary>Wall thickness in world millimetres, used only for the preview.</summary>
    public double PreviewThickness { get; set; }

    protected override int RequiredPoints => 2;

    protected override string PromptFor(int pointsSoFar) =>
        pointsSoFar == 0 ? prompts.FirstPoint : prompts.NextPoint;

    protected override void Complete(IReadOnlyList<Point> finished)
    {
        WallPlaced?.Invoke(this, (finished[0], finished[1]));
        // Restarts the sequence at the segment end, so walls chain until the tool is ended.
        ContinueFrom(finished[1]);
    }

    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
    {
        var start = withCursor[0];
        var end = withCursor[^1];
        var axis = new Vector(end.X - start.X, end.Y - start.Y);
        // A zero-length axis has no direction and would divide by zero below.
        if (axis.Length < 1e-6) return;
        // Perpendicular to the axis, scaled to half the thickness; an axis of (300, 0) with
        // thickness 100 gives (0, -50).
        var normal = new Vector(axis.Y, -axis.X) / axis.Length * (PreviewThickness / 2);

        var paint = context.Stroke(OverlayPainter.Preview);
        // The four corners lie half a thickness either side of each endpoint and are drawn in
        // order round the outline.
        var startLeft = start + normal;
        var endLeft = end + normal;
        var endRight = end - normal;
        var startRight = start - normal;
        context.Canvas.DrawLine((float)startLeft.X, (float)startLeft.Y, (float)endLeft.X, (float)endLeft.Y, paint);
        context.Canvas.DrawLine((float)endLeft.X, (float)endLeft.Y, (float)endRight.X, (float)endRight.Y, paint);
        context.Canvas.DrawLine((float)endRight.X, (float)endRight.Y, (float)startRight.X, (float)startRight.Y, paint);
        context.Canvas.DrawLine((float)startRight.X, (float)startRight.Y, (float)startLeft.X, (float)startLeft.Y, paint);
    }
}
