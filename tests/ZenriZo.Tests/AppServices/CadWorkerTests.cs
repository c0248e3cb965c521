/*
 * Checks that CadWorker.Run writes the same drawing as JSON that CadImport.Read returns directly.
 * It also checks that a file the reader rejects makes Run return 1 and still write output.
 */
using System.Text.Json;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
using ZenriZo.Export;
using Xunit;

namespace ZenriZo.Tests.AppServices;

public sealed class CadWorkerTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder, which Dispose
    /// deletes.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("zenrizo-cad-").FullName;

    public void Dispose() => Directory.Delete(folder, recursive: true);

    [Fact]
    public void TheWorkerModeHandsBackTheDrawingCadImportReads()
    {
        var input = Path.Combine(folder, "room.dxf");
        // A minimal ASCII DXF is built from alternating group-code and value lines: one layer, one
        // LINE and one TEXT. The final newline ends the last value.
        File.WriteAllText(input, string.Join("\n", (object[])[
            0, "SECTION", 2, "HEADER", 9, "$INSUNITS", 70, 4, 0, "ENDSEC",
            0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "LAYER", 0, "LAYER", 2, "Walls", 70, 0, 62, 7, 0, "ENDTAB", 0, "ENDSEC",
            0, "SECTION", 2, "ENTITIES",
            0, "LINE", 8, "Walls", 10, 0, 20, 0, 30, 0, 11, 3000, 21, 0, 31, 0,
            0, "TEXT", 8, "Walls", 10, 100, 20, 100, 30, 0, 40, 250, 1, "Kitchen",
            0, "ENDSEC", 0, "EOF"]) + "\n");
        var output = Path.Combine(folder, "drawing.json");

        Assert.Equal(0, CadWorker.Run(input, output));
        var handedBack = JsonSerializer.Deserialize<CadDrawing>(File.ReadAllBytes(output))!;
        // Comparing the two drawings as JSON text checks that every serialized field matches.
        Assert.Equal(JsonSerializer.Serialize(CadImport.Read(input)), JsonSerializer.Serialize(handedBack));
        Assert.Single(handedBack.Strokes);
        Assert.Equal("Kitchen", Assert.Single(handedBack.Labels).Text);

        // A file the reader refuses ends the worker with a failure code and the reason.
        var dwg = Path.Combine(folder, "plan.dwg");
        File.WriteAllBytes(dwg, [1, 2, 3]);
        Assert.Equal(1, CadWorker.Run(dwg, output));
        Assert.NotEmpty(File.ReadAllText(output));
    }
}
