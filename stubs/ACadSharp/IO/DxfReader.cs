// A stand-in for ACadSharp's DxfReader, written for this project. It reads ASCII DXF: the $INSUNITS
// header variable, the LAYER table, block definitions and the entities CadImport handles (LINE,
// CIRCLE, ARC, LWPOLYLINE, POLYLINE, TEXT, MTEXT, INSERT with ATTRIBs), and clip filters of
// insertions. Everything else it skips and reports through the notification handler.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using ACadSharp.Entities;
using ACadSharp.Tables;
using ACadSharp.Types.Units;
using CSMath;

namespace ACadSharp.IO;

public static class DxfReader
{
    public static CadDocument Read(Stream stream, NotificationEventHandler? notification = null)
        => new Parser(Pairs(stream), notification).Read();

    /// <summary>The file as (group code, value) pairs, comments (999) left out.</summary>
    private static List<(int Code, string Value)> Pairs(Stream stream)
    {
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        var bytes = buffer.ToArray();
        // A binary DXF is refused with this exception in this stub, while ACadSharp's DxfReader
        // reads binary DXF as well as ASCII.
        if (bytes.AsSpan().StartsWith("AutoCAD Binary DXF"u8))
            throw new NotSupportedException("Binary DXF files cannot be read by this build. Save the drawing as ASCII DXF.");
        var lines = Decode(bytes).Split('\n');
        var pairs = new List<(int, string)>();
        for (var i = 0; i + 1 < lines.Length; i += 2)
        {
            if (!int.TryParse(lines[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out var code))
                throw new InvalidDataException($"Not an ASCII DXF file: line {i + 1} holds no group code.");
            var value = lines[i + 1].TrimEnd('\r');
            if (code == 999) continue;
            // Characters outside the file's code page are written as \U+XXXX.
            if (value.Contains("\\U+", StringComparison.Ordinal))
                value = Regex.Replace(value, @"\\U\+([0-9A-Fa-f]{4})", match => ((char)int.Parse(match.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToString());
            pairs.Add((code, value));
            if (code == 0 && value.Trim() == "EOF") break;
        }
        if (pairs.Count == 0 || pairs[0].Item1 != 0) throw new InvalidDataException("Not an ASCII DXF file.");
        return pairs;
    }

    /// <summary>
    /// DXF of AutoCAD 2007 and later is UTF-8; older files use the ANSI code page named by
    /// $DWGCODEPAGE.
    /// </summary>
    private static string Decode(byte[] bytes)
    {
        try { return new UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF'); }
        catch (DecoderFallbackException) { }
        var latin = Encoding.Latin1.GetString(bytes);
        var page = Regex.Match(latin, @"\$DWGCODEPAGE\s*\n\s*3\s*\n\s*ANSI_(\d+)");
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        try { return Encoding.GetEncoding(page.Success ? int.Parse(page.Groups[1].Value, CultureInfo.InvariantCulture) : 1252).GetString(bytes); }
        catch (Exception exception) when (exception is ArgumentException or NotSupportedException) { return latin; }
    }

    private sealed class Parser(List<(int Code, string Value)> pairs, NotificationEventHandler? notification)
    {
        private readonly CadDocument document = new();
        private readonly Dictionary<string, Layer> layers = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, BlockRecord> blocks = new(StringComparer.OrdinalIgnoreCase);
        private readonly List<(Insert Insert, string Block, string? Dictionary, List<Entity> Owner)> inserts = [];
        private readonly Dictionary<string, (string Type, Dictionary<string, string> Entries)> objects = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> skipped = new(StringComparer.Ordinal);
        private int index;

        public CadDocument Read()
        {
            Layer("0");
            while (index < pairs.Count)
            {
                var (type, fields) = Next();
                if (type == "EOF") break;
                if (type != "SECTION") continue;
                switch (Text(fields, 2)?.Trim())
                {
                    case "HEADER": Header(fields); break;
                    case "TABLES": Tables(); break;
                    case "BLOCKS": Blocks(); break;
                    case "ENTITIES": Entities(document.entities, modelSpace: true); Next(); break;
                    case "OBJECTS": Objects(); break;
                    default: while (index < pairs.Count && Next().Type != "ENDSEC") { } break;
                }
            }
            Resolve();
            foreach (var (what, count) in skipped)
                notification?.Invoke(this, new NotificationEventArgs($"Skipped {count} {what}."));
            return document;
        }

        /// <summary>One record: the type after group 0 and the groups up to the next 0.</summary>
        private (string Type, List<(int Code, string Value)> Fields) Next()
        {
            var type = pairs[index++].Value.Trim();
            var fields = new List<(int, string)>();
            var embedded = false;
            // Groups after 101 belong to an embedded object (MTEXT columns) and would override
            // the entity's own.
            for (; index < pairs.Count && pairs[index].Code != 0; index++)
                if (!(embedded |= pairs[index].Code == 101)) fields.Add(pairs[index]);
            return (type, fields);
        }

        private string Peek => index < pairs.Count ? pairs[index].Value.Trim() : "EOF";

        private void Header(List<(int Code, string Value)> fields)
        {
            // The header's variables are all groups of the SECTION record: 9 names one, the next
            // group holds its value.
            for (var i = 0; i + 1 < fields.Count; i++)
                if (fields[i] is (9, var name) && name.Trim() == "$INSUNITS")
                    document.Header.InsUnits = (UnitsType)Number(fields[i + 1].Value, 70);
            Next();
        }

        private void Tables()
        {
            while (index < pairs.Count)
            {
                var (type, fields) = Next();
                if (type == "ENDSEC") return;
                // Only LAYER entries are read, and of a layer only its on state and flags, not its
                // colour; ACadSharp also reads the other tables, such as line types and text
                // styles.
                if (type != "LAYER") continue;
                var layer = Layer(Text(fields, 2)?.Trim() ?? "0");
                layer.IsOn = Integer(fields, 62, 7) >= 0;
                layer.Flags = (LayerFlags)(Integer(fields, 70, 0) & 7);
            }
        }

        private void Blocks()
        {
            while (index < pairs.Count)
            {
                var (type, fields) = Next();
                if (type == "ENDSEC") return;
                if (type != "BLOCK") continue;
                var name = Text(fields, 2)?.Trim() ?? "";
                var block = new BlockRecord(name, new Block(Point(fields, 10)));
                // Flag 4: an external reference, whose drawing lives in another file.
                if ((Integer(fields, 70, 0) & 4) != 0) Skip("external reference blocks (their drawings are in other files)");
                Entities(block.Entities, modelSpace: false);
                if (Peek == "ENDBLK") Next();
                blocks[name] = block;
            }
        }

        private void Entities(List<Entity> owner, bool modelSpace)
        {
            while (index < pairs.Count && Peek is not ("ENDSEC" or "ENDBLK" or "EOF"))
            {
                var (type, fields) = Next();
                var entity = Entity(type, fields, owner);
                if (entity is null) continue;
                // Group 67 = 1: the entity belongs to a paper-space layout.
                if (modelSpace && Integer(fields, 67, 0) == 1) { Skip("paper-space entities (only model space is read)"); continue; }
                owner.Add(entity);
            }
        }

        private Entity? Entity(string type, List<(int Code, string Value)> fields, List<Entity> owner)
        {
            var layer = Layer(Text(fields, 8)?.Trim() is { Length: > 0 } name ? name : "0");
            var invisible = Integer(fields, 60, 0) == 1;
            switch (type)
            {
                case "LINE":
                    return new Line { ObjectName = type, Layer = layer, IsInvisible = invisible, StartPoint = Point(fields, 10), EndPoint = Point(fields, 11) };
                case "CIRCLE":
                    return new Circle { ObjectName = type, Layer = layer, IsInvisible = invisible, Center = Point(fields, 10), Radius = Real(fields, 40, 0), Normal = Normal(fields) };
                case "ARC":
                    return new Arc
                    {
                        ObjectName = type, Layer = layer, IsInvisible = invisible, Center = Point(fields, 10), Radius = Real(fields, 40, 0), Normal = Normal(fields),
                        StartAngle = Radians(Real(fields, 50, 0)), EndAngle = Radians(Real(fields, 51, 360))
                    };
                case "LWPOLYLINE":
                    var light = new LwPolyline { ObjectName = type, Layer = layer, IsInvisible = invisible, Elevation = Real(fields, 38, 0), IsClosed = (Integer(fields, 70, 0) & 1) != 0, Normal = Normal(fields) };
                    // Each vertex starts with its group 10; its 20 and 42 follow.
                    foreach (var (code, value) in fields)
                    {
                        if (code == 10) light.Vertices.Add(new LwPolyline.Vertex { Location = new XY(Number(value, code), 0) });
                        else if (code == 20 && light.Vertices.Count > 0) light.Vertices[^1].Location = light.Vertices[^1].Location with { Y = Number(value, code) };
                        else if (code == 42 && light.Vertices.Count > 0) light.Vertices[^1].Bulge = Number(value, code);
                    }
                    return light;
                case "POLYLINE":
                    return Polyline(type, fields, layer, invisible);
                case "TEXT":
                    return new TextEntity
                    {
                        ObjectName = type, Layer = layer, IsInvisible = invisible, InsertPoint = Point(fields, 10), Value = Text(fields, 1) ?? "",
                        Height = Real(fields, 40, 0), Rotation = Radians(Real(fields, 50, 0)), Normal = Normal(fields)
                    };
                case "MTEXT":
                    // The text runs through groups 3 and ends in group 1. The rotation is group 50
                    // in radians or the direction in group 11; the later one counts.
                    var rotation = fields.FindLastIndex(field => field.Code == 50) > fields.FindLastIndex(field => field.Code == 11) || !fields.Exists(field => field.Code == 11)
                        ? Real(fields, 50, 0)
                        : Math.Atan2(Real(fields, 21, 0), Real(fields, 11, 1));
                    return new MText
                    {
                        ObjectName = type, Layer = layer, IsInvisible = invisible, InsertPoint = Point(fields, 10), Height = Real(fields, 40, 0), Rotation = rotation, Normal = Normal(fields),
                        Value = string.Concat(fields.Where(field => field.Code == 3).Select(field => field.Value)) + (Text(fields, 1) ?? "")
                    };
                case "INSERT":
                    var insert = new Insert
                    {
                        ObjectName = type, Layer = layer, IsInvisible = invisible, InsertPoint = Point(fields, 10), Normal = Normal(fields),
                        XScale = Real(fields, 41, 1), YScale = Real(fields, 42, 1), ZScale = Real(fields, 43, 1), Rotation = Radians(Real(fields, 50, 0)),
                        ColumnCount = Integer(fields, 70, 1), RowCount = Integer(fields, 71, 1)
                    };
                    // Group 66 = 1: ATTRIB records follow, closed by SEQEND.
                    while (Integer(fields, 66, 0) == 1 && Peek == "ATTRIB")
                    {
                        var (attributeType, attribute) = Next();
                        insert.Attributes.Add(new AttributeEntity
                        {
                            ObjectName = attributeType, Layer = Layer(Text(attribute, 8)?.Trim() is { Length: > 0 } attributeLayer ? attributeLayer : "0"),
                            // Attribute flag 1: an invisible attribute.
                            IsInvisible = Integer(attribute, 60, 0) == 1 || (Integer(attribute, 70, 0) & 1) != 0,
                            InsertPoint = Point(attribute, 10), Value = Text(attribute, 1) ?? "", Tag = Text(attribute, 2) ?? "",
                            Height = Real(attribute, 40, 0), Rotation = Radians(Real(attribute, 50, 0)), Normal = Normal(attribute)
                        });
                    }
                    if (Integer(fields, 66, 0) == 1 && Peek == "SEQEND") Next();
                    var dictionary = fields.FindIndex(field => field is (102, "{ACAD_XDICTIONARY"));
                    inserts.Add((insert, Text(fields, 2)?.Trim() ?? "", dictionary < 0 ? null : fields.Skip(dictionary).FirstOrDefault(field => field.Code == 360).Value, owner));
                    return insert;
                default:
                    // Entity types not listed above are dropped and only counted in this stub,
                    // while ACadSharp reads many more, among them HATCH, SPLINE, ELLIPSE and
                    // DIMENSION.
                    Skip(type + " entities (not read by this DXF reader)");
                    return null;
            }
        }

        /// <summary>A POLYLINE with its VERTEX records up to SEQEND: 2D, 3D, or a mesh that is skipped.</summary>
        private Entity? Polyline(string type, List<(int Code, string Value)> fields, Layer layer, bool invisible)
        {
            var flags = Integer(fields, 70, 0);
            var vertices = new List<Vertex>();
            while (Peek == "VERTEX")
            {
                var (_, vertex) = Next();
                // Vertex flag 16: a spline frame control point, not on the drawn line.
                if ((Integer(vertex, 70, 0) & 16) == 0)
                    vertices.Add(new Vertex { Location = Point(vertex, 10), Bulge = Real(vertex, 42, 0) });
            }
            if (Peek == "SEQEND") Next();
            var closed = (flags & 1) != 0;
            // Flags 16 and 64: polygon and polyface meshes.
            if ((flags & (16 | 64)) != 0) { Skip("POLYLINE meshes (not read by this DXF reader)"); return null; }
            Entity polyline = (flags & 8) != 0
                ? new Polyline3D { ObjectName = type, Layer = layer, IsInvisible = invisible, IsClosed = closed }
                : new Polyline2D { ObjectName = type, Layer = layer, IsInvisible = invisible, IsClosed = closed, Elevation = Real(fields, 30, 0), Normal = Normal(fields) };
            (polyline is Polyline3D three ? three.Vertices : ((Polyline2D)polyline).Vertices).AddRange(vertices);
            return polyline;
        }

        private void Objects()
        {
            while (index < pairs.Count)
            {
                var (type, fields) = Next();
                if (type == "ENDSEC") return;
                if (Text(fields, 5) is not { } handle) continue;
                // A dictionary lists its entries as a name (3) followed by the entry's handle (350/360).
                var entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var i = 0; i + 1 < fields.Count; i++)
                    if (fields[i].Code == 3 && fields[i + 1].Code is 350 or 360) entries[fields[i].Value.Trim()] = fields[i + 1].Value.Trim();
                objects[handle.Trim()] = (type, entries);
            }
        }

        /// <summary>Joins insertions to their blocks and clip filters once the whole file is read.</summary>
        private void Resolve()
        {
            foreach (var (insert, name, dictionary, owner) in inserts)
            {
                if (!blocks.TryGetValue(name, out var block)) { owner.Remove(insert); Skip("INSERT entities of undefined blocks"); continue; }
                insert.Block = block;
                // The clip of an insertion: its extension dictionary → ACAD_FILTER → SPATIAL.
                if (dictionary is not null && objects.TryGetValue(dictionary.Trim(), out var extension)
                    && extension.Entries.TryGetValue("ACAD_FILTER", out var filters) && objects.TryGetValue(filters, out var filter)
                    && filter.Entries.TryGetValue("SPATIAL", out var spatial) && objects.TryGetValue(spatial, out var clip) && clip.Type == "SPATIAL_FILTER")
                    insert.SpatialFilter = new SpatialFilter();
            }
        }

        private Layer Layer(string name)
        {
            if (layers.TryGetValue(name, out var layer)) return layer;
            layers[name] = layer = new Layer(name);
            document.layers.Add(layer);
            return layer;
        }

        private void Skip(string what) => skipped[what] = skipped.GetValueOrDefault(what) + 1;

        private static string? Text(List<(int Code, string Value)> fields, int code)
            => fields.FindIndex(field => field.Code == code) is var i and >= 0 ? fields[i].Value : null;

        private static double Real(List<(int Code, string Value)> fields, int code, double fallback)
            => Text(fields, code) is { } value ? Number(value, code) : fallback;

        private static int Integer(List<(int Code, string Value)> fields, int code, int fallback)
            => Text(fields, code) is { } value ? (int)Number(value, code) : fallback;

        private static double Number(string value, int code)
            => double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) && double.IsFinite(number)
                ? number
                : throw new InvalidDataException($"DXF group {code} holds \"{value.Trim()}\", not a number.");

        private static XYZ Point(List<(int Code, string Value)> fields, int code)
            => new(Real(fields, code, 0), Real(fields, code + 10, 0), Real(fields, code + 20, 0));

        private static XYZ Normal(List<(int Code, string Value)> fields)
            => new(Real(fields, 210, 0), Real(fields, 220, 0), Real(fields, 230, 1));

        private static double Radians(double degrees) => degrees * Math.PI / 180;
    }
}
