/*
 * Turns a DWG or DXF plan into a validated CadDrawing of layered strokes, text labels, sorted
 * warnings and the layers to hide at first. Read opens and size-checks the file, then passes the
 * parsed document to FromDocument, which runs a fresh Extractor. The Extractor walks model-space
 * entities recursively and descends into block insertions with a composed Affine transform. Arcs,
 * circles and polyline bulges become sampled polylines. Unsupported or unsafe input is either
 * skipped with a warning or rejected with InvalidDataException once a count or depth limit is
 * passed.
 */
using System.Collections.Immutable;
using ACadSharp;
using ACadSharp.Entities;
using ACadSharp.IO;
using ACadSharp.Tables;
using ACadSharp.Types.Units;
using CSMath;
using ZenriZo.Domain.Model;

namespace ZenriZo.Export;

/// <summary>Reads bounded DWG/DXF plan geometry into validated semantic primitives.</summary>
public static class CadImport
{
    /// <summary>
    /// 16 MiB, that is 16,777,216 bytes; Read checks this before any parsing.
    /// </summary>
    public const long MaximumFileBytes = 16L * 1024 * 1024;

    public static CadDrawing Read(string path)
    {
        using var input = File.OpenRead(path);
        // Empty files are rejected here too, not only oversized ones.
        if (input.Length <= 0 || input.Length > MaximumFileBytes) throw new InvalidDataException("CAD input exceeds the supported file size.");
        var notices = new List<string>();
        // Only a ".dwg" extension, in any letter case, selects the DWG reader; every other
        // extension goes to the DXF reader. Reader notices are capped at 100, each cut to 1000
        // characters.
        var document = Path.GetExtension(path).Equals(".dwg", StringComparison.OrdinalIgnoreCase)
            ? DwgReader.Read(input, (_, args) => { if (notices.Count < 100) notices.Add(args.Message.Length <= 1000 ? args.Message : args.Message[..1000]); })
            : DxfReader.Read(input, (_, args) => { if (notices.Count < 100) notices.Add(args.Message.Length <= 1000 ? args.Message : args.Message[..1000]); });
        return FromDocument(document, Path.GetFileName(path), notices);
    }

    /// <summary>
    /// Each call gets its own Extractor, because the extractor keeps per-drawing lists and
    /// counters.
    /// </summary>
    public static CadDrawing FromDocument(CadDocument document, string sourceName, IReadOnlyList<string>? notifications = null)
        => new Extractor().Read(document, sourceName, notifications);

    /// <summary>
    /// Millimetres per drawing unit, so 1 inch gives 25.4. Units outside this list, such as
    /// unitless drawings, give null and leave the scale unknown.
    /// </summary>
    private static decimal? Scale(UnitsType units) => units switch
    {
        UnitsType.Millimeters => 1m,
        UnitsType.Centimeters => 10m,
        UnitsType.Decimeters => 100m,
        UnitsType.Meters => 1000m,
        UnitsType.Inches => 25.4m,
        UnitsType.Feet => 304.8m,
        UnitsType.Yards => 914.4m,
        _ => null
    };

    /// <summary>
    /// Single-use walker. Its lists, cycle set and counters build up across one Read call, which is
    /// why FromDocument never reuses an instance.
    /// </summary>
    private sealed class Extractor
    {
        private readonly List<CadStroke> strokes = [];
        private readonly List<CadLabel> labels = [];
        /// <summary>
        /// A set, so a warning repeated for many entities appears only once.
        /// </summary>
        private readonly HashSet<string> warnings = new(StringComparer.Ordinal);
        /// <summary>
        /// Holds the chain of blocks currently being expanded, not every block ever seen. It is
        /// used only to detect cycles.
        /// </summary>
        private readonly HashSet<BlockRecord> blocks = [];
        /// <summary>
        /// Entities visited, skipped ones included; Entity throws once this passes 100000.
        /// </summary>
        private int visited;
        /// <summary>
        /// Running vertex total across all strokes, limited to 200000.
        /// </summary>
        private long points;

        public CadDrawing Read(CadDocument document, string name, IReadOnlyList<string>? notifications)
        {
            // Reader notices go through Warn, so they share its 500-entry cap and duplicate
            // removal.
            foreach (var notification in notifications ?? []) Warn(notification);
            foreach (var entity in document.Entities) Entity(entity, Affine.Identity, null, 0);
            // Warnings are sorted with ordinal comparison, so the same input always gives the same
            // warning order.
            var drawing = new CadDrawing(name, document.Header.InsUnits.ToString(), Scale(document.Header.InsUnits), [.. strokes], [.. labels], [.. warnings.Order(StringComparer.Ordinal)])
            {
                InitiallyHiddenLayers = ImmutableHashSet.Create(document.Layers
                    .Where(layer => !layer.IsOn || layer.Flags.HasFlag(LayerFlags.Frozen))
                    .Select(layer => layer.Name).ToArray())
            };
            if (!drawing.IsValid) throw new InvalidDataException("CAD drawing data is invalid or exceeds the supported limits.");
            return drawing;
        }

