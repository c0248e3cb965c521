using ForgeCanvas.Geometry;
using SkiaSharp;

namespace ForgeCanvas.Rendering;

/// <summary>
/// Lets an item draw itself without knowing whether it's on the screen or on paper — the only difference is how wide a
/// line is, in world units, by the time it's drawn. Carries one shared set of <see cref="SKPaint"/>s and
/// <see cref="SKFont"/>s, cached by the style that produced them so items sharing a style don't keep recreating an
/// identical one. Created once per render by <see cref="SceneRenderer"/>.
/// </summary>
public sealed class RenderContext : IDisposable
{
    // Pixels per inch on a screen.
    private const double ScreenDpi = 96.0;

    // One paper millimetre is about this many pixels on a screen: 96 pixels to the inch over 25.4 millimetres to the
    // inch.
    private const double MillimetresPerInch = 25.4;
    /// <summary>
    /// About 3.7795 pixels to the millimetre.
    /// </summary>
    private const double PixelsPerPaperMillimetre = ScreenDpi / MillimetresPerInch;

    private readonly double outputUnitsPerWorld;
    /// <summary>
    /// The key includes the weight in world units as well as the style, because the same style can
    /// resolve to different widths.
    /// </summary>
    private readonly Dictionary<(StrokeStyle Style, float Weight), SKPaint> strokes = new();
    private readonly Dictionary<FillStyle, SKPaint> fills = new();
    private readonly Dictionary<SKColor, SKPaint> textPaints = new();
    private readonly Dictionary<(string? Family, bool Bold, float Height), SKFont> fonts = new();

    /// <summary>
    /// <paramref name="outputUnitsPerWorld"/> is pixels per world unit when <paramref name="target"/> is
    /// <see cref="RenderTarget.Screen"/> and paper millimetres per world unit when it's <see cref="RenderTarget.Print"/>.
    /// </summary>
    public RenderContext(SKCanvas canvas, RenderTarget target, double outputUnitsPerWorld, Aabb area)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(outputUnitsPerWorld);
        Canvas = canvas;
        Target = target;
        Area = area;
        this.outputUnitsPerWorld = outputUnitsPerWorld;
    }

    public SKCanvas Canvas { get; }
    public RenderTarget Target { get; }

    /// <summary>The world area being drawn.</summary>
    public Aabb Area { get; }

    /// <summary>True for paper output, false for the editor's own canvas.</summary>
    public bool IsPrint => Target == RenderTarget.Print;

    /// <summary>Screen pixels per world unit; on paper, each millimetre counts as the pixels it would be on a 96-dpi screen.</summary>
    public double PixelsPerWorld => IsPrint ? outputUnitsPerWorld * PixelsPerPaperMillimetre : outputUnitsPerWorld;

    /// <summary>
    /// <paramref name="weight"/> in world units, for the target this context draws to.
    /// </summary>
    public double ToWorld(LineWeight weight)
    {
        return (Target, weight.Unit) switch
        {
            (RenderTarget.Screen, LineWeightUnit.Pixels) => weight.Value / outputUnitsPerWorld,
            (RenderTarget.Screen, LineWeightUnit.PaperMillimetres) => weight.Value * PixelsPerPaperMillimetre / outputUnitsPerWorld,
            // On paper, a screen pixel is 1 / PixelsPerPaperMillimetre of a millimetre.
            (RenderTarget.Print, LineWeightUnit.Pixels) => weight.Value / PixelsPerPaperMillimetre / outputUnitsPerWorld,
            _ => weight.Value / outputUnitsPerWorld,
        };
    }

    /// <summary>
    /// A world length in screen pixels.
    /// </summary>
    public double OnScreen(double worldLength) => worldLength * PixelsPerWorld;

    /// <summary>
    /// A dash or gap length of <paramref name="length"/> for the <see cref="StrokeStyle.Dashes"/> of a stroke whose
    /// weight is in paper millimetres.
    /// </summary>
    public double DashPattern(LineWeight length) => ToWorld(length) / ToWorld(LineWeight.PaperMillimetres(1));

    /// <summary>A shared, do-not-dispose-or-modify-it paint for <paramref name="style"/>, created the first time one asks.</summary>
    public SKPaint Stroke(StrokeStyle style)
    {
        // Converted before the lookup, so the cache key holds the width actually drawn.
        var weight = (float)ToWorld(style.Weight);
        if (strokes.TryGetValue((style, weight), out var shared))
            return shared;

        shared = new SKPaint
        {
            Color = style.Color,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = weight,
            IsAntialias = true,
            StrokeCap = SKStrokeCap.Butt,
            StrokeJoin = SKStrokeJoin.Miter,
        };
        if (style.Dashes is { Count: > 0 } dashes)
        {
            // Each dash length takes the weight's unit, so a pixel pattern stays the same on
            // screen while a millimetre pattern scales with the paper.
            var pattern = dashes.Select(length => (float)ToWorld(style.Weight with { Value = length })).ToArray();
            // Skia needs an even-length dash pattern, so an odd one is repeated once — "1" meaning one dash followed
            // by one gap of the same size.
            if (pattern.Length % 2 != 0)
                pattern = [.. pattern, .. pattern];
            shared.PathEffect = SKPathEffect.CreateDash(pattern, 0);
        }
        strokes[(style, weight)] = shared;
        return shared;
    }

    /// <summary>A shared, do-not-dispose-or-modify-it paint for filling with exactly <paramref name="style"/>.</summary>
    public SKPaint Fill(FillStyle style)
    {
        if (fills.TryGetValue(style, out var shared))
            return shared;

        shared = new SKPaint { Color = style.Color, Style = SKPaintStyle.Fill, IsAntialias = true };
        fills[style] = shared;
        return shared;
    }

    /// <summary>A shared, do-not-dispose-or-modify-it paint for text in <paramref name="style"/>'s colour.</summary>
    public SKPaint TextPaint(TextStyle style)
    {
        if (textPaints.TryGetValue(style.Color, out var shared))
            return shared;

        shared = new SKPaint
        {
            Color = style.Color,
            Style = SKPaintStyle.Fill,
            IsAntialias = true,
        };
        textPaints[style.Color] = shared;
        return shared;
    }

    /// <summary>A shared, do-not-dispose-or-modify-it font for <paramref name="style"/>.</summary>
    public SKFont Font(TextStyle style)
    {
        // The height is cast to float for the key, so heights that round to the same float share
        // one font.
        var key = (style.FontFamily, style.Bold, Height: (float)style.Height);
        if (fonts.TryGetValue(key, out var shared))
            return shared;

        shared = CreateFont(style);
        fonts[key] = shared;
        return shared;
    }

    /// <summary>
    /// A fresh font for <paramref name="style"/>'s family/bold/height — <see cref="Font"/> is the shared variant; this
    /// one is the caller's to dispose.
    /// </summary>
    public static SKFont CreateFont(TextStyle style) => new(CanvasFonts.Resolve(style.FontFamily, style.Bold), (float)style.Height)
    {
        Subpixel = true,
        Edging = SKFontEdging.Antialias,
    };

    public void Dispose()
    {
        // Each paint owns the dash effect it was given, so it's disposed together with the paint;
        // the typefaces the fonts use are left alone because CanvasFonts keeps them.
        foreach (var paint in strokes.Values.Concat(fills.Values).Concat(textPaints.Values).ToArray())
        {
            paint.PathEffect?.Dispose();
            paint.Dispose();
        }

        foreach (var font in fonts.Values.ToArray())
            font.Dispose();
    }
}
