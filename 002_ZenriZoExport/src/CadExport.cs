using System.Globalization;
using System.Text;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Export;

/// <summary>
/// Writes a floor's planned layout as an ASCII DXF (R12) in millimetres: wall faces, openings, room
/// outlines with name and area, dimensions and fixture footprints, each kind on its own layer.
/// DXF's Y axis points up where the plan's points down, so Y is negated; read back as a CAD
/// reference at origin (0, 0) and 1 mm per unit, the drawing lies where the plan does.
/// </summary>
public static class CadExport
{
    public const string Walls = "Walls", Openings = "Openings", Rooms = "Rooms", Dimensions = "Dimensions", Fixtures = "Fixtures";

    public static void Write(Stream output, Project project, FloorId floor)
    {
        var level = project.Floor(floor);
        var plan = level.Active;
        var settings = project.Settings;
        var textHeight = 2.5 * settings.DrawingScale;
        using var dxf = new StreamWriter(output, new UTF8Encoding(false), leaveOpen: true) { NewLine = "\r\n" };
        void Pair(int code, string value) { dxf.WriteLine(code.ToString(CultureInfo.InvariantCulture)); dxf.WriteLine(value); }
        void Number(int code, double value) => Pair(code, value.ToString("0.######", CultureInfo.InvariantCulture));
        void Point(int code, Vec2 point) { Number(code, point.X); Number(code + 10, -point.Y); Number(code + 20, 0); }
        void Line(string layer, Vec2 from, Vec2 to) { Pair(0, "LINE"); Pair(8, layer); Point(10, from); Point(11, to); }
        void Polyline(string layer, IEnumerable<Vec2> points)
        {
            Pair(0, "POLYLINE"); Pair(8, layer); Pair(66, "1"); Pair(70, "1"); Point(10, Vec2.Zero);
            foreach (var point in points) { Pair(0, "VERTEX"); Pair(8, layer); Point(10, point); }
            Pair(0, "SEQEND"); Pair(8, layer);
        }
        void Text(string layer, Vec2 at, string text, double rotation = 0)
        {
            Pair(0, "TEXT"); Pair(8, layer); Point(10, at); Number(40, textHeight); Pair(1, Escape(text));
            Number(50, rotation); Pair(72, "1"); Point(11, at); Pair(73, "2");
        }

        Pair(0, "SECTION"); Pair(2, "HEADER"); Pair(9, "$ACADVER"); Pair(1, "AC1009"); Pair(9, "$INSUNITS"); Pair(70, "4"); Pair(0, "ENDSEC");
        Pair(0, "SECTION"); Pair(2, "TABLES"); Pair(0, "TABLE"); Pair(2, "LAYER"); Pair(70, "5");
        foreach (var (layer, colour) in new[] { (Walls, 7), (Openings, 5), (Rooms, 8), (Dimensions, 3), (Fixtures, 6) })
        {
            Pair(0, "LAYER"); Pair(2, layer); Pair(70, "0"); Pair(62, colour.ToString(CultureInfo.InvariantCulture)); Pair(6, "CONTINUOUS");
        }
        Pair(0, "ENDTAB"); Pair(0, "ENDSEC");
        Pair(0, "SECTION"); Pair(2, "ENTITIES");

        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, level.CeilingHeight);
        var walls = plan.Walls.WallsIn(PlanView.ToBe).ToArray();
        // A wall end that meets no other wall is closed by a cap, as the plan draws it.
        var degree = walls.SelectMany(wall => new[] { wall.Start, wall.End }).CountBy(node => node).ToDictionary();
        foreach (var wall in walls)
        {
            var shape = geometry.Walls[wall.Id];
            foreach (var (from, to) in shape.FaceLines.Concat(shape.Jambs)) Line(Walls, from, to);
            if (degree[wall.Start] == 1) Line(Walls, shape.Left.Start, shape.Right.Start);
            if (degree[wall.End] == 1) Line(Walls, shape.Left.End, shape.Right.End);
        }

