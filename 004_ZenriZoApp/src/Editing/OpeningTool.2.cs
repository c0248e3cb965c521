/*
 * Tracks which wall lies under the pointer and where along its centre line, previews an opening
 * there as an outline across both faces, and raises OpeningPlaced on a left press. PointerMoved
 * computes the candidate wall and offset. PointerPressed and DrawOverlay only read that candidate.
 * Activate must come first, since moves need the host's scene and viewport, and Deactivate clears
 * the candidate.
 */
using Avalonia;
using Avalonia.Input;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Tools;
using ForgeCanvas.Viewing;
using ZenriZo.App.Sheets;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using SkiaSharp;

namespace ZenriZo.App.Editing;

/// <summary>
/// Place an opening in a wall. The opening is reported with the wall it opens.
/// Its width is read afresh at each placement and preview, so a change to it
/// does not alter openings already placed.
/// </summary>
public sealed class OpeningTool : ICanvasTool
{
    /// <summary>
    /// The pick radius is given in screen pixels and converted to world units on each move, so it
    /// stays the same on screen at any zoom.
    /// </summary>
    private const double PickPixels = 8;

    private readonly Func<Length> width;
    private readonly string prompt;
    private ICanvasToolHost? host;
    /// <summary>
    /// This is null when no wall is hit or when the hit wall is too short for the opening.
    /// </summary>
    private (WallItem Wall, double Offset)? candidate;

    public OpeningTool(OpeningKind kind, Func<Length> width, string prompt)
    {
        this.width = width;
        this.prompt = prompt;
        Kind = kind;
    }

    /// <summary>The wall to open, its centre-line position, and the kind.</summary>
    public event EventHandler<(WallId Wall, Length Position, OpeningKind Kind)>? OpeningPlaced;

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
        if (pointer.Button != MouseButton.Left || candidate is null)
            return;
        var (wall, offset) = candidate.Value;
        OpeningPlaced?.Invoke(this, (wall.Wall.Id, Length.FromComputed(offset), Kind));
    }

    public void PointerMoved(ToolPointer pointer)
    {
        var scene = host?.Scene;
        if (scene is null)
            return;
        double tolerance = host!.Viewport.PixelsToWorld(PickPixels);
        var found = new List<ForgeCanvas.Scene.CanvasItem>();
        // A coarse box query gathers nearby items, then the exact HitTest narrows them, and the
        // first matching wall wins.
        scene.Query(Aabb.FromPoint(pointer.World).Inflate(tolerance), found);
        var wall = found.OfType<WallItem>().FirstOrDefault(w => w.HitTest(pointer.World, tolerance));
        candidate = wall is not null && Offset(wall, pointer.World) is { } offset ? (wall, offset) : null;
        // The overlay is redrawn even when the candidate was cleared, so a stale preview
        // disappears.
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
        if (candidate is not { } hover)
            return;
        double half = width().ToDouble() / 2;
        // Two points lie on each face, ordered around the rectangle so that consecutive corners
        // form its edges.
        var corners = new[]
        {
            hover.Wall.OnFace(true, hover.Offset - half), hover.Wall.OnFace(true, hover.Offset + half),
            hover.Wall.OnFace(false, hover.Offset + half), hover.Wall.OnFace(false, hover.Offset - half),
        };
        OverlayPainter.InWorld(canvas, viewport, context =>
        {
            var ink = context.Stroke(OverlayPainter.Preview);
            for (int i = 0; i < corners.Length; i++)
            {
                var from = corners[i];
                // The modulo joins the last corner back to the first, closing the outline.
                var to = corners[(i + 1) % corners.Length];
                context.Canvas.DrawLine(
                    (float)from.X, (float)from.Y, (float)to.X, (float)to.Y, ink);
            }
        });
    }

    /// <summary>The centre-line offset under the cursor, kept clear of the wall's ends.</summary>
    private double? Offset(WallItem wall, Point cursor)
    {
        double length = wall.Path.Length;
        double half = width().ToDouble() / 2;
        // A wall shorter than the opening cannot hold it anywhere.
        if (length < half * 2)
            return null;
        // For a 3 m wall and a 0.9 m width, a projection of 0.2 clamps to 0.45 and one of 2.9
        // clamps to 2.55.
        return Math.Clamp(wall.Path.Project(new Vec2(cursor.X, cursor.Y)), half, length - half);
    }
}
