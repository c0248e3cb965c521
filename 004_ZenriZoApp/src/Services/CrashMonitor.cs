using System.ComponentModel;
using System.Diagnostics;
using PkUtils.Platform.Diagnostics;

namespace ZenriZo.App.Services;

/// <summary>
/// Runs the program's window in a child process (<c>--zenrizo-session</c>) and watches it: when the
/// child dies abnormally without leaving a crash report of its own — a native crash, a kill — the
/// monitor leaves one, so the next start offers it.
/// </summary>
public static class CrashMonitor
{
    /// <summary>How to start the monitored session with <paramref name="args"/>; null where no monitor runs.</summary>
    public static ProcessStartInfo? StartInfo(string[] args) => Self(["--zenrizo-session", .. args]);

    /// <summary>Runs the session to its end: its exit code, or null when it could not be started.</summary>
    public static int? Run(ProcessStartInfo start)
    {
        var before = UnseenReports();
        Process? child;
        try { child = Process.Start(start); }
        catch (Exception exception) when (exception is Win32Exception or InvalidOperationException or PlatformNotSupportedException)
        {
            AppLog.Warning(exception, "Cannot start the monitored session; running without the monitor");
            return null;
        }
        if (child is null) return null;
        using (child)
        {
            child.WaitForExit();
            var exitCode = child.ExitCode;
            if (exitCode == 0) return 0;
            AppLog.Warning("The session ended with exit code {ExitCode}", exitCode);
            // A session that failed in managed code has saved its own report; only a death that
            // left none gets the monitor's.
            if (!UnseenReports().Except(before).Any())
                AppLog.SaveCrashReport(new InvalidOperationException($"The program session ended abnormally with exit code {exitCode}."));
            return exitCode;
        }
    }

    /// <summary>
    /// This program started again with <paramref name="arguments"/>: its own executable, or the
    /// dotnet host with its assembly where there is none beside the assembly; null without either.
    /// </summary>
    internal static ProcessStartInfo? Self(IEnumerable<string> arguments)
    {
        var assembly = typeof(CrashMonitor).Assembly.Location;
        // A single-file build has no assembly path: the process itself is the program.
        var executable = assembly.Length == 0
            ? Environment.ProcessPath
            : Path.ChangeExtension(assembly, OperatingSystem.IsWindows() ? ".exe" : null);
        if (executable is null) return null;
        var start = new ProcessStartInfo(executable) { UseShellExecute = false };
        if (!File.Exists(executable))
        {
            start.FileName = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath! : "dotnet";
            start.ArgumentList.Add(assembly);
        }
        foreach (var argument in arguments) start.ArgumentList.Add(argument);
        return start;
    }

    private static HashSet<string> UnseenReports() =>
        [.. AppLog.ReportDirectories.Where(Directory.Exists).SelectMany(ProblemReport.UnseenCrashes)];
}
