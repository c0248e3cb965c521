using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Input;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;
using SkiaSharp;

namespace ZenriZo.App.Editing;

/// <summary>
/// Places a single point. One left click reports the world point it landed on through
/// <see cref="Placed"/>; what is placed there is up to the caller.
/// </summary>
public sealed class PlacePointTool : PointSequenceTool
{
    /// <summary>
    /// Draws the hover preview at the cursor point.
    /// </summary>
    public Action<RenderContext, Point>? Preview { get; set; }

    private readonly Func<string> prompt;

    public PlacePointTool(Func<string> prompt) => this.prompt = prompt;

    /// <summary>
    /// A fixed prompt is wrapped so both constructors share one lookup.
    /// </summary>
    public PlacePointTool(string prompt)
        : this(() => prompt)
    {
    }

    /// <summary>Fires on the left click with the world point it landed on.</summary>
    public event EventHandler<Point>? Placed;

    /// <summary>
    /// One point is enough, so the first click completes the tool.
    /// </summary>
    protected override int RequiredPoints => 1;

    /// <summary>
    /// The same prompt shows at every step.
    /// </summary>
    protected override string PromptFor(int pointsSoFar) => prompt();

    protected override void Complete(IReadOnlyList<Point> finished)
        => Placed?.Invoke(this, finished[0]);

    protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
        => Preview?.Invoke(context, withCursor[^1]);

    /// <summary>
    /// The preview ghost for a point: a ring of the given radius.
    /// </summary>
    public static void DrawPointGhost(RenderContext context, Point at, double radius)
    {
        // Disposing releases the native path after drawing.
        using var ring = new SKPath();
        ring.AddCircle((float)at.X, (float)at.Y, (float)radius);
        context.Canvas.DrawPath(ring, context.Stroke(OverlayPainter.Preview));
    }
}
