using System.Globalization;
using System.Text;
using Serilog.Core;
using Serilog.Events;

namespace ZenriZo.App.Services;

/// <summary>
/// Writes the log to one file a day in the first folder that can be written to. Every line is
/// appended, flushed to disk and the file closed again, so a crash loses nothing already logged.
/// </summary>
public sealed class DurableLogSink : ILogEventSink
{
    private readonly object gate = new();
    private readonly string[] folders;
    private int current;

    /// <summary>The folders in the order they are tried; the first writable one is used.</summary>
    public DurableLogSink(IEnumerable<string> folders)
    {
        this.folders = [.. folders];
        if (this.folders.Length == 0) throw new ArgumentException("At least one log folder is needed.", nameof(folders));
        // The folder is settled up front so Directory names the folder in use from the start.
        current = Array.FindIndex(this.folders, CanWrite);
        if (current < 0) current = 0;
    }

    /// <summary>The folder the log is written to.</summary>
    public string Directory => folders[current];

    public void Emit(LogEvent logEvent)
    {
        var line = new StringBuilder()
            .Append(logEvent.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff zzz", CultureInfo.InvariantCulture))
            .Append(" [").Append(Level(logEvent.Level)).Append("] ")
            .Append(logEvent.RenderMessage(CultureInfo.InvariantCulture))
            .AppendLine();
        if (logEvent.Exception is not null) line.Append(logEvent.Exception).AppendLine();
        Write(line.ToString(), interactive: false);
    }

    /// <summary>
    /// Appends <paramref name="message"/> to today's file, moving on to the next folder when one fails.
    /// When no folder takes it, a non-interactive write throws (Serilog reports it through its self
    /// log); an interactive one — the self log and logging failures — goes to the standard error
    /// stream instead, where a person running the program sees it.
    /// </summary>
    public void Write(string message, bool interactive)
    {
        lock (gate)
        {
            for (var index = current; index < folders.Length; index++)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(folders[index]);
                    using var file = new FileStream(
                        Path.Combine(folders[index], $"zenrizo-{DateTime.Now:yyyyMMdd}.log"),
                        FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    var bytes = Encoding.UTF8.GetBytes(message);
                    file.Write(bytes);
                    file.Flush(flushToDisk: true);
                    current = index;
                    return;
                }
                catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or NotSupportedException)
                {
                    if (index == folders.Length - 1 && !interactive) throw;
                }
            }
            try { Console.Error.Write(message); } catch (IOException) { }
        }
    }

    private static string Level(LogEventLevel level) => level switch
    {
        LogEventLevel.Verbose => "VRB",
        LogEventLevel.Debug => "DBG",
        LogEventLevel.Information => "INF",
        LogEventLevel.Warning => "WRN",
        LogEventLevel.Error => "ERR",
        _ => "FTL",
    };

    private static bool CanWrite(string folder)
    {
        try
        {
            System.IO.Directory.CreateDirectory(folder);
            var probe = Path.Combine(folder, $".write-test-{Guid.NewGuid():N}");
            File.WriteAllBytes(probe, []);
            File.Delete(probe);
            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or NotSupportedException or ArgumentException)
        {
            return false;
        }
    }
}
