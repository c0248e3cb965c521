using Avalonia;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;
using ZenriZo.App.Sheets;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.Rendering;

/// <summary>A rendered picture: PNG bytes and their size in pixels.</summary>
public sealed record PlanImage(byte[] Bytes, PixelSize Size);

/// <summary>The survey sheet of a floor variant as a PNG picture, drawn as the canvas draws it.</summary>
public static class PlanExport
{
    /// <summary>The width of a picture asked for without a size; its height follows the plan.</summary>
    public const int DefaultWidth = 3500;

    public static PlanImage RenderPng(Project project, FloorId floor, VariantId variant, PixelSize pixelSize)
    {
        var level = project.Floor(floor);
        var builder = new PlanSceneBuilder();
        builder.Show(level.Variant(variant), SheetPresentation.Survey, level.CeilingHeight, project.Settings,
            CatalogFile.Of(project), FixtureCatalog.Of(project));
        builder.Underlay.Show(level.Underlay, project.Attachments);
        builder.CadReference.Show(level.CadReference);
        builder.ShowJournal(project.Control.Journal.Where(entry => entry.Floor == floor && entry.Variant == variant),
            project.Settings.DrawingScale);

        var plan = builder.Scene.Bounds;
        // An empty plan is drawn as a blank metre square; any plan gets a 4 % margin, so the
        // strokes at its edges are not cut in half.
        plan = plan.IsEmpty || plan.Width <= 0 || plan.Height <= 0
            ? Aabb.FromPoint(plan.IsEmpty ? default : plan.Center).Inflate(500)
            : plan.Inflate(Math.Max(plan.Width, plan.Height) * 0.04);
        var size = pixelSize.Width > 0 && pixelSize.Height > 0
            ? pixelSize
            : new PixelSize(DefaultWidth, Math.Max(1, (int)Math.Ceiling(DefaultWidth * plan.Height / plan.Width)));
        // The area takes the picture's proportions around the plan, so the plan is centred and
        // not distorted.
        var unitsPerPixel = Math.Max(plan.Width / size.Width, plan.Height / size.Height);
        var centre = plan.Center;
        var area = new Aabb(
            centre.X - size.Width * unitsPerPixel / 2, centre.Y - size.Height * unitsPerPixel / 2,
            centre.X + size.Width * unitsPerPixel / 2, centre.Y + size.Height * unitsPerPixel / 2);
        using var png = new MemoryStream();
        CanvasExport.WritePng(builder.Scene, area, size.Width, SKColors.White, png);
        return new PlanImage(png.ToArray(), size);
    }
}
