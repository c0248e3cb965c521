using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Tools {

    /// <summary>Line: two points, then the next line starts where this one ended.</summary>
    public sealed class LineTool : PointSequenceTool {

        /// <summary>A line between two snapped points.</summary>
        public event EventHandler<(Point, Point)>? LinePlaced;

        /// <summary>The command line's wording for this tool.</summary>
        public DrawingPrompts Prompts { get; set; } = new();

        /// <summary>
        /// The second click completes a line at once; Enter is not needed.
        /// </summary>
        protected override int RequiredPoints => 2;

        protected override string PromptFor(int pointsSoFar) => pointsSoFar == 0 ? Prompts.FirstPoint : Prompts.NextPoint;

        protected override void Complete(IReadOnlyList<Point> finished) {
            LinePlaced?.Invoke(this, (finished[0], finished[1]));
            // Runs after the base class has already restarted, so the next segment begins at this
            // end point and the tool keeps chaining until it is finished.
            ContinueFrom(finished[1]);
        }

        /// <summary>
        /// Only the first and the last point are drawn, the anchor and the cursor, because a line
        /// never holds more than one collected point.
        /// </summary>
        protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor)
            => context.Canvas.DrawLine((float)withCursor[0].X, (float)withCursor[0].Y,
                                      (float)withCursor[^1].X, (float)withCursor[^1].Y,
                                      context.Stroke(OverlayPainter.Preview));
    }
}
