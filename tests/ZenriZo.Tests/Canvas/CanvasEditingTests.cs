/*
 * Drives the canvas library's parts directly, mostly without a window. The line tool's clicks
 * become one undoable item through DirectEditHandler and CommandHistory. SnapEngine picks an
 * endpoint or midpoint within tolerance. Grip previews collapse into a single undo step.
 * CanvasExport renders a region of the scene to PNG. The shared red 4-pixel stroke makes the
 * exported line easy to find by colour.
 */
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ForgeCanvas.Tools;
using SkiaSharp;
using Xunit;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Canvas;

/// <summary>The library's jobs as a tool user drives them: draw, snap, edit, undo, export.</summary>
public sealed class CanvasEditingTests
{
    private static readonly StrokeStyle Red = new(SKColors.Red, LineWeight.Pixels(4));

    [AvaloniaFact]
    public void LineToolTwoClicksAddALineThatUndoRemoves()
    {
        var scene = new CanvasScene();
        var layer = scene.AddLayer("Drawing");
        var history = new CommandHistory();
        var handler = new DirectEditHandler(history);
        var tool = new LineTool();
        tool.LinePlaced += (_, line) => handler.AddItems(layer, [new LineItem(line.Item1, line.Item2, Red)]);
        // The control acts as the tool's host and reports its prompt; no window is shown, and the
        // test calls the tool's PointerPressed itself.
        var host = new CanvasControl { Scene = scene, EditHandler = handler, Tool = tool };

        tool.PointerPressed(new ToolPointer(new Point(10, 20), new Point(10, 20), MouseButton.Left, KeyModifiers.None));
        Assert.Empty(layer.Items);
        // After one click nothing is added yet and the host's prompt asks for the next point.
        Assert.Equal(new DrawingPrompts().NextPoint, host.Prompt);
        tool.PointerPressed(new ToolPointer(new Point(110, 20), new Point(110, 20), MouseButton.Left, KeyModifiers.None));

        var item = Assert.IsType<LineItem>(Assert.Single(layer.Items));
        Assert.Equal((new Point(10, 20), new Point(110, 20)), (item.Start, item.End));
        history.Undo();
        // A single undo empties the scene because adding the line was one command.
        Assert.Equal(0, scene.ItemCount);
    }

    [Fact]
    public void SnapEnginePullsANearbyPointerOntoAnEndpoint()
    {
        var scene = new CanvasScene();
        scene.AddLayer("Drawing").Add(new LineItem(new Point(0, 0), new Point(100, 0), Red));
        var engine = new SnapEngine();

        // (97, 4) lies 5 units from (100, 0), near enough at scale 1 to snap to the endpoint.
        Assert.Equal(new SnapResult(new Point(100, 0), SnapKind.Endpoint), engine.Snap(new Point(97, 4), 1, scene));
        // Nearer the middle than the tolerance, the midpoint wins over the nearest point on the line.
        Assert.Equal(SnapKind.Midpoint, engine.Snap(new Point(53, 2), 1, scene).Kind);
        // (50, 40) is 40 units off the line, beyond tolerance, so nothing snaps.
        Assert.False(engine.Snap(new Point(50, 40), 1, scene).IsSnapped);
    }

    [Fact]
    public void DirectEditHandlerGripMoveIsOneUndoStepAndCancelLeavesNoTrace()
    {
        var line = new LineItem(new Point(0, 0), new Point(100, 0), Red);
        new CanvasScene().AddLayer("Drawing").Add(line);
        var history = new CommandHistory();
        var handler = new DirectEditHandler(history);
        // Grip 1 is the end grip: moving it changes End and leaves Start alone.
        var end = line.GetGrips().Single(grip => grip.Id == 1);

        // Previews move the line at once but record nothing. Only Commit adds a history entry, and
        // undoing it returns End to 100,0, where it was before the first preview.
        handler.MoveGrip(line, end, new Point(80, 10), EditPhase.Preview);
        handler.MoveGrip(line, end, new Point(100, 50), EditPhase.Preview);
        handler.MoveGrip(line, end, new Point(100, 50), EditPhase.Commit);
        Assert.Equal(new Point(100, 50), line.End);
        history.Undo();
        Assert.Equal(new Point(100, 0), line.End);
        Assert.False(history.CanUndo);

        handler.MoveGrip(line, end, new Point(40, 40), EditPhase.Preview);
        // Cancel restores the position held before the preview and adds no undo step.
        handler.MoveGrip(line, end, new Point(40, 40), EditPhase.Cancel);
        Assert.Equal(new Point(100, 0), line.End);
        Assert.False(history.CanUndo);
    }

    [Fact]
    public void CanvasExportWritesAPngThatShowsTheLine()
    {
        var scene = new CanvasScene();
        scene.AddLayer("Drawing").Add(new LineItem(new Point(10, 25), new Point(90, 25), Red));
        using var png = new MemoryStream();

        // 100 world units over 200 pixels: the line runs along pixel row 50 from x 20 to 180.
        CanvasExport.WritePng(scene, new Aabb(0, 0, 100, 50), 200, SKColors.White, png);

        using var bitmap = SKBitmap.Decode(png.ToArray());
        // The pixel height follows the region's aspect: 200 pixels over 100 units is 2 per unit,
        // so 50 units become 100 pixels.
        Assert.Equal((200, 100), (bitmap.Width, bitmap.Height));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(100, 50));
        // Row 30 is 20 pixels above the stroke and x 10 is before the line starts at 20, so both
        // show the white background.
        Assert.Equal(SKColors.White, bitmap.GetPixel(100, 30));
        Assert.Equal(SKColors.White, bitmap.GetPixel(10, 50));
    }
}
