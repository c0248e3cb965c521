/*
 * Runs ReMappNativeReader.Read on zip archives built in memory, with the plan JSON stored under
 * the reader's PlanEntry name. The result holds the built project, counts of what was placed and a
 * list of what was skipped, grouped by code with a count. The second test shows that input other
 * than the expected schema throws RemplannerImportException and yields no project. Bad input here
 * means a non-archive, version 2, a wall missing its fields, or a null wall.
 */
using System.IO.Compression;
using System.Text;
using ZenriZo.Domain.Import;
using ZenriZo.Domain.Model;
using Xunit;

namespace ZenriZo.Tests.AppServices;

public sealed class RemplannerImportTests
{
    /// <summary>
    /// Writes the JSON as the only entry of a new archive; leaveOpen keeps the stream usable once
    /// the archive is disposed.
    /// </summary>
    private static MemoryStream Archive(string json)
    {
        var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        using (var entry = archive.CreateEntry(ReMappNativeReader.PlanEntry).Open())
            entry.Write(Encoding.UTF8.GetBytes(json));
        // Without the rewind the reader would start at the end of the written data.
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void APlanArchiveBecomesAProjectAndWhatIsSkippedIsCounted()
    {
        // The partition splits the top wall at x = 3000; the window centred at 4500 lands on the
        // right piece, 1500 from its start.
        var result = ReMappNativeReader.Read(Archive("""
            { "version": 1, "name": "Flat",
              "walls": [
                { "id": "top", "start": [0, 0], "end": [6000, 0], "thickness": 200 },
                { "id": "right", "start": [6000, 0], "end": [6000, 4000], "thickness": 200 },
                { "id": "bottom", "start": [6000, 4000], "end": [0, 4000], "thickness": 200 },
                { "id": "left", "start": [0, 4000], "end": [0, 0], "thickness": 200 },
                { "id": "partition", "start": [3000, 0], "end": [3000, 4000], "thickness": 100 } ],
              "openings": [
                { "wall": "top", "type": "window", "offset": 4500, "width": 1200, "height": 1400, "sill": 800 },
                { "wall": "nowhere", "type": "door", "offset": 500, "width": 800, "height": 2100 } ],
              "rooms": [ { "point": [1500, 2000], "name": "Kitchen", "type": "kitchen" },
                         { "point": [4500, 2000], "name": "Bedroom", "type": "bedroom" },
                         { "point": [9000, 9000], "name": "Outside" } ],
              "items": [ { "code": "no-such-item", "position": [1000, 1000] } ],
              "panels": [ { "position": [200, 3800], "label": "Panel" } ],
              "stairs": [ {}, {} ] }
            """));

        // Five walls and one of the two openings are placed. The opening on "nowhere" names no
        // wall, one of the three rooms is skipped, and the unknown item code places no fixture.
        Assert.Equal((5, 1, 2, 0, 1), (result.Walls, result.Openings, result.Rooms, result.Fixtures, result.Panels));
        // Skipped kinds come out in code order, not in the order the JSON sections appear, and an
        // unknown item is listed under its own code.
        Assert.Equal(["no-such-item 1", "openings 1", "rooms 1", "stairs 2"], result.Skipped.Select(kind => $"{kind.Code} {kind.Count}"));
        var plan = result.Project.Floors[0].Active;
        var window = Assert.Single(plan.Walls.Openings.Values);
        Assert.Equal((OpeningKind.Window, 1500m), (window.Kind, window.CenterOffset.Millimetres));
        Assert.Equal(["Bedroom", "Kitchen"], plan.Rooms.Values.Select(room => room.Name).Order());
        Assert.Equal(PlanObjectKind.ElectricalPanel, Assert.Single(plan.Objects.Values).Kind);
    }

    [Fact]
    public void AnythingButTheAssumedSchemaIsRefused()
    {
        Assert.Throws<RemplannerImportException>(() => ReMappNativeReader.Read(new MemoryStream("not an archive"u8.ToArray())));
        // Version 2 is refused even with no other content, so the version is checked before
        // anything else is read.
        Assert.Throws<RemplannerImportException>(() => ReMappNativeReader.Read(Archive("""{ "version": 2 }""")));
        Assert.Throws<RemplannerImportException>(() => ReMappNativeReader.Read(Archive("""{ "version": 1, "walls": [ { "id": "a" } ] }""")));
        // A null wall entry throws like a malformed one, rather than being skipped and counted.
        Assert.Throws<RemplannerImportException>(() => ReMappNativeReader.Read(Archive("""{ "version": 1, "walls": [ null ] }""")));
    }
}