        private void Warn(string message)
        {
            // New messages are dropped once 500 distinct warnings exist.
            if (warnings.Count < 500) warnings.Add(message.Length <= 1000 ? message : message[..1000]);
        }

        private void Entity(Entity entity, Affine transform, string? inherited, int depth)
        {
            // Top-level entities start at depth 0, so blocks may nest 32 levels before this
            // throws.
            if (++visited > 100000 || depth > 32) throw new InvalidDataException("CAD entities or block depth exceed the supported limit.");
            if (entity.IsInvisible) { Warn("Skipped invisible CAD entities."); return; }
            // Entities on layer "0" inside a block take the layer of the insertion that placed
            // them. At top level, inherited is null, so they stay on "0".
            var layer = entity.Layer.Name == "0" && inherited != null ? inherited : entity.Layer.Name;
            switch (entity)
            {
                case Insert insert:
                    if (!insert.Layer.IsOn || insert.Layer.Flags.HasFlag(LayerFlags.Frozen)) { Warn("Skipped block on a hidden layer; enable the layer before import."); break; }
                    if (!Planar(insert.Normal)) { Warn("Skipped non-planar block insertion."); break; }
                    if (insert.IsMultiple) { Warn("Skipped array insertion; expand the array before import."); break; }
                    if (insert.SpatialFilter != null) { Warn("Skipped clipped block; expand and clip it before import."); break; }
                    // Add fails if this block is already being expanded further up the chain. The
                    // finally removes it again, so the same block can still be inserted repeatedly
                    // side by side.
                    if (!blocks.Add(insert.Block)) { Warn("Skipped cyclic block reference."); break; }
                    try
                    {
                        // Compose applies the insertion's own transform first and then the
                        // enclosing one.
                        var child = transform.Compose(Affine.For(insert));
                        foreach (var item in insert.Block.Entities) Entity(item, child, layer, depth + 1);
                        // Attributes get the enclosing transform, not the block's, so their stored
                        // positions are placed directly in the insert's parent space.
                        foreach (var attribute in insert.Attributes) Entity(attribute, transform, layer, depth + 1);
                    }
                    finally { blocks.Remove(insert.Block); }
                    break;
                case Line line: Stroke(layer, [transform.Point(line.StartPoint), transform.Point(line.EndPoint)], false, false); break;
                case Arc arc when !Planar(arc.Normal): Warn("Skipped non-planar arc."); break;
                case Arc arc: Stroke(layer, Curve(arc.Center, arc.Radius, arc.StartAngle, arc.Sweep, arc.Normal, transform), false, true); break;
                case Circle circle when !Planar(circle.Normal): Warn("Skipped non-planar circle."); break;
                case Circle circle: Stroke(layer, Curve(circle.Center, circle.Radius, 0, Math.PI * 2, circle.Normal, transform), true, true); break;
                case LwPolyline polyline when !Planar(polyline.Normal): Warn("Skipped non-planar lightweight polyline."); break;
                case LwPolyline polyline: Polyline(layer, polyline.Vertices.Select(vertex => (new XYZ(vertex.Location.X, vertex.Location.Y, polyline.Elevation), vertex.Bulge)).ToArray(), polyline.IsClosed, polyline.Normal, transform); break;
                case Polyline2D polyline when !Planar(polyline.Normal): Warn("Skipped non-planar 2D polyline."); break;
                case Polyline2D polyline: Polyline(layer, polyline.Vertices.Select(vertex => (new XYZ(vertex.Location.X, vertex.Location.Y, polyline.Elevation), vertex.Bulge)).ToArray(), polyline.IsClosed, polyline.Normal, transform); break;
                // 3D polylines skip the planarity and OCS handling; their vertices are taken as
                // world coordinates.
                case Polyline3D polyline: Stroke(layer, polyline.Vertices.Select(vertex => transform.Point(vertex.Location)).ToArray(), polyline.IsClosed, false); break;
                case TextEntity text when !Planar(text.Normal): Warn("Skipped non-planar text."); break;
                // Single-line text positions are mirrored from object coordinates when the normal
                // points down. MText positions below are used as they are.
                case TextEntity text: Label(layer, transform.Point(Ocs(text.InsertPoint, text.Normal)), text.Value, text.Height, text.Rotation, transform); break;
                case MText text when !Planar(text.Normal): Warn("Skipped non-planar multiline text."); break;
                case MText text: Label(layer, transform.Point(text.InsertPoint), text.PlainText, text.Height, text.Rotation, transform); break;
                default: Warn("Unsupported entity: " + entity.ObjectName + "."); break;
            }
        }