        foreach (var shape in geometry.Openings.Values)
        {
            var opening = plan.Walls.Openings[shape.Opening];
            // Both faces are drawn across the gap: the glazing of a window, the threshold of a door.
            Line(Openings, shape.LeftStart, shape.LeftEnd);
            Line(Openings, shape.RightStart, shape.RightEnd);
            if (opening.Kind != OpeningKind.Door) continue;
            // The leaf stands square to the wall at its hinge, on the side it swings to, and its
            // swing runs a quarter circle to the other jamb.
            var (near, far) = opening.SwingsLeft ? (shape.LeftStart, shape.LeftEnd) : (shape.RightStart, shape.RightEnd);
            var (hinge, latch) = opening.HingeAtEnd ? (far, near) : (near, far);
            var across = opening.SwingsLeft ? shape.LeftStart - shape.RightStart : shape.RightStart - shape.LeftStart;
            var radius = Vec2.Distance(hinge, latch);
            var leaf = hinge + across.Normalized() * radius;
            Line(Openings, hinge, leaf);
            var first = Degrees(hinge, leaf);
            var second = Degrees(hinge, latch);
            // DXF arcs run counter-clockwise, so the quarter is given from whichever end starts it.
            var (start, end) = ((second - first + 360) % 360 <= 180) ? (first, second) : (second, first);
            Pair(0, "ARC"); Pair(8, Openings); Point(10, hinge); Number(40, radius); Number(50, start); Number(51, end);
        }

        foreach (var detected in RoomDetection.Detect(plan.Walls, PlanView.ToBe))
        {
            Polyline(Rooms, detected.Outline);
            var room = RoomDetection.RecordOf(detected, plan.Rooms.Values);
            var area = detected.Area.SquareMetres.ToString("0.00", CultureInfo.InvariantCulture) + " m²";
            Text(Rooms, detected.LabelPoint, room?.Name is { Length: > 0 } name ? name + " " + area : area);
        }

        foreach (var dimension in plan.Dimensions.Values.Select(item => DimensionGeometry.Resolve(item, geometry)).OfType<ResolvedDimension>())
        {
            // The offset moves the dimension line along the left normal, as the canvas draws it.
            var shift = (dimension.To - dimension.From).Normalized().LeftNormal() * dimension.Offset;
            var (from, to) = (dimension.From + shift, dimension.To + shift);
            Line(Dimensions, dimension.From, from);
            Line(Dimensions, dimension.To, to);
            Line(Dimensions, from, to);
            var angle = Degrees(from, to);
            Text(Dimensions, (from + to) / 2 + shift.Normalized() * textHeight,
                LengthLabel.Of(Length.FromComputed(Vec2.Distance(dimension.From, dimension.To)), settings.DisplayUnit, CultureInfo.InvariantCulture),
                angle is > 90 and <= 270 ? angle - 180 : angle);
        }

        var catalog = FixtureCatalog.Of(project);
        foreach (var fixture in plan.Fixtures.Values)
        {
            var type = catalog.Type(fixture.Type);
            Polyline(Fixtures, fixture.Corners(type));
            if ((fixture.Label ?? type?.Name) is { Length: > 0 } label) Text(Fixtures, fixture.Position.ToVec2(), label);
        }

        Pair(0, "ENDSEC");
        Pair(0, "EOF");
    }

    /// <summary>The direction from one plan point to another in DXF degrees (Y up), 0 to 360.</summary>
    private static double Degrees(Vec2 from, Vec2 to) => (Math.Atan2(-(to.Y - from.Y), to.X - from.X) * 180 / Math.PI + 360) % 360;

    /// <summary>ASCII DXF text: characters beyond ASCII as \U+XXXX, line breaks as spaces.</summary>
    private static string Escape(string text)
    {
        var escaped = new StringBuilder();
        foreach (var character in text.ReplaceLineEndings(" "))
            escaped.Append(character is >= ' ' and <= '~' ? character.ToString() : $"\\U+{(int)character:X4}");
        return escaped.ToString();
    }
}
