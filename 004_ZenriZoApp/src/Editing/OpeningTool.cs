using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Input;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;
using ForgeCanvas.Viewing;
using ZenriZo.App.Sheets;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using SkiaSharp;

namespace ZenriZo.App.Editing;

/// <summary>
/// Places an opening of a given kind by clicking on a wall. Hover shows a ghost of the opening's
/// footprint, centred on the cursor's position along the wall and clamped so it stays on the wall;
/// one left-click reports the opening through the <see cref="OpeningPlaced"/> event. The width is
/// read from the supplied function each time it is needed.
/// </summary>
public sealed class OpeningTool : ICanvasTool
{
    /// <summary>
    /// Pick distance in screen pixels; converting it per move keeps the pick reach constant on
    /// screen at any zoom.
    /// </summary>
    private const double PickPixels = 8;

    private readonly Func<Length> width;
    private readonly string prompt;

    private ICanvasToolHost? host;
    /// <summary>
    /// Null when no wall is under the cursor or the opening does not fit on it; a press then does
    /// nothing.
    /// </summary>
    private (WallItem Wall, double Offset)? candidate;

    public OpeningTool(OpeningKind kind, Func<Length> width, string prompt)
    {
        this.width = width;
        this.prompt = prompt;
        Kind = kind;
    }

    /// <summary>The committed opening: which wall, where along its centreline, and the kind.</summary>
    public event EventHandler<(WallId Wall, Length Offset, OpeningKind Kind)>? OpeningPlaced;

    public OpeningKind Kind { get; }

    public bool AcceptsTypedInput => false;

    public void Activate(ICanvasToolHost toolHost)
    {
        host = toolHost;
        host.Prompt = prompt;
    }

    public void Deactivate()
    {
        candidate = null;
        host = null;
    }

    public void PointerPressed(ToolPointer pointer)
    {
        // Only hover sets the candidate, so a click with no preceding move over a wall reports
        // nothing.
        if (pointer.Button == MouseButton.Left && candidate is { } placement)
            OpeningPlaced?.Invoke(this, (placement.Wall.Wall.Id, Length.FromComputed(placement.Offset), Kind));
    }

    public void PointerMoved(ToolPointer pointer)
    {
        var scene = host?.Scene;
        if (scene is null)
            return;
        // A non-null scene implies a non-null host.
        var tolerance = host!.Viewport.PixelsToWorld(PickPixels);
        var hits = new List<CanvasItem>();
        // A box query narrows the candidates before the exact hit test; the first matching wall
        // wins.
        scene.Query(Aabb.FromPoint(pointer.World).Inflate(tolerance), hits);
        candidate = hits.OfType<WallItem>()
            .FirstOrDefault(wall => wall.HitTest(pointer.World, tolerance)) is { } hit &&
            Offset(hit, pointer.World) is { } offset
                ? (hit, offset)
                : null;
        // Redraw even when the candidate is cleared, so a stale ghost disappears.
        host.InvalidateOverlay();
    }

    public void PointerReleased(ToolPointer pointer)
    {
    }

    public bool KeyDown(Key key, KeyModifiers modifiers) => false;

    public void TypedInputCommitted(string text)
    {
    }

    public void DrawOverlay(SKCanvas canvas, Viewport viewport)
    {
        if (candidate is not { } placement)
            return;
        // The ghost is the opening's footprint: its width along the wall, spanning both faces.
        var half = width().ToDouble() / 2;
        Point[] corners =
        [
            placement.Wall.OnFace(true, placement.Offset - half),
            placement.Wall.OnFace(true, placement.Offset + half),
            placement.Wall.OnFace(false, placement.Offset + half),
            placement.Wall.OnFace(false, placement.Offset - half)
        ];
        OverlayPainter.InWorld(canvas, viewport, context =>
        {
            var paint = context.Stroke(OverlayPainter.Preview);
            for (var index = 0; index < corners.Length; index++)
            {
                var from = corners[index];
                // The modulo joins the last corner back to the first, closing the outline.
                var to = corners[(index + 1) % corners.Length];
                context.Canvas.DrawLine((float)from.X, (float)from.Y, (float)to.X, (float)to.Y, paint);
            }
        });
    }

    private double? Offset(WallItem wall, Point cursor)
    {
        var path = wall.Path;
        var half = width().ToDouble() / 2;
        // The opening does not fit on a wall shorter than its width.
        if (path.Length < half * 2)
            return null;
        // Keeps the centre half a width from either end. Wall 3, width 0.9: a projection of 0.1
        // becomes 0.45 and one of 2.9 becomes 2.55.
        return Math.Clamp(path.Project(new Vec2(cursor.X, cursor.Y)), half, path.Length - half);
    }
}
