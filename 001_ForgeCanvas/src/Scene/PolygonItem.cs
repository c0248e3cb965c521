/*
 * Keeps a polygon as rings of points, with a cached SKPath and cached bounds that Rebuild
 * refreshes; SetRings is the path for ring changes that keeps them in step. Hit tests, box
 * crossing and snapping walk the edges of Rings, including each ring's closing edge. Grip ids pack
 * a ring index and a vertex index into one integer, and undo state is an array copy of every ring.
 */
using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;

namespace ForgeCanvas.Scene;

/// <summary>Filled and/or stroked polygon. Each ring is closed and filled with the even-odd rule.</summary>
public sealed class PolygonItem : CanvasItem, IEditableItem
{
    /// <summary>
    /// The item owns this path; Rebuild disposes it before replacing it.
    /// </summary>
    private SKPath path = new();
    private Aabb bounds;
    /// <summary>
    /// A grip id is ringIndex * 100000 + vertexIndex, so ring 2, vertex 7 becomes 200007 and
    /// decodes back with / and %; this holds only while each ring has fewer than 100000 points.
    /// </summary>
    private const int GripsPerRing = 100000;

    public PolygonItem(IReadOnlyList<IReadOnlyList<Point>> rings, FillStyle? fill, StrokeStyle? stroke)
    {
        Rings = rings;
        Fill = fill;
        Stroke = stroke;
        Rebuild();
    }

    public IReadOnlyList<IReadOnlyList<Point>> Rings { get; private set; }
    public FillStyle? Fill { get; private set; }
    public StrokeStyle? Stroke { get; private set; }
    public override Aabb Bounds => bounds;

    public void SetRings(IReadOnlyList<IReadOnlyList<Point>> rings)
    {
        Rings = rings;
        Rebuild();
        NotifyChanged();
    }

    public void SetStyle(FillStyle? fill, StrokeStyle? stroke)
    {
        Fill = fill;
        Stroke = stroke;
        NotifyChanged();
    }

    public override void Render(RenderContext context)
    {
        if (Fill is not null)
        {
            context.Canvas.DrawPath(path, context.Fill(Fill));
        }

        if (Stroke is not null)
        {
            context.Canvas.DrawPath(path, context.Stroke(Stroke));
        }
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight)
        => context.Canvas.DrawPath(path, context.Stroke(highlight));

    /// <summary>
    /// A filled polygon hits anywhere inside its rings; any polygon also hits within tolerance of
    /// an edge.
    /// </summary>
    public override bool HitTest(Point world, double tolerance)
        => (Fill is not null && Geometry2D.IsInside(world, Rings)) ||
           Edges().Any(edge => Geometry2D.DistanceToSegment(world, edge.Start, edge.End) <= tolerance);

    /// <summary>
    /// The area crosses the polygon if any edge touches the box, or if the box center lies inside
    /// the polygon, which covers a box sitting wholly inside with no edge touching it.
    /// </summary>
    public override bool Crosses(Aabb area)
        => Edges().Any(edge => Geometry2D.SegmentTouchesBox(edge.Start, edge.End, area)) ||
           Geometry2D.IsInside(area.Center, Rings);

    public override IEnumerable<Grip> GetGrips()
        => Rings.SelectMany((ring, ringIndex) =>
            ring.Select((point, index) => new Grip(ringIndex * GripsPerRing + index, point, GripKind.Vertex)));

    public override void CollectSnapTargets(SnapTargets targets)
    {
        foreach ((var start, var end) in Edges())
        {
            targets.AddSegment(start, end);
        }
    }

    /// <summary>
    /// Each ring is copied to an array, which is the Point[][] shape RestoreState casts back.
    /// </summary>
    public object CaptureState() => Rings.Select(ring => ring.ToArray()).ToArray();

    public void RestoreState(object state) => SetRings((Point[][])state);

    public void MoveBy(Vector offset)
        => SetRings(Rings.Select(ring => ring.Select(point => point + offset).ToArray()).ToArray());

    public void MoveGrip(Grip grip, Point position)
    {
        // The rings are copied before the vertex is replaced, so the current Rings, which a
        // captured state may share, is left unchanged.
        var rings = Rings.Select(ring => ring.ToArray()).ToArray();
        rings[grip.Id / GripsPerRing][grip.Id % GripsPerRing] = position;
        SetRings(rings);
    }

    private IEnumerable<(Point Start, Point End)> Edges()
    {
        foreach (var ring in Rings)
        {
            for (int i = 0; i < ring.Count; i++)
            {
                // The modulo wraps the last point back to the first, giving the closing edge; a
                // one-point ring yields a zero-length edge.
                yield return (ring[i], ring[(i + 1) % ring.Count]);
            }
        }
    }

    private void Rebuild()
    {
        path.Dispose();
        path = PathBuilder.FromRings(Rings, true);
        path.FillType = SKPathFillType.EvenOdd;
        // Bounds cover the points of every ring.
        bounds = Rings.Count != 0 ? Aabb.FromPoints(Rings.SelectMany(ring => ring).ToArray()) : Aabb.Empty;
    }
}
