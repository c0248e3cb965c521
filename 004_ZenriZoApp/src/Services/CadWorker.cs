using System.Text.Json;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Services;

/// <summary>
/// Reads DWG/DXF files through <see cref="CadImport"/> in a worker process of its own
/// (<c>--zenrizo-cad-worker &lt;in&gt; &lt;out&gt;</c>), so a file that crashes or hangs the reader
/// cannot bring the program down. Input and result pass through a job folder.
/// </summary>
public static class CadWorker
{
    /// <summary>How long a worker may read before it is stopped.</summary>
    private static readonly TimeSpan TimeLimit = TimeSpan.FromMinutes(2);

    /// <summary>
    /// The worker mode: reads <paramref name="inPath"/> and writes the drawing as JSON to
    /// <paramref name="outPath"/> (exit code 0), or the reason it cannot be read as text (exit code 1).
    /// </summary>
    public static int Run(string inPath, string outPath)
    {
        try
        {
            var drawing = CadImport.Read(inPath);
            File.WriteAllBytes(outPath, JsonSerializer.SerializeToUtf8Bytes(drawing));
            return 0;
        }
        catch (Exception exception)
        {
            try { File.WriteAllText(outPath, exception.Message); }
            catch (Exception exception2) when (exception2 is IOException or UnauthorizedAccessException) { }
            return 1;
        }
    }

    /// <summary>Reads a CAD file in a worker process: the drawing and the file's bytes as read.</summary>
    public static async Task<(CadDrawing Drawing, byte[] Source)> ReadAsync(string path, string jobsFolder)
    {
        if (new FileInfo(path).Length > CadImport.MaximumFileBytes)
            throw new InvalidDataException("CAD input exceeds the supported file size.");
        var source = await File.ReadAllBytesAsync(path);
        var job = Path.Combine(jobsFolder, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(job);
        try
        {
            // The worker reads a copy under the original name, so the bytes kept are the bytes
            // read and the drawing keeps its source name and reader (by extension).
            var input = Path.Combine(job, Path.GetFileName(path));
            var output = Path.Combine(job, "drawing.json");
            await File.WriteAllBytesAsync(input, source);
            var start = CrashMonitor.Self(["--zenrizo-cad-worker", input, output])
                ?? throw new InvalidOperationException("The CAD worker cannot be started.");
            using var worker = System.Diagnostics.Process.Start(start)
                ?? throw new InvalidOperationException("The CAD worker did not start.");
            using (var timeout = new CancellationTokenSource(TimeLimit))
            {
                try { await worker.WaitForExitAsync(timeout.Token); }
                catch (OperationCanceledException)
                {
                    worker.Kill(entireProcessTree: true);
                    throw new TimeoutException("The CAD worker did not finish in time.");
                }
            }
            if (worker.ExitCode != 0)
                throw new InvalidDataException(File.Exists(output)
                    ? await File.ReadAllTextAsync(output)
                    : $"The CAD worker failed with exit code {worker.ExitCode}.");
            await using var result = File.OpenRead(output);
            var drawing = await JsonSerializer.DeserializeAsync<CadDrawing>(result);
            if (drawing is null || !drawing.IsValid) throw new InvalidDataException("The CAD worker returned invalid data.");
            return (drawing, source);
        }
        finally
        {
            try { Directory.Delete(job, recursive: true); }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                AppLog.Warning(exception, "Cannot remove CAD job folder {Job}", job);
            }
        }
    }
}
