/*
 * Lays rectangular covering pieces over a surface polygon and works out how many must be bought.
 * Of rotates the surface into a frame aligned with the pieces. It then walks a herringbone lattice
 * or rows of a grid from an origin, clips each candidate rectangle to the surface and rotates the
 * clipped shape back to plan coordinates. Cut pieces marked reusable can be packed into
 * full-length bars to lower the purchase count. OptimizeOrigin reruns Of for shifted origins, and
 * Guard caps the work for both patterns.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;

namespace ZenriZo.Domain.Geometry;

/// <summary>Whole and cut covering pieces for one surface.</summary>
public sealed record SurfaceLayout(
    TilingSettings Settings,
    ImmutableArray<CoveringPiece> Pieces,
    int PurchasedPieces,
    LinearCut? Cut)
{
    /// <summary>
    /// Caps both the up-front estimate for each pattern and the running count of rectangles tried
    /// in Add.
    /// </summary>
    private const int MaximumPieces = 20_000;

    /// <summary>
    /// With piece sizes in millimetres, 34 pieces of 600 by 300 give 34 × 180,000 / 1,000,000 =
    /// 6.12 m².
    /// </summary>
    public decimal PurchaseSquareMetres =>
        PurchasedPieces * Settings.Length.Millimetres * Settings.Width.Millimetres / 1_000_000m;
    public int NarrowCuts => Pieces.Count(piece => !piece.IsWhole && piece.MinimumWidth < Settings.MinimumCut.ToDouble());

    public static SurfaceLayout OfRoom(DetectedRoom room, TilingSettings settings, RoomId? id = null) =>
        Of(Footprint(room), settings, id);

    public static Polygon Footprint(DetectedRoom room)
    {
        var factory = new GeometryFactory();
        static LinearRing Ring(GeometryFactory factory, IEnumerable<Vec2> points)
        {
            var array = points.Select(point => new Coordinate(point.X, point.Y)).ToArray();
            // Closes the ring by repeating the first point, so each ring needs at least one point.
            return factory.CreateLinearRing([.. array, array[0]]);
        }
        return factory.CreatePolygon(Ring(factory, room.Outline), room.Islands.Select(island => Ring(factory, island)).ToArray());
    }

    public static SurfaceLayout Of(NetTopologySuite.Geometries.Geometry surface, TilingSettings settings, RoomId? room = null)
    {
        if (!settings.IsValid) throw new ArgumentException("Covering dimensions and pattern are invalid.");
        var rotation = settings.Angle * Math.PI / 180;
        // Rotating by minus the laying angle lets every piece be an axis-aligned rectangle.
        var local = new AffineTransformation().Rotate(-rotation).Transform(surface);
        var envelope = local.EnvelopeInternal;
        if (local.IsEmpty) return new SurfaceLayout(settings, ImmutableArray<CoveringPiece>.Empty, 0, null);
        // A given origin is in plan coordinates, so it gets the same rotation as the surface.
        // Without one, the grid starts at the envelope's lower-left corner.
        var origin = settings.Origin is { } point ? new AffineTransformation().Rotate(-rotation).Transform(new Coordinate((double)point.X, (double)point.Y), new Coordinate()) : new Coordinate(envelope.MinX, envelope.MinY);
        var length = settings.Length.ToDouble();
        var width = settings.Width.ToDouble();
        var gap = settings.Gap.ToDouble();
        var pieces = new List<CoveringPiece>();
        var grownEnvelope = new Envelope(envelope);
        var tried = 0;

        // Clips one candidate rectangle at (x, y) to the surface and records it. Turned pieces
        // swap length and width.
        void Add(int row, int column, double x, double y, bool turned)
        {
            tried++;
            Guard(tried);
            var unit = WallFinishLayout.Rectangle(x, y, x + (turned ? width : length), y + (turned ? length : width));
            if (!unit.EnvelopeInternal.Intersects(grownEnvelope)) return;
            var shape = unit.Intersection(local);
            // Drops slivers that only touch the surface.
            if (shape.Area < 0.01) return;
            var bounds = shape.EnvelopeInternal;
            // A piece is whole only if the clipped shape fills its bounding box and its
            // width-direction extent still equals the piece width. A rectangle shortened along its
            // length is therefore a cut.
            var whole = Math.Abs(shape.Area - bounds.Area) < 0.1;
            var fullArea = Math.Abs(shape.Area - length * width) < 0.1;
            var sizeWhole = Math.Abs((turned ? bounds.Width : bounds.Height) - width) < 0.01;
            var cut = turned ? bounds.Height : bounds.Width;
            // The last argument estimates the narrowest width as area over the longer bounding
            // side: a 300 by 40 rectangle gives 12,000 / 300 = 40.
            pieces.Add(new CoveringPiece(row, column, turned, new AffineTransformation().Rotate(rotation).Transform(shape),
                Length.Round(cut), whole && sizeWhole, fullArea, shape.Area / Math.Max(bounds.Width, bounds.Height)));
        }
        if (settings.Pattern == TilingPattern.Herringbone)
        {
            var pitchLength = length + gap;
            var pitchWidth = width + gap;
            var corners = new[] { new Vec2(envelope.MinX - origin.X, envelope.MinY - origin.Y), new Vec2(envelope.MaxX - origin.X, envelope.MinY - origin.Y), new Vec2(envelope.MaxX - origin.X, envelope.MaxY - origin.Y), new Vec2(envelope.MinX - origin.X, envelope.MaxY - origin.Y) };
            // These invert the lattice mapping below, since x + y = 2u·pitchLength and y − x =
            // 2v·pitchWidth. The extra 2 on each side covers pieces whose cell corner lies outside
            // the envelope.
            var uMin = (int)Math.Floor(corners.Select(point => (point.X + point.Y) / (2 * pitchLength)).Min()) - 2;
            var uMax = (int)Math.Ceiling(corners.Select(point => (point.X + point.Y) / (2 * pitchLength)).Max()) + 2;
            var vMin = (int)Math.Floor(corners.Select(point => (point.Y - point.X) / (2 * pitchWidth)).Min()) - 2;
            var vMax = (int)Math.Ceiling(corners.Select(point => (point.Y - point.X) / (2 * pitchWidth)).Max()) + 2;
            // Checks two pieces per cell before any clipping, and the long cast keeps the product
            // from overflowing.
            Guard((long)(uMax - uMin + 1) * (vMax - vMin + 1) * 2);
            for (var u = uMin; u <= uMax; u++)
            for (var v = vMin; v <= vMax; v++)
            {
                var x = origin.X + u * pitchLength - v * pitchWidth;
                var y = origin.Y + u * pitchLength + v * pitchWidth;
                Add(u, v, x, y, false);
                // Each cell pairs an unturned piece with a turned one starting where the first
                // ends.
                Add(u, v, x + pitchLength, y, true);
            }
        }
        else
        {
            var firstRow = (int)Math.Floor((envelope.MinY - origin.Y) / (width + gap));
            var lastRow = (int)Math.Ceiling((envelope.MaxY - origin.Y) / (width + gap));
            // Estimates rows times columns, with three spare columns per row for stagger and
            // rounding.
            Guard((lastRow - firstRow + 1) * ((long)Math.Ceiling(envelope.Width / (length + gap)) + 3));
            for (var row = firstRow; row <= lastRow; row++)
            {
                // The fractional part of row × RowOffset shifts the row by that share of a pitch.
                // With RowOffset 0.5, row 3 gives 1.5 % 1 = 0.5, half a pitch. Negative rows keep
                // a negative remainder, and patterns other than Staggered get no shift.
                var offset = settings.Pattern == TilingPattern.Staggered ? row * (double)settings.RowOffset % 1 * (length + gap) : 0;
                var firstColumn = (int)Math.Floor((envelope.MinX - origin.X - offset) / (length + gap));
                var lastColumn = (int)Math.Ceiling((envelope.MaxX - origin.X - offset) / (length + gap));
                for (var column = firstColumn; column <= lastColumn; column++)
                    Add(row, column, origin.X + offset + column * (length + gap), origin.Y + row * (width + gap), false);
            }
        }

        var reusableWaste = pieces.Where(piece => piece.Reusable).ToArray();
        // Reusable cut lengths are packed into bars of the full piece length, so one bought piece
        // can supply several cuts.
        var reuseCut = settings.ReuseOffcuts && reusableWaste.Length > 0
            ? LinearCutting.Cut(reusableWaste.Select(piece => new LinearPiece(room, piece.CutLength)), settings.Length.Millimetres)
            : null;
        // For example, 40 pieces, 10 of them reusable and packed into 4 bars, give 4 + 30 = 34
        // bought.
        var purchased = reuseCut is null ? pieces.Count : reuseCut.BarCount + pieces.Count(piece => !piece.Reusable);
        return new SurfaceLayout(settings, [.. pieces], purchased, reuseCut);
    }

    /// <summary>Tries sixteen grid phases and keeps the one with the fewest narrow cuts, then the widest narrowest cut, then the fewest purchased pieces.</summary>
    public static TilingSettings OptimizeOrigin(NetTopologySuite.Geometries.Geometry surface, TilingSettings settings, RoomId? room = null)
    {
        var local = new AffineTransformation().Rotate(-settings.Angle * Math.PI / 180).Transform(surface);
        var envelope = local.EnvelopeInternal;
        var best = settings;
        (int Narrow, double WidestNarrowMillimetres, int Purchased)? bestScore = null;
        for (var u = 0; u < 4; u++)
        for (var v = 0; v < 4; v++)
        {
            // Steps the origin back by 0 to 3 quarter pitches along each local axis.
            var origin = new Coordinate(envelope.MinX - (settings.Length.ToDouble() + settings.Gap.ToDouble()) * u / 4,
                envelope.MinY - (settings.Width.ToDouble() + settings.Gap.ToDouble()) * v / 4);
            // Of rotates a given origin by minus the angle, so the local origin is rotated forward
            // here.
            origin = new AffineTransformation().Rotate(settings.Angle * Math.PI / 180).Transform(origin, new Coordinate());
            var candidate = settings with { Origin = PlanPoint.FromComputed(new Vec2(origin.X, origin.Y)) };
            var result = Of(surface, candidate, room);
            // With no cut pieces this is double.MaxValue, which scores best once negated.
            var widest = result.Pieces.Where(piece => !piece.IsWhole).Select(piece => piece.MinimumWidth).DefaultIfEmpty(double.MaxValue).Min();
            var score = (result.NarrowCuts, -widest, result.PurchasedPieces);
            // Tuples compare item by item, so narrow cuts decide first. Negating widest prefers a
            // wider narrowest cut, and the strict comparison keeps the earlier phase on ties.
            if (bestScore is null || score.CompareTo(bestScore.Value) < 0) (bestScore, best) = (score, candidate);
        }
        return best;
    }

    private static void Guard(long count)
    {
        if (count > MaximumPieces) throw new ArgumentException("The covering layout is too large; increase the piece dimensions.");
    }
}
