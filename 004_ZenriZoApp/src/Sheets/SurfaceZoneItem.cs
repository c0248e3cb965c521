/*
 * Draws a zone as a translucent fill with lines of legend text centred inside it. A proposed
 * covering can be laid over it, each piece drawn as another translucent fill with a dashed black
 * outline. The constructor does the heavy work once: it converts covering rings to point arrays,
 * finds the text anchor, parses the colour and enlarges the bounds to hold the text.
 */
namespace ZenriZo.App.Sheets;

using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using NetTopologySuite.Geometries;
using ZenriZo.Domain.Geometry;
using SkiaSharp;

/// <summary>A zone's shape drawn translucent with a legend at its centre.</summary>
public class SurfaceZoneItem : CanvasItem
{
    private readonly Geometry shape;
    private readonly SKPoint[][] pieces;
    private readonly SKPoint centre;
    private readonly string[] lines;
    private readonly SKColor color;
    private readonly int scale;

    public SurfaceZoneItem(Geometry shape, string[] lines, string fillColor, int scale, SurfaceLayout? covering = null)
    {
        this.scale = scale;
        this.lines = lines;
        IsSelectable = false;
        // The shape is kept and filled with the even-odd rule when rendering, so holes stay empty.
        this.shape = shape;
        // Proposed covering: every ring of each piece is drawn.
        pieces = covering is null ? [] : [.. covering.Pieces.SelectMany(piece => GeometryDrawing.Rings(piece.Shape))
            .Select(ring => ring.Coordinates.Select(point => new SKPoint((float)point.X, (float)point.Y)).ToArray())];
        // InteriorPoint lies inside the shape even when it is concave, so the legend stays on the
        // zone.
        var interior = shape.InteriorPoint;
        centre = new SKPoint((float)interior.X, (float)interior.Y);
        // A colour string that cannot be parsed falls back to lavender instead of failing.
        color = SKColor.TryParse(fillColor, out var parsed) ? parsed : SKColors.Lavender;
        var bounds = shape.EnvelopeInternal;
        using var font = RenderContext.CreateFont(new TextStyle(SKColors.Black, 3 * scale));
        // Lines are measured at the same 3 * scale size Render uses; with no lines the width is
        // zero.
        var width = lines.Select(line => font.MeasureText(line)).DefaultIfEmpty(0).Max();
        Bounds = new Aabb(bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY).Union(new Aabb(
            centre.X - width / 2 - scale, centre.Y - 7 * scale, centre.X + width / 2 + scale, centre.Y + 6 * scale));
    }

    public override Aabb Bounds { get; }

    public override void Render(RenderContext context)
    {
        // Alpha 96 of 255 keeps what lies underneath visible.
        var paint = context.Fill(new FillStyle(color.WithAlpha(96)));
        using var zonePath = shape.PathOf(point => new SKPoint((float)point.X, (float)point.Y));
        context.Canvas.DrawPath(zonePath, paint);
        // Dashed outline marks the proposed covering; the zone behind stays readable through the transparent fill.
        foreach (var piece in pieces)
        {
            using var path = new SKPath();
            path.AddPoly(piece);
            context.Canvas.DrawPath(path, context.Fill(new FillStyle(color.WithAlpha(96))));
            context.Canvas.DrawPath(path, context.Stroke(new StrokeStyle(SKColors.Black, LineWeight.PaperMillimetres(0.35),
                [context.DashPattern(LineWeight.PaperMillimetres(1.2))])));
        }
        // Lines stack downwards 5 * scale apart from 7 * scale above the centre; with scale 2
        // their offsets are -14, -4 and 6.
        for (var index = 0; index < lines.Length; index++)
            new TextItem(new(centre.X, centre.Y - 7 * scale + index * 5 * scale), lines[index],
                new TextStyle(SKColors.Black, 3 * scale)).Render(context);
    }
}
