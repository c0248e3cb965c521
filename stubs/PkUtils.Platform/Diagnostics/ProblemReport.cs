// A stand-in for the PkUtils library, written for ZenriZo: problem reports — the program, the
// system, the error and the end of the newest log, as text — and the crash reports kept in a
// folder until the user has seen them.
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace PkUtils.Platform.Diagnostics;

public static class ProblemReport
{
    private const string CrashPattern = "crash-*.txt";
    private const string SeenSuffix = ".seen.txt";
    private const int LogTailBytes = 64 * 1024;

    public static string Compose(ProgramFacts facts, Exception? exception, string logs, DateTimeOffset now)
    {
        var text = new StringBuilder()
            .AppendLine(CultureInfo.InvariantCulture, $"{facts.Name} {facts.Version} ({facts.Flavour})")
            .AppendLine(CultureInfo.InvariantCulture, $"Time: {now:yyyy-MM-dd HH:mm:ss zzz}")
            .AppendLine(CultureInfo.InvariantCulture, $"System: {RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})")
            .AppendLine(CultureInfo.InvariantCulture, $"Runtime: {RuntimeInformation.FrameworkDescription} ({RuntimeInformation.ProcessArchitecture})")
            .AppendLine(CultureInfo.InvariantCulture, $"Language: {CultureInfo.CurrentUICulture.Name}, formats: {CultureInfo.CurrentCulture.Name}");
        if (exception is not null)
            text.AppendLine().AppendLine("Error:").AppendLine(exception.ToString());
        text.AppendLine();
        var log = Directory.Exists(logs)
            ? new DirectoryInfo(logs).EnumerateFiles().OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault()
            : null;
        if (log is null)
            return text.AppendLine(CultureInfo.InvariantCulture, $"No log in {logs}.").ToString();
        text.AppendLine(CultureInfo.InvariantCulture, $"Log {log.FullName}:");
        try
        {
            text.Append(Tail(log.FullName));
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            text.AppendLine(CultureInfo.InvariantCulture, $"(cannot be read: {error.Message})");
        }
        return text.ToString();
    }

    /// <summary>Saves a crash report in <paramref name="folder"/>; atomically, it appears whole or not at all.</summary>
    public static string Save(string folder, string text, DateTimeOffset now, bool atomically = false)
    {
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, $"crash-{now.UtcDateTime:yyyyMMdd-HHmmss-fff}.txt");
        if (!atomically)
        {
            File.WriteAllText(path, text);
            return path;
        }
        var part = path + ".part";
        File.WriteAllText(part, text);
        File.Move(part, path);
        return path;
    }

    /// <summary>The crash reports in <paramref name="folder"/> not yet marked seen.</summary>
    public static string[] UnseenCrashes(string folder) => Directory.Exists(folder)
        ? Directory.GetFiles(folder, CrashPattern).Where(path => !path.EndsWith(SeenSuffix, StringComparison.OrdinalIgnoreCase)).ToArray()
        : [];

    /// <summary>Keeps the report, under a name that is no longer listed as unseen.</summary>
    public static void MarkSeen(string path) =>
        File.Move(path, Path.ChangeExtension(path, null) + SeenSuffix, overwrite: true);

    private static string Tail(string path)
    {
        // The log may still be open for writing.
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        var cut = stream.Length > LogTailBytes;
        if (cut) stream.Seek(-LogTailBytes, SeekOrigin.End);
        var tail = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
        // A cut start is a partial line: begin at the next whole one.
        return cut && tail.IndexOf('\n') is >= 0 and var end ? tail[(end + 1)..] : tail;
    }
}
