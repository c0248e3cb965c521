using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Tools {

    /// <summary>
    /// Rectangle from two corners.
    /// </summary>
    public sealed class RectangleTool : PointSequenceTool {

        /// <summary>An axis aligned rectangle spanning the two collected corners.</summary>
        public event EventHandler<Aabb>? RectanglePlaced;

        /// <summary>The command line's wording for this tool.</summary>
        public DrawingPrompts Prompts { get; set; } = new();

        /// <summary>
        /// Two corners; the second click completes the rectangle.
        /// </summary>
        protected override int RequiredPoints => 2;

        protected override string PromptFor(int pointsSoFar) => pointsSoFar == 0 ? Prompts.FirstPoint : Prompts.OppositeCorner;

        /// <summary>
        /// FromPoints accepts the corners in any order, so dragging in any direction gives the same
        /// rectangle.
        /// </summary>
        protected override void Complete(IReadOnlyList<Point> finished)
            => RectanglePlaced?.Invoke(this, Aabb.FromPoints(finished[0], finished[1]));

        protected override void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor) {

            // The preview uses the first point and the cursor, the same two corners that Complete
            // would use.
            var frame = Aabb.FromPoints(withCursor[0], withCursor[^1]);
            context.Canvas.DrawRect(SceneRenderer.ToSkRect(frame), context.Stroke(OverlayPainter.Preview));
        }
    }
}
