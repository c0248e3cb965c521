using Avalonia;
using Avalonia.Input;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Viewing;
using SkiaSharp;

namespace ForgeCanvas.Tools {

    /// <summary>
    /// What drawing tools share: collect one or more snapped world points, preview what the next click
    /// would create, then report it. Centred once so polyline, line and rectangle behave the same way,
    /// which is what makes the prompt line instructive rather than different habits to learn.
    /// 
    /// Snapping is applied to every point, so a second point can be held horizontal or vertical against
    /// the first, which is how straight walls come out straight.
    /// </summary>
    public abstract class PointSequenceTool : ICanvasTool {
        /// <summary>
        /// World points collected so far for the shape being built; cleared on every restart,
        /// finish and deactivation.
        /// </summary>
        private readonly List<Point> points = new();
        private SnapResult cursor;
        protected ICanvasToolHost? Host { get; private set; }
        protected IReadOnlyList<Point> Points => points;
        protected Point Cursor => cursor.Point;

        /// <summary>
        /// How many points complete the shape (2 for a line or rectangle). Returning 0 means the shape
        /// is open ended and must be finished with Enter or Esc instead.
        /// </summary>
        protected abstract int RequiredPoints { get; }

        /// <summary>
        /// The command line's instruction while waiting for point number <paramref name="pointsSoFar"/>.
        /// Letting each tool word each point is what lets a rectangle ask for its opposite corner rather
        /// than a next point.
        /// </summary>
        protected abstract string PromptFor(int pointsSoFar);

        /// <summary>Report a finished shape built from <paramref name="finished"/>.</summary>
        protected abstract void Complete(IReadOnlyList<Point> finished);

        /// <summary>
        /// Open ended shapes still need two points, so a single click never produces a shape.
        /// </summary>
        protected virtual int MinimumPoints => Math.Max(RequiredPoints, 2);

        /// <summary>These tools take typed coordinates from the command line.</summary>
        public bool AcceptsTypedInput => true;

        // ----- the tool contract -------------------------------------------------------------

        /// <summary>Posts the opening step to the command line and readies the point buffer to receive clicks.</summary>
        public virtual void Activate(ICanvasToolHost host) {
            Host = host;
            Restart();
        }

        /// <summary>Clears any partially drawn point buffer so no half-built shape survives the switch.</summary>
        public virtual void Deactivate() {
            points.Clear();
            Host = null;
        }

        public void PointerPressed(ToolPointer pointer) {

            if (Host == null) return;
            // A right click acts like Enter: it finishes an open ended shape or cancels a partial
            // one.
            if (pointer.Button == MouseButton.Right) { Finish(); return; }
            if (pointer.Button != MouseButton.Left) return;

            // The cursor is snapped again at the click so the point placed matches the snapped
            // position, even if no move event preceded the press.
            UpdateCursor(pointer.World);
            AddPoint(cursor.Point);
        }

        public void PointerMoved(ToolPointer pointer) {

            if (Host == null) return;
            UpdateCursor(pointer.World);
            // Only the overlay is invalidated; the scene content is unchanged by a pointer move.
            Host.InvalidateOverlay();   // only while a tool is active; idle moves cost nothing
        }
        public void PointerReleased(ToolPointer pointer) { /* segments are click to click */ }