        /// <summary>
        /// Rejects primitives with fewer than two points, so a closed single-vertex polyline ends
        /// up here as a warning rather than a stroke.
        /// </summary>
        private void Stroke(string layer, IEnumerable<CadPoint> pointsToAdd, bool closed, bool curved)
        {
            var vertices = pointsToAdd.ToImmutableArray();
            if (vertices.Length < 2) { Warn("Skipped an empty CAD primitive."); return; }
            var stroke = new CadStroke(layer, vertices, closed, curved);
            // Because of short-circuit evaluation, the point total only grows once the stroke is
            // valid.
            if (!stroke.IsValid || (points += vertices.Length) > 200000 || strokes.Count >= 50000) throw new InvalidDataException("CAD geometry exceeds the supported limits.");
            // Z values are kept and only flagged; nothing here flattens them.
            if (vertices.Any(point => Math.Abs(point.Z) > 1e-6)) Warn("Geometry contains non-zero Z; projection to plan must be chosen explicitly.");
            if (curved) Warn("Curves are sampled as reference polylines at up to 2.5-degree steps.");
            strokes.Add(stroke);
        }

        private void Label(string layer, CadPoint point, string text, double height, double rotation, Affine transform)
        {
            if (text.Length > 4000) { Warn("CAD text was truncated to 4000 characters."); text = text[..4000]; }
            // Pushes the unit vector of the text angle through the transform, so block rotation
            // and mirroring turn the label. The result is in degrees, while the input rotation is
            // in radians.
            var direction = transform.Direction(Math.Cos(rotation), Math.Sin(rotation));
            // Height is scaled by the length of the transformed Y axis. For an insertion with
            // YScale 2 and no rotation, C=0 and D=2, so the height doubles.
            var label = new CadLabel(layer, point, text, height * transform.VerticalScale, Math.Atan2(direction.dy, direction.dx) * 180 / Math.PI);
            if (Math.Abs(point.Z) > 1e-6) Warn("Text contains non-zero Z; projection to plan must be chosen explicitly.");
            if (!label.IsValid || labels.Count >= 10000) throw new InvalidDataException("CAD text exceeds the supported limits.");
            labels.Add(label);
        }

        /// <summary>
        /// Expands a bulged polyline into points. Each bulge is tan(sweep/4): positive bulges turn
        /// counterclockwise and a bulge of 1 is a half circle.
        /// </summary>
        private void Polyline(string layer, (XYZ point, double bulge)[] vertices, bool closed, XYZ normal, Affine transform)
        {
            if (vertices.Length > 4096) throw new InvalidDataException("CAD polyline has too many vertices.");
            var output = new List<CadPoint>();
            // A closed polyline has one extra segment, from the last vertex back to the first.
            // With no vertices the loop does not run and Stroke warns about an empty primitive.
            var count = closed ? vertices.Length : vertices.Length - 1;
            var hasCurve = false;
            for (var index = 0; index < count; index++)
            {
                var current = vertices[index];
                var next = vertices[(index + 1) % vertices.Length].point;
                // The first vertex is added once. Every segment then adds only its end point, or
                // its arc samples after the start point.
                if (index == 0) output.Add(transform.Point(Ocs(current.point, normal)));
                var bulge = current.bulge;
                if (!double.IsFinite(bulge) || Math.Abs(bulge) > 1e6) throw new InvalidDataException("CAD bulge is invalid.");
                if (Math.Abs(bulge) < 1e-10) { output.Add(transform.Point(Ocs(next, normal))); continue; }
                var dx = next.X - current.point.X;
                var dy = next.Y - current.point.Y;
                var chord = Math.Sqrt(dx * dx + dy * dy);
                // A bulged segment between coincident vertices adds nothing; the point is already
                // in the output.
                if (chord < 1e-10) continue;
                hasCurve = true;
                // The centre lies on the chord's perpendicular bisector. For (0,0) to (2,0) with
                // bulge 1, dx=2 and dy=0, so the centre is (1,0).
                var center = new XYZ((current.point.X + next.X) / 2 - dy * (1 - bulge * bulge) / (4 * bulge), (current.point.Y + next.Y) / 2 + dx * (1 - bulge * bulge) / (4 * bulge), current.point.Z);
                // In the same example, the radius is 2*(1+1)/4 = 1.
                var radius = chord * (1 + bulge * bulge) / (4 * Math.Abs(bulge));
                var start = Math.Atan2(current.point.Y - center.Y, current.point.X - center.X);
                // Sweep 4*atan(1) = π from start angle π, which passes through (1,-1). Skip(1)
                // drops the sample that repeats the current vertex.
                output.AddRange(Curve(center, radius, start, 4 * Math.Atan(bulge), normal, transform).Skip(1));
                if (output.Count > 4096) throw new InvalidDataException("Sampled CAD curve has too many vertices.");
            }
            // In a closed polyline the final segment ends on the first point, which the closed
            // flag already implies, so that duplicate is removed.
            if (closed && output.Count > 1) output.RemoveAt(output.Count - 1);
            Stroke(layer, output, closed, hasCurve);
        }

