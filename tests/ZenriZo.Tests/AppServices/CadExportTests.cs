/*
 * Writes a floor with CadExport and reads the file back with CadImport. The floor is a 6 × 4 m
 * outline of 200 mm walls, split by a partition that has a door. The test then checks the units,
 * the wall extents, the room outlines with their area labels, and a curved door swing.
 */
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.Export;
using Xunit;

namespace ZenriZo.Tests.AppServices;

public sealed class CadExportTests
{
    [Fact]
    public void ATwoRoomFloorIsWrittenAsADxfTheReaderReadsBackWithItsWalls()
    {
        var project = Project.Create("Flat", "1", "A", Length.Mm(2700));
        var floor = project.Floors[0];
        var spec = new WallSpec(Length.Mm(200), WallAlignment.Center, WallMaterial.Block, ElementStatus.Existing);
        var tolerance = Length.Mm(20);
        project = project.UpdateWalls(floor.Id, floor.ActiveVariant, graph =>
        {
            foreach (var (x1, y1, x2, y2) in new[] { (0, 0, 6000, 0), (6000, 0, 6000, 4000), (6000, 4000, 0, 4000), (0, 4000, 0, 0) })
                graph = graph.AddWall(PlanPoint.Mm(x1, y1), PlanPoint.Mm(x2, y2), spec, tolerance, out _);
            // The partition on x = 3000 splits the outline into two equal rooms, and its id lets
            // the door be placed on it.
            graph = graph.AddWall(PlanPoint.Mm(3000, 0), PlanPoint.Mm(3000, 4000), spec, tolerance, out var partition);
            return graph.AddOpening(new Opening(OpeningId.New(), partition, OpeningKind.Door, Length.Mm(2000),
                Length.Mm(800), Length.Mm(2100), Length.Zero, ElementStatus.Existing));
        });
        var path = Path.Combine(Directory.CreateTempSubdirectory("zenrizo-dxf-").FullName, "flat.dxf");
        try
        {
            // The using statement closes the file before CadImport opens the same path.
            using (var output = File.Create(path)) CadExport.Write(output, project, floor.Id);
            var drawing = CadImport.Read(path);

            Assert.Equal(1m, drawing.SuggestedMillimetresPerUnit);
            // The outer faces lie 100 mm outside the axes, and plan Y down becomes DXF Y up.
            var walls = drawing.Strokes.Where(stroke => stroke.Layer == CadExport.Walls).SelectMany(stroke => stroke.Points).ToArray();
            // Centred 200 mm walls put each face 100 mm from the axis: x = 6000 gives 6100, plan y
            // = 4000 becomes −4000 with its face at −4100, and plan y = 0 has its outer face at
            // 100.
            Assert.Equal(6100, walls.Max(point => point.X), 3);
            Assert.Equal(-4100, walls.Min(point => point.Y), 3);
            Assert.Equal(100, walls.Max(point => point.Y), 3);
            // Two rooms of 2.8 × 3.8 m between the faces, and the door's swing.
            Assert.Equal(2, drawing.Strokes.Count(stroke => stroke.Layer == CadExport.Rooms && stroke.Closed));
            // Each room spans x 100–2900 (or 3100–5900) and y 100–3900, so 2800 × 3800 mm gives
            // 10.64 m².
            Assert.Equal(["10.64 m²", "10.64 m²"], drawing.Labels.Where(label => label.Layer == CadExport.Rooms).Select(label => label.Text));
            Assert.Contains(drawing.Strokes, stroke => stroke.Layer == CadExport.Openings && stroke.Curved);
        }
        finally { Directory.Delete(Path.GetDirectoryName(path)!, recursive: true); }
    }
}
