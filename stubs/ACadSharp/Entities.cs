// A stand-in for ACadSharp's entities, written for this project: only the entities and members
// CadImport calls. Angles are in radians, points as the DXF file holds them.
using ACadSharp.Tables;
using CSMath;

namespace ACadSharp.Entities;

public abstract class Entity
{
    /// <summary>The DXF entity type, e.g. "LINE".</summary>
    public string ObjectName { get; init; } = "";
    public Layer Layer { get; init; } = null!;
    public bool IsInvisible { get; init; }
}

public sealed class Line : Entity
{
    public XYZ StartPoint { get; init; }
    public XYZ EndPoint { get; init; }
}

public class Circle : Entity
{
    public XYZ Center { get; init; }
    public double Radius { get; init; }
    public XYZ Normal { get; init; } = new(0, 0, 1);
}

public sealed class Arc : Circle
{
    public double StartAngle { get; init; }
    public double EndAngle { get; init; }

    /// <summary>The counter-clockwise angle from start to end, in (0, 2π].</summary>
    public double Sweep
    {
        get
        {
            var sweep = (EndAngle - StartAngle) % (2 * Math.PI);
            return sweep <= 0 ? sweep + 2 * Math.PI : sweep;
        }
    }
}

public sealed class LwPolyline : Entity
{
    public List<Vertex> Vertices { get; } = [];
    public double Elevation { get; init; }
    public bool IsClosed { get; init; }
    public XYZ Normal { get; init; } = new(0, 0, 1);

    public sealed class Vertex
    {
        public XY Location { get; internal set; }
        public double Bulge { get; internal set; }
    }
}

/// <summary>A vertex of a POLYLINE.</summary>
public sealed class Vertex
{
    public XYZ Location { get; init; }
    public double Bulge { get; init; }
}

public sealed class Polyline2D : Entity
{
    public List<Vertex> Vertices { get; } = [];
    public double Elevation { get; init; }
    public bool IsClosed { get; init; }
    public XYZ Normal { get; init; } = new(0, 0, 1);
}

public sealed class Polyline3D : Entity
{
    public List<Vertex> Vertices { get; } = [];
    public bool IsClosed { get; init; }
}

public class TextEntity : Entity
{
    /// <summary>The first alignment point, in the entity's object coordinate system.</summary>
    public XYZ InsertPoint { get; init; }
    public string Value { get; init; } = "";
    public double Height { get; init; }
    public double Rotation { get; init; }
    public XYZ Normal { get; init; } = new(0, 0, 1);
}

public sealed class AttributeEntity : TextEntity
{
    public string Tag { get; init; } = "";
}

public sealed class MText : Entity
{
    public XYZ InsertPoint { get; init; }

    /// <summary>The text with its formatting codes, as the file holds it.</summary>
    public string Value { get; init; } = "";
    public double Height { get; init; }
    public double Rotation { get; init; }
    public XYZ Normal { get; init; } = new(0, 0, 1);

    /// <summary>The text without formatting codes; paragraph breaks become line breaks.</summary>
    public string PlainText
    {
        get
        {
            var text = new System.Text.StringBuilder();
            for (var i = 0; i < Value.Length; i++)
            {
                var c = Value[i];
                if (c is '{' or '}') continue;
                if (c != '\\' || i + 1 == Value.Length) { text.Append(c); continue; }
                var code = Value[++i];
                switch (code)
                {
                    case 'P': text.Append('\n'); break;
                    case '~': text.Append('\u00A0'); break;
                    case '\\' or '{' or '}': text.Append(code); break;
                    case 'L' or 'l' or 'O' or 'o' or 'K' or 'k': break;
                    // Stacked fractions "\S1^2;" or "\S1/2;" read as "1/2".
                    case 'S':
                        var stackEnd = Value.IndexOf(';', i);
                        if (stackEnd < 0) stackEnd = Value.Length;
                        text.Append(Value[(i + 1)..stackEnd].Replace('^', '/').Replace('#', '/'));
                        i = stackEnd;
                        break;
                    // Codes with an argument up to ';': font, height, width, colour, tracking, slant…
                    case 'A' or 'C' or 'c' or 'F' or 'f' or 'H' or 'Q' or 'T' or 'W' or 'p':
                        var end = Value.IndexOf(';', i);
                        i = end < 0 ? Value.Length : end;
                        break;
                    default: text.Append('\\').Append(code); break;
                }
            }
            return text.ToString();
        }
    }
}

public sealed class Insert : Entity
{
    /// <summary>The inserted block; set once every block of the file is known.</summary>
    public BlockRecord Block { get; internal set; } = null!;
    public List<AttributeEntity> Attributes { get; } = [];
    public XYZ InsertPoint { get; init; }
    public XYZ Normal { get; init; } = new(0, 0, 1);
    public double Rotation { get; init; }
    public double XScale { get; init; } = 1;
    public double YScale { get; init; } = 1;
    public double ZScale { get; init; } = 1;
    public int ColumnCount { get; init; } = 1;
    public int RowCount { get; init; } = 1;

    /// <summary>True for an array insertion (MINSERT) of more than one copy.</summary>
    public bool IsMultiple => ColumnCount > 1 || RowCount > 1;

    /// <summary>The clip boundary, when the insertion is clipped.</summary>
    public SpatialFilter? SpatialFilter { get; internal set; }
}
