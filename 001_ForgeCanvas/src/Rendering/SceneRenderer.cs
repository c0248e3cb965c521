using ForgeCanvas.Geometry;
using ForgeCanvas.Scene;
using SkiaSharp;

namespace ForgeCanvas.Rendering;

/// <summary>
/// Draws the visible part of a scene into any <see cref="SKCanvas"/> — the editor's screen surface, a recorded
/// picture via <see cref="Record"/>, a PNG bitmap, or a PDF page via <see cref="CanvasExport.RenderToPdfPage"/> — so
/// there's one draw-a-scene code path, not a second one maintained for export.
/// </summary>
public static class SceneRenderer
{
    /// <summary>
    /// Draws everything in <paramref name="scene"/> whose bounds intersect <paramref name="area"/>, restoring
    /// <paramref name="canvas"/> after each item. On the screen, with <paramref name="onError"/> given, an item that
    /// throws is reported through it and skipped; otherwise the item's exception propagates. Returns how many items
    /// were actually drawn.
    /// </summary>
    public static int Render(SKCanvas canvas, CanvasScene scene, Aabb area, RenderTarget target, double outputUnitsPerWorld,
        List<CanvasItem>? buffer = null, Action<CanvasItem, Exception>? onError = null)
    {
        // Callers that draw more than once pass a reusable list so this collects without allocating per call; anyone
        // else gets a throwaway one.
        var drawList = buffer ?? [];
        scene.CollectDrawList(area, drawList);

        // One context, and so one paint and font cache, is shared by every item in this pass and
        // disposed when it ends.
        using var context = new RenderContext(canvas, target, outputUnitsPerWorld, area);
        var drawn = 0;
        foreach (var item in drawList)
        {
            // Each item draws with the canvas reset to the saved state, so a transform or clip it
            // leaves behind, or an exception it throws, can't affect the items after it.
            var saved = canvas.Save();
            try
            {
                // Items that decline to draw are skipped and not counted, though their canvas
                // state is still restored.
                if (!item.IsWorthDrawing(context))
                    continue;
                item.Render(context);
                drawn++;
            }
            catch (Exception ex) when (onError is not null && target == RenderTarget.Screen)
            {
                onError(item, ex);
            }
            finally
            {
                canvas.RestoreToCount(saved);
            }
        }
        return drawn;
    }

    /// <summary>
    /// Records everything in <paramref name="scene"/> that intersects <paramref name="area"/> into one
    /// <see cref="SKPicture"/>, drawn as for the screen.
    /// </summary>
    public static SKPicture Record(CanvasScene scene, Aabb area, double pixelsPerWorld,
        List<CanvasItem>? buffer = null, Action<CanvasItem, Exception>? onError = null)
    {
        using var recorder = new SKPictureRecorder();
        // The recording bounds are the area in world coordinates; the picture is recorded without
        // scaling, so whoever replays it supplies the world-to-pixel transform.
        Render(recorder.BeginRecording(ToSkRect(area)), scene, area, RenderTarget.Screen, pixelsPerWorld,
            buffer, onError);
        return recorder.EndRecording();
    }

    public static SKRect ToSkRect(Aabb box) => new((float)box.MinX, (float)box.MinY, (float)box.MaxX, (float)box.MaxY);
}
