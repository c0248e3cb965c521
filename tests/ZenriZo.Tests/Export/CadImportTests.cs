/*
 * Writes a small DXF drawing to a temporary file and reads it back through CadImport. It checks
 * how units, layer visibility, polylines, lines, arcs, text, block inserts with attributes, and
 * unsupported entities come out. A second test covers the refusals for an empty file and a DWG
 * file.
 */
using Xunit;
using ZenriZo.Export;

namespace ZenriZo.Tests.Export;

public sealed class CadImportTests
{
    // Centimetres; a closed room on Walls, a line, a quarter arc from 0° to 90°, a text on the
    // frozen layer Notes, a door block inserted at (100, 50) turned 90° and doubled, the same block
    // on the switched-off layer Off, and a POINT the reader does not read.
    private static readonly string Drawing = string.Join("\n",
        "0", "SECTION", "2", "HEADER", "9", "$INSUNITS", "70", "5", "0", "ENDSEC",
        "0", "SECTION", "2", "TABLES", "0", "TABLE", "2", "LAYER",
        "0", "LAYER", "2", "Walls", "70", "0", "62", "7",
        "0", "LAYER", "2", "Notes", "70", "1", "62", "7",
        "0", "LAYER", "2", "Off", "70", "0", "62", "-7",
        "0", "ENDTAB", "0", "ENDSEC",
        "0", "SECTION", "2", "BLOCKS",
        "0", "BLOCK", "2", "Door", "70", "0", "10", "0", "20", "0", "30", "0",
        "0", "LINE", "8", "0", "10", "0", "20", "0", "30", "0", "11", "10", "21", "0", "31", "0",
        "0", "ENDBLK", "0", "ENDSEC",
        "0", "SECTION", "2", "ENTITIES",
        "0", "LWPOLYLINE", "8", "Walls", "90", "4", "70", "1", "10", "0", "20", "0", "10", "400", "20", "0", "10", "400", "20", "300", "10", "0", "20", "300",
        "0", "LINE", "8", "Walls", "10", "0", "20", "0", "30", "0", "11", "400", "21", "300", "31", "0",
        "0", "ARC", "8", "Walls", "10", "0", "20", "0", "30", "0", "40", "50", "50", "0", "51", "90",
        "0", "TEXT", "8", "Notes", "10", "200", "20", "150", "30", "0", "40", "2.5", "1", "Kitchen",
        "0", "INSERT", "8", "Doors", "66", "1", "2", "Door", "10", "100", "20", "50", "30", "0", "41", "2", "42", "2", "50", "90",
        "0", "ATTRIB", "8", "0", "10", "90", "20", "60", "30", "0", "40", "3", "1", "D1", "2", "MARK", "70", "0",
        "0", "SEQEND",
        "0", "INSERT", "8", "Off", "2", "Door", "10", "0", "20", "0", "30", "0",
        "0", "POINT", "8", "Walls", "10", "1", "20", "1", "30", "0",
        "0", "ENDSEC", "0", "EOF", "");

    [Fact]
    public void DxfBecomesStrokesLabelsScaleAndHiddenLayers()
    {
        var path = Path.Combine(Path.GetTempPath(), $"zenrizo-{Guid.NewGuid():N}.dxf");
        // The file goes to a unique temporary path, and the finally block removes it whether or
        // not the assertions pass.
        File.WriteAllText(path, Drawing);
        try
        {
            var drawing = CadImport.Read(path);

            Assert.Equal("Centimeters", drawing.Units);
            // One drawing unit of a centimetre is suggested as 10 millimetres.
            Assert.Equal(10m, drawing.SuggestedMillimetresPerUnit);
            Assert.Equal(["Notes", "Off"], drawing.InitiallyHiddenLayers.Order());
            // The four strokes are the polyline, the line, the arc and the door's block line. The
            // text becomes a label, and the insert on Off and the POINT produce no stroke.
            Assert.Equal(4, drawing.Strokes.Length);

            var room = drawing.Strokes[0];
            Assert.True(room.Closed);
            Assert.Equal([(0d, 0d), (400d, 0d), (400d, 300d), (0d, 300d)], room.Points.Select(point => (point.X, point.Y)));
            Assert.Equal([(0d, 0d), (400d, 300d)], drawing.Strokes[1].Points.Select(point => (point.X, point.Y)));

            // The arc runs counter-clockwise from (50, 0) through the first quadrant to (0, 50).
            var arc = drawing.Strokes[2];
            Assert.True(arc.Curved);
            // The arc is centred at the origin with radius 50, so it starts at (50, 0) and ends at
            // (0, 50).
            Assert.Equal(50, arc.Points[0].X, 6);
            Assert.Equal(50, arc.Points[^1].Y, 6);
            // Every sampled point stays in the first quadrant within a small tolerance, which
            // shows the sweep runs 0° → 90° and not the other way round.
            Assert.All(arc.Points, point => Assert.True(point.X > -1e-6 && point.Y > -1e-6));

            // The block's line on layer 0 takes the insert's layer, turned 90° and doubled.
            var door = drawing.Strokes[3];
            Assert.Equal("Doors", door.Layer);
            // The block line runs (0,0)–(10,0). Scaled by 2 it becomes (0,0)–(20,0), turned 90° it
            // becomes (0,0)–(0,20), and moved by (100, 50) it runs (100,50)–(100,70).
            Assert.Equal(100, door.Points[0].X, 6);
            Assert.Equal(50, door.Points[0].Y, 6);
            Assert.Equal(100, door.Points[1].X, 6);
            Assert.Equal(70, door.Points[1].Y, 6);

            // The attribute value D1 is reported on the insert's layer Doors, not on its own layer
            // 0.
            Assert.Equal([("Notes", "Kitchen"), ("Doors", "D1")], drawing.Labels.Select(label => (label.Layer, label.Text)));
            Assert.Equal(2.5, drawing.Labels[0].Height);
            // The insert on Off is dropped with a warning instead of being imported hidden.
            Assert.Contains("Skipped block on a hidden layer; enable the layer before import.", drawing.Warnings);
            Assert.Contains(drawing.Warnings, warning => warning.Contains("POINT", StringComparison.Ordinal));
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void EmptyFileAndDwgAreRefused()
    {
        var empty = Path.Combine(Path.GetTempPath(), $"zenrizo-{Guid.NewGuid():N}.dxf");
        var dwg = Path.ChangeExtension(empty, ".dwg");
        File.WriteAllBytes(empty, []);
        // The DWG file only needs a few leading bytes here. The file type is what gets refused.
        File.WriteAllBytes(dwg, [0x41, 0x43, 0x31, 0x30, 0x33, 0x32]);
        try
        {
            Assert.Throws<InvalidDataException>(() => CadImport.Read(empty));
            Assert.Contains("DXF", Assert.Throws<NotSupportedException>(() => CadImport.Read(dwg)).Message);
        }
        finally { File.Delete(empty); File.Delete(dwg); }
    }
}
