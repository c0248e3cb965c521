using Avalonia;
using ForgeCanvas.Geometry;

namespace ForgeCanvas.Viewing {

    /// <summary>
    /// The camera over the drawing: where world space sits on the screen. One uniform scale plus an
    /// offset, so panning and zooming together are a single matrix and the same code path draws,
    /// hit-tests and inverts. There is no separate "zoom factor" and "pan position" to fall out of
    /// sync. 
    /// UI-free: Avalonia supplies the <see cref="Vector"/>/<see cref="Point"/>/<see cref="Size"/> value
    /// types only, so the whole camera can be driven with no window.
    /// </summary>
    public sealed class Viewport {

        /// <summary>
        /// The least the viewport may zoom out to, in pixels per world unit. A drawing could need far
        /// less than 1, so this is a numeric safety floor rather than a design limit (and it is what
        /// keeps the scale off zero).
        /// </summary>
        public double MinScale { get; set; } = 1e-4;
        /// <summary>
        /// The upper clamp on Scale, in pixels per world unit; Set, ZoomAt and Fit all clamp into
        /// MinScale..MaxScale, so a factor that would overshoot lands exactly here.
        /// </summary>
        public double MaxScale { get; set; } = 1000;

        /// <summary>
        /// Starts at 1 with a zero offset, so until the camera moves world and screen coordinates
        /// coincide.
        /// </summary>
        double scale = 1;
        Vector offset;

        /// <summary>
        /// Fires when the camera or the screen size changes, i.e. whenever a redraw is needed.
        /// </summary>
        public event EventHandler? Changed;

        // ----- state -------------------------------------------------------------------------

        /// <summary>
        /// Pixels per world unit. 1 means 1 world unit is 1 device independent pixel.
        /// </summary>
        public double Scale => scale;

        /// <summary>
        /// Screen position of world (0, 0).
        /// </summary>
        public Vector Offset => offset;

        private Size screenSize;

        /// <summary>
        /// Size of the drawing area in device independent pixels. Changed by the host as it resizes.
        /// </summary>
        public Size ScreenSize {
            get => screenSize;
            set {
                // Assigning the same size again raises no Changed event, so a host can push its
                // bounds on every layout pass without forcing a redraw.
                if (screenSize == value) return;
                screenSize = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The world to screen matrix, for anything that wants the transform itself.
        /// </summary>
        public Matrix WorldToScreen
            => new Matrix(scale, 0, 0, scale, offset.X, offset.Y);

        /// <summary>
        /// The world rectangle currently visible on screen.
        /// </summary>
        public Aabb VisibleWorld
            => Aabb.FromPoints(ToWorld(new Point(0, 0)), ToWorld(new Point(screenSize.Width, screenSize.Height)));

        // ----- transforms --------------------------------------------------------------------

        public Point ToScreen(Point world) => new Point(world.X * scale + offset.X, world.Y * scale + offset.Y);

        /// <summary>
        /// How many world units a distance of <paramref name="pixels"/> on screen covers. Hit
        /// tolerances are measured on screen but compared against world geometry, so they must be
        /// converted, un scaled, through here.
        /// </summary>
        public double PixelsToWorld(double pixels) => pixels / scale;

        /// <summary>
        /// Exact inverse of ToScreen; division is well defined because Set never lets the scale
        /// fall below MinScale.
        /// </summary>
        public Point ToWorld(Point screen) => new Point((screen.X - offset.X) / scale, (screen.Y - offset.Y) / scale);

        // ----- camera moves ------------------------------------------------------------------

        /// <summary>
        /// Set the camera exactly. The scale is clamped into range, so a scale outside it silently
        /// lands on the nearest limit; <see cref="Offset"/> is taken as given.
        /// </summary>
        public void Set(double newScale, Vector newOffset) {
            // A scale outside the range is pulled to the nearest limit here; when the clamped
            // values match the current camera nothing fires, so repeated zooms at a limit cost no
            // redraw.
            newScale = Math.Clamp(newScale, MinScale, MaxScale);
            if (newScale == scale && newOffset == offset) return;
            scale = newScale;
            offset = newOffset;
            OnChanged();
        }

        /// <summary>
        /// Pan by a delta already in screen pixels.
        /// </summary>
        public void PanBy(Vector screenDelta)
            => Set(scale, offset + screenDelta);

        /// <summary>
        /// Zoom about a point on screen. The world point under the cursor stays put, which is what
        /// makes wheel zoom feel anchored rather than drifty.
        /// </summary>
        public void ZoomAt(Point screenAnchor, double factor) {
            // The world point must be read with the old scale and offset, before anything changes,
            // or the anchor would be computed from the new camera.
            var worldBefore = ToWorld(screenAnchor);
            // Clamped here as well as in Set so the offset is solved with the scale that will
            // actually apply; otherwise zooming at a limit would drift the anchor. Example: scale
            // 2, factor 1.25 gives 2.5; anchor (100, 0) over world 40 gives offset 100 - 40 * 2.5
            // = 0.
            double newScale = Math.Clamp(scale * factor, MinScale, MaxScale);
            // Solving screen = world * scale + offset for offset, holding the anchor still.
            Set(newScale, new Vector(
                screenAnchor.X - worldBefore.X * newScale,
                screenAnchor.Y - worldBefore.Y * newScale));
        }

        /// <summary>
        /// Frame a world rectangle with a margin. Used for zoom extents.
        /// </summary>
        public void Fit(Aabb world, double marginPixels = 20) {
            // An empty rectangle, or a screen no wider or taller than both margins together,
            // leaves the camera unchanged, since no positive drawing area would remain.
            if (world.IsEmpty || screenSize.Width <= 2 * marginPixels || screenSize.Height <= 2 * marginPixels) return;

            double availableWidth = screenSize.Width - 2 * marginPixels;
            double availableHeight = screenSize.Height - 2 * marginPixels;

            // The tightest of the two ratios, so the whole rectangle fits rather than just one axis.
            // A rectangle that collapses to a point along an axis gives zero there, so we ignore that
            // axis; if both are 0 we are staring at one single point, so the current scale is kept
            // and the point is only centred.
            double xRatio = world.Width > 0 ? availableWidth / world.Width : double.PositiveInfinity;
            // Example: a 600 by 400 screen with margin 20 leaves 560 by 360; a 100 by 50 world
            // gives ratios 5.6 and 7.2, and the smaller, 5.6, is used.
            double yRatio = world.Height > 0 ? availableHeight / world.Height : double.PositiveInfinity;
            double fitted = Math.Min(xRatio, yRatio);
            // Infinity only arises when both extents are zero, that is, a single point.
            if (double.IsInfinity(fitted)) fitted = scale;
            fitted = Math.Clamp(fitted, MinScale, MaxScale);

            // Centre the world rectangle on the screen.
            var center = world.Center;
            Set(fitted, new Vector(
                screenSize.Width / 2 - center.X * fitted,
                screenSize.Height / 2 - center.Y * fitted));
        }

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }
}
