using Avalonia;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;

namespace ZenriZo.App.Editing;

/// <summary>
/// Asks for one point and reports it. Placement tools that write no geometry -
/// a label, and anything else that is a fact rather than a shape - all take
/// exactly this, and none of them has anything to draw while choosing.
/// </summary>
public sealed class PlacePointTool : PointSequenceTool
{
    private readonly Func<string> prompt;

    public PlacePointTool(Func<string> prompt)
    {
        this.prompt = prompt;
    }

    /// <summary>
    /// A fixed prompt is wrapped so both constructors share the per-step lookup.
    /// </summary>
    public PlacePointTool(string prompt)
        : this(() => prompt)
    {
    }

    /// <summary>The place chosen, in world metres.</summary>
    public event EventHandler<Point>? Placed;

    protected override int RequiredPoints => 1;

    /// <summary>
    /// The prompt is asked for on each step, so it can change while the tool stays active.
    /// </summary>
    protected override string PromptFor(int pointsSoFar) => prompt();

    /// <summary>
    /// One point is required, so the list holds exactly the chosen point.
    /// </summary>
    protected override void Complete(IReadOnlyList<Point> finished) => Placed?.Invoke(this, finished[0]);

    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
    {
    }
}