        /// <summary>
        /// Points are sampled in object coordinates around the centre, mirrored by Ocs for downward
        /// normals, and then transformed.
        /// </summary>
        private static IEnumerable<CadPoint> Curve(XYZ centre, double radius, double start, double sweep, XYZ normal, Affine transform)
        {
            if (!double.IsFinite(radius) || radius <= 0 || !double.IsFinite(start) || !double.IsFinite(sweep)) throw new InvalidDataException("CAD curve parameters are invalid.");
            // Uses steps of π/72 (2.5 degrees), with 2 to 512 segments. A full circle gives 144
            // segments, so 145 points, with both ends included.
            var count = Math.Clamp((int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 72)), 2, 512);
            for (var index = 0; index <= count; index++)
            {
                var angle = start + sweep * index / count;
                yield return transform.Point(Ocs(new XYZ(centre.X + radius * Math.Cos(angle), centre.Y + radius * Math.Sin(angle), centre.Z), normal));
            }
        }

        /// <summary>
        /// Accepts only normals of (0,0,1) or (0,0,-1), within 1e-8.
        /// </summary>
        private static bool Planar(XYZ normal) => Math.Abs(normal.X) < 1e-8 && Math.Abs(normal.Y) < 1e-8 && Math.Abs(Math.Abs(normal.Z) - 1) < 1e-8;
        /// <summary>
        /// For a (0,0,-1) normal, the arbitrary axis rule gives object axes (-1,0,0), (0,1,0) and
        /// (0,0,-1), so X and Z change sign.
        /// </summary>
        private static XYZ Ocs(XYZ point, XYZ normal) => normal.Z < 0 ? new(-point.X, point.Y, -point.Z) : point;
    }

    /// <summary>
    /// A 2D linear map [A C; B D] plus translation (X,Y), applied as x' = A·x + C·y + X. Z is
    /// handled separately as ZScale·z + Z.
    /// </summary>
    private readonly record struct Affine(double A, double B, double C, double D, double X, double Y, double ZScale, double Z)
    {
        public static Affine Identity => new(1, 0, 0, 1, 0, 0, 1, 0);
        /// <summary>
        /// The length of the transformed unit Y vector.
        /// </summary>
        public double VerticalScale => Math.Sqrt(C * C + D * D);
        public (double dx, double dy) Direction(double x, double y) => (A * x + C * y, B * x + D * y);
        public CadPoint Point(XYZ point) => new(A * point.X + C * point.Y + X, B * point.X + D * point.Y + Y, ZScale * point.Z + Z);
        /// <summary>
        /// Returns this ∘ child, so the child transform is applied first. Z scales multiply and Z
        /// offsets chain in the same way.
        /// </summary>
        public Affine Compose(Affine child) => new(A * child.A + C * child.B, B * child.A + D * child.B, A * child.C + C * child.D, B * child.C + D * child.D, A * child.X + C * child.Y + X, B * child.X + D * child.Y + Y, ZScale * child.ZScale, ZScale * child.Z + Z);

        /// <summary>
        /// Maps the block's base point onto the insertion point, after X/Y scale, then rotation,
        /// then a mirror for downward normals.
        /// </summary>
        public static Affine For(Insert insert)
        {
            var cos = Math.Cos(insert.Rotation);
            var sin = Math.Sin(insert.Rotation);
            var basePoint = insert.Block.BlockEntity.BasePoint;
            // A downward normal negates the X row, ZScale and the Z offset, matching the mirroring
            // done by Ocs.
            var mirror = insert.Normal.Z < 0 ? -1 : 1;
            var a = cos * insert.XScale * mirror;
            var b = sin * insert.XScale;
            var c = -sin * insert.YScale * mirror;
            var d = cos * insert.YScale;
            // The translation subtracts the mapped base point. Putting the base point into Point
            // therefore gives exactly (mirror·InsertPoint.X, InsertPoint.Y, mirror·InsertPoint.Z).
            return new(a, b, c, d, insert.InsertPoint.X * mirror - a * basePoint.X - c * basePoint.Y, insert.InsertPoint.Y - b * basePoint.X - d * basePoint.Y, insert.ZScale * mirror, insert.InsertPoint.Z * mirror - insert.ZScale * mirror * basePoint.Z);
        }
    }
}