        /// <inheritdoc />
        /// <remarks>
        /// <para>Backspace removes the most recent point, so a misplaced vertex is fixed without
        /// cancelling the whole shape. Enter and Escape both finish an open ended shape, since most
        /// operators reach for Escape out of habit, and there is nothing else for it to do here.</para>
        /// </remarks>
        public bool KeyDown(Key key, KeyModifiers modifiers) {
            switch (key) {
                case Key.Escape or Key.Enter: Finish(); return true;
                // With nothing placed, Backspace is not handled and the key returns false so the
                // host can use it.
                case Key.Back when points.Count > 0:
                    points.RemoveAt(points.Count - 1);
                    RefreshPrompt();
                    Host?.InvalidateOverlay();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Commit a point from the command line. A relative value needs a base point, so with none
        /// placed yet the tool says that rather than guessing.
        /// </summary>
        public void TypedInputCommitted(string text) {

            // The last placed point, if any, serves as the base for relative input.
            var basePoint = points.Count > 0 ? (Point?)points[^1] : null;

            if (CoordinateInput.TryParse(text, basePoint, cursor.Point, out var typedPoint)) {
                AddPoint(typedPoint);
                return;
            }

            if (Host is not null) {
                // With no base point, input that only a base could resolve gets the base point
                // message; anything else is reported as unreadable. In both cases the current step
                // prompt is appended.
                bool needsBase = basePoint is null && CoordinateInput.NeedsBasePoint(text);
                Host.Prompt = (needsBase ? MissingBasePointMessage : InvalidInputMessage(text))
                            + " " + PromptFor(points.Count);
            }
        }

        /// <summary>
        /// Names the wording for the two command line failure cases, so a tool can phrase them in its
        /// own terms.
        /// </summary>
        public Func<string, string> InvalidInputMessage { get; set; } = text => $"Cannot read \"{text}\".";

        /// <summary>
        /// Shown when a relative coordinate is typed before any point has been placed.
        /// </summary>
        public string MissingBasePointMessage { get; set; } = "Pick the first point, then type a length.";

        // ----- shape collection --------------------------------------------------------------

        private void AddPoint(Point point) {
            points.Add(point);
            // A fixed count shape completes the moment its last point arrives; an open ended shape
            // (RequiredPoints 0) never completes here.
            if (RequiredPoints > 0 && points.Count == RequiredPoints) {
                // Restart before Complete: a shape that continues from its last point (LineTool) or
                // sets its own prompt would otherwise be undone by the reset.
                var finished = points.ToArray();
                // The points are copied first, so Restart's clear cannot empty the list that
                // Complete receives.
                Restart();
                Complete(finished);
            } else {
                RefreshPrompt();
                Host?.InvalidateOverlay();
            }
        }

        /// <summary>
        /// Complete an open ended shape with the points placed so far. A shape needs its minimum before
        /// it can be closed off, so pressing Enter or Escape on a half finished one just cancels it.
        /// </summary>
        private void Finish() {
            // A partial shape is discarded without calling Complete, so Enter, Escape or a right
            // click on it just cancels.
            if (RequiredPoints == 0 && points.Count >= MinimumPoints) {
                var finished = points.ToArray();
                Restart();
                Complete(finished);
            }
            else
                Restart();
        }

        private void UpdateCursor(Point world) {
            if (Host == null) return;
            // The last placed point anchors the snap, which is what lets the next point lock
            // horizontal or vertical against it.
            Point? anchor = points.Count > 0 ? points[^1] : null;
            cursor = Host.Snapping.Snap(world, Host.Viewport.Scale, Host.Scene, anchor);
        }

        protected void Restart() {
            points.Clear();
            RefreshPrompt();
            Host?.InvalidateOverlay();
        }

        /// <summary>
        /// Start collecting again from <paramref name="start"/>, keeping the tool active. Used by chained
        /// shapes: the next one starts where the last one ended, so it immediately has an anchor and
        /// drags from that point onward.
        /// </summary>
        protected void ContinueFrom(Point start) {
            // Unlike Restart, this does not invalidate the overlay; the next pointer move redraws
            // it.
            points.Clear();
            points.Add(start);
            RefreshPrompt();
        }

        /// <inheritdoc />
        /// <remarks>Draws the partial shape plus a snapped preview from the last collected point to the cursor, ahead of the snap marker.</remarks>
        public void DrawOverlay(SKCanvas canvas, Viewport viewport) {
            if (Host == null) return;

            // With no points placed only the snap marker is drawn, because there is nothing yet to
            // preview.
            if (points.Count > 0)
                OverlayPainter.InWorld(canvas, viewport, cx => DrawPreview(cx, points.Concat(new[] { cursor.Point }).ToArray()));
            OverlayPainter.DrawSnapMarker(canvas, viewport, cursor);
        }

        /// <summary>
        /// Publish this tool's current step to the host's prompt.
        /// </summary>
        public void RefreshPrompt() { if (Host != null) Host.Prompt = PromptFor(points.Count); }

        /// <summary>Draws the collected points joined up so far plus a preview from the last one to the cursor.</summary>
        /// <param name="context">The world <see cref="RenderContext"/> the tool draws into.</param>
        /// <param name="withCursor">Every collected point followed by the snapped position currently under the cursor.</param>
        protected abstract void DrawPreview(RenderContext context, IReadOnlyList<Point> withCursor);
    }
}
