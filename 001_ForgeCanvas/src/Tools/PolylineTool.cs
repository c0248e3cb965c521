using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Tools {

    /// <summary>
    /// Polyline. Points go down until Enter or Esc; a click back on the first point closes the shape
    /// rather than leaving a zero length segment on top of it.
    /// </summary>
    public sealed class PolylineTool : PointSequenceTool {

        /// <summary>A polyline's collected points and whether they form a closed ring.</summary>
        public event EventHandler<(IReadOnlyList<Point> Points, bool Closed)>? PolylinePlaced;

        /// <summary>The command line's wording for this tool.</summary>
        public DrawingPrompts Prompts { get; set; } = new();

        /// <summary>
        /// Zero makes the polyline open ended, so only Enter, Escape or a right click complete it,
        /// and only with at least two points, the default MinimumPoints.
        /// </summary>
        protected override int RequiredPoints => 0;

        protected override string PromptFor(int pointsSoFar) => pointsSoFar == 0 ? Prompts.FirstPoint : Prompts.NextPoint;

        protected override void Complete(IReadOnlyList<Point> finished) {

            // Four points are required so that, once the repeat is dropped, at least three
            // distinct vertices remain; with fewer the shape stays open. The tolerance only
            // matches a snapped click back onto the first point.
            bool closed = finished.Count >= 4
                       && Geometry2D.Distance(finished[0], finished[^1]) < 1e-9;
            //Drop the closing repeat; the tool reports it as closed instead.
            PolylinePlaced?.Invoke(this, (closed ? finished.Take(finished.Count - 1).ToArray() : finished, closed));
        }

        protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor) {

            var paint = context.Stroke(OverlayPainter.Preview);
            // The last pair joins the final collected point to the cursor, which is the rubber
            // band segment.
            for (int i = 1; i < withCursor.Count; i++)
                context.Canvas.DrawLine((float)withCursor[i - 1].X, (float)withCursor[i - 1].Y,
                                        (float)withCursor[i].X, (float)withCursor[i].Y, paint);
        }
    }
}
