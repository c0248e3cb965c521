using Avalonia;
using Avalonia.Input;
using ForgeCanvas.Editing;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Viewing;
using SkiaSharp;

namespace ForgeCanvas.Tools {

    /// <summary>
    /// What a tool gets to see and ask, and nothing more. Deliberately UI free, so a tool never
    /// reaches into an Avalonia control and the same tools can be driven without a window.
    /// </summary>
    public interface ICanvasToolHost {
        /// <summary>
        /// A tool must not touch any of these until Activate has supplied the host.
        /// </summary>
        CanvasScene? Scene { get; }
        Viewport Viewport { get; }
        SelectionSet Selection { get; }
        SnapEngine Snapping { get; }
        ICanvasEditHandler? EditHandler { get; }

        /// <summary>The line shown to the user: the tool's current step hint.</summary>
        string? Prompt { get; set; }

        /// <summary>Ask for a redraw of the overlay only, without rebuilding content.</summary>
        void InvalidateOverlay();

        /// <summary>
        /// How much bigger than the nominal a tool's screen interaction target should be: handles, grips,
        /// hit slop. One value, host owned, so a high resolution display or a trackpad user scales them all
        /// together. 1.0 means nominal, which is the default; a hosting app supplies the user's own preference.
        /// </summary>
        double InteractionScale => 1.0;
    }

    /// <summary>
    /// Everything the overlays tools draw share, so a selection, a hover highlight and a snap marker
    /// look the same whatever tool produced them.
    /// </summary>
    public static class OverlayPainter {

        /// <summary>
        /// The highlight colour. One accent, used for selection, hover, grips and the snap marker, so
        /// the canvas reads as one tool rather than five colours competing.
        /// </summary>
        public static readonly SKColor Accent = new(0, 120, 212);

        /// <summary>
        /// The snap marker's colour (and hot grip fill): the conventional read is 'snap found' in orange,
        /// so it is kept separate from the selection accent.
        /// </summary>
        public static readonly SKColor SnapColor = new(0xE6, 0x7E, 0x00);

        /// <summary>Selected geometry: heavier so it reads above the ordinary annotation weights.</summary>
        public static StrokeStyle SelectionHighlight { get; } = new(Accent, LineWeight.Pixels(2));

        /// <summary>What the pointer is about to pick: the same hue, lighter, so hover never reads as selection.</summary>
        public static StrokeStyle HoverHighlight { get; } = new(Accent.WithAlpha((byte)144), LineWeight.Pixels(1.5));

        /// <summary>A tool's preview of what the next click would create.</summary>
        public static StrokeStyle Preview { get; } = new(Accent, LineWeight.Pixels(1), new double[] { 5, 3 });

        /// <summary>
        /// Draw in world units through the viewport, at any zoom. The screen overlay pass is a separate
        /// canvas, so it applies its own transform rather than inheriting one.
        /// </summary>
        public static void InWorld(SKCanvas canvas, Viewport viewport, Action<RenderContext> draw) {
            // Save and Restore bracket the world transform so the screen space drawing that
            // follows, such as the snap marker, is not scaled.
            canvas.Save();
            // The same transform as WorldToScreen: a uniform scale on both axes with the offset as
            // the translation.
            canvas.Concat(new SKMatrix((float)viewport.Scale, 0, (float)viewport.Offset.X, 0, (float)viewport.Scale, (float)viewport.Offset.Y, 0, 0, 1));
            // Given the viewport's scale and visible area so the context can size strokes and cull
            // against what is actually on screen.
            using var context = new RenderContext(canvas, RenderTarget.Screen, viewport.Scale, viewport.VisibleWorld);
            draw(context);
            canvas.Restore();
        }

