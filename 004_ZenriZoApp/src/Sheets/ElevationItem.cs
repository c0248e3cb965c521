using Avalonia;
using Avalonia.Controls;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Export;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// The sheet's scene item for its current page, which is redrawn by the same page
/// renderers that produce the printed drawing.
/// </summary>
public sealed class ElevationItem(IAlbumPage page) : CanvasItem
{
    /// <summary>
    /// Scales page units up for display on the canvas; a 360 by 210 page becomes 18000 by 10500.
    /// </summary>
    private const float ViewScale = 50;

    private readonly SKRect area = new(0, 0, 360, 210);

    /// <summary>The page at its display scale.</summary>
    public override Aabb Bounds => new(area.Left * ViewScale, area.Top * ViewScale, area.Right * ViewScale, area.Bottom * ViewScale);

    public override void Render(RenderContext context)
    {
        // Save and Restore keep the scale from leaking into the items drawn after this one.
        context.Canvas.Save();
        context.Canvas.Scale(ViewScale);
        page.Draw(context.Canvas, area);
        context.Canvas.Restore();
    }
}