        /// <summary>
        /// A grip: the handle drawn over a selected entity's shape. A white square with an accent ring;
        /// midpoint grips are circles so the two kinds read apart in one colour. A hot one (under the
        /// cursor) is filled with the snap colour so the grip about to be grabbed is unmistakable before
        /// the press. <paramref name="sizeFactor"/> scales the extent (1 nominal, at most 3), the same
        /// single knob a tool's hit targets use so the two grow together.
        /// </summary>
        public static void DrawGrip(SKCanvas canvas, Point screen, GripKind kind, bool hot, double sizeFactor = 1.0) {
            // Half the side of the grip in pixels: 4 at nominal, up to 12 at factor 3; factors
            // below 1 never shrink it.
            float r = (float)(4 * Math.Clamp(sizeFactor, 1.0, 3.0));
            using var fill = new SKPaint { Color = hot ? SnapColor : SKColors.White, IsAntialias = true };
            using var ring = new SKPaint { Color = Accent, Style = SKPaintStyle.Stroke, StrokeWidth = 1.2f, IsAntialias = true };
            float x = (float)screen.X, y = (float)screen.Y;
            bool isMidpoint = kind == GripKind.Midpoint || kind == GripKind.ArcMidpoint;
            if (isMidpoint) {
                // The circle is half a pixel larger than the square's half side, giving the two
                // shapes a similar visual weight.
                canvas.DrawCircle(x, y, r + 0.5f, fill);
                canvas.DrawCircle(x, y, r + 0.5f, ring);
            } else {
                // The fill is drawn before the ring so the accent outline stays visible on top.
                canvas.DrawRect(x - r, y - r, r * 2, r * 2, fill);
                canvas.DrawRect(x - r, y - r, r * 2, r * 2, ring);
            }
        }

        /// <summary>
        /// The snap marker: a shape per snap kind at the snapped point, in the snap colour, and for
        /// ortho or polar tracking a dashed guide from the point tracked from. Nothing when unsnapped.
        /// </summary>
        public static void DrawSnapMarker(SKCanvas canvas, Viewport viewport, SnapResult snap) {
            if (!snap.IsSnapped) return;
            const float r = 5;
            var screen = viewport.ToScreen(snap.Point);
            float x = (float)screen.X, y = (float)screen.Y;
            using var pen = new SKPaint { Color = SnapColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1.5f, IsAntialias = true };
            if (snap.TrackingFrom is { } from) {
                var origin = viewport.ToScreen(from);
                using var dash = SKPathEffect.CreateDash([4, 4], 0);
                using var guide = new SKPaint { Color = SnapColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true, PathEffect = dash };
                canvas.DrawLine((float)origin.X, (float)origin.Y, x, y, guide);
            }
            using var path = new SKPath();
            switch (snap.Kind) {
                case SnapKind.Endpoint:
                    path.AddRect(new SKRect(x - r, y - r, x + r, y + r));
                    break;
                case SnapKind.Midpoint:
                    path.AddPoly([new SKPoint(x, y - r), new SKPoint(x + r, y + r), new SKPoint(x - r, y + r)]);
                    break;
                case SnapKind.Center or SnapKind.Node:
                    path.AddCircle(x, y, r);
                    break;
                case SnapKind.Perpendicular:
                    path.AddPoly([new SKPoint(x - r, y - r), new SKPoint(x - r, y + r), new SKPoint(x + r, y + r)], close: false);
                    path.AddPoly([new SKPoint(x - r, y), new SKPoint(x, y), new SKPoint(x, y + r)], close: false);
                    break;
                case SnapKind.Grid:
                    path.MoveTo(x - r, y); path.LineTo(x + r, y);
                    path.MoveTo(x, y - r); path.LineTo(x, y + r);
                    break;
                default:
                    // Intersection, nearest and tracking: a diagonal cross.
                    path.MoveTo(x - r, y - r); path.LineTo(x + r, y + r);
                    path.MoveTo(x - r, y + r); path.LineTo(x + r, y - r);
                    break;
            }
            canvas.DrawPath(path, pen);
        }
    }
}
