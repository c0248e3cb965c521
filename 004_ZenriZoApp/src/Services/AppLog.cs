/*
 * Routes all application logging through one global Serilog logger backed by a durable sink, and
 * saves crash reports. Initialize must run first: it records the reports folder, flushes any
 * earlier logger, builds the sink over three candidate log folders and installs it as Log.Logger.
 * Until then Directory falls back to the default logs folder. The level helpers, Run, RunAsync and
 * the crash handlers all go through Write, so a failure inside logging goes straight to the sink
 * instead of reaching the caller.
 */
using Avalonia;
using Serilog;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZenriZo.App.Services;

public static class AppLog
{
    /// <summary>
    /// The configured crash report folder; it stays empty until Initialize, and ReportDirectories
    /// drops empty entries.
    /// </summary>
    private static string reports = string.Empty;
    private static DurableLogSink? sink;
    /// <summary>
    /// Holds zero or one and is swapped atomically, so the crash handlers are subscribed at most
    /// once.
    /// </summary>
    private static int handlersInstalled;

    public static string Directory => sink?.Directory ?? AppPaths.Default.Logs;

    /// <summary>
    /// AppPaths is a record, so any instance whose Root equals the default root gets the log
    /// directory in use, which may be a fallback; other roots get their own logs folder.
    /// </summary>
    public static string LogsFor(AppPaths paths) => paths == AppPaths.Default ? Directory : paths.Logs;

    /// <summary>
    /// Every place a crash report may be saved, in the order they are tried: the configured
    /// reports folder, then a "reports" folder next to the log directory in use.
    /// </summary>
    public static IEnumerable<string> ReportDirectories => new[]
    {
        reports,
        Path.Combine(Path.GetDirectoryName(Directory)!, "reports"),
    }.Where(path => path.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// For the default root, the three candidates are deduplicated case-insensitively; any other
    /// root has only its own reports folder.
    /// </summary>
    public static IEnumerable<string> ReportsFor(AppPaths paths) => paths == AppPaths.Default
        ? new[]
        {
            paths.Reports,
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ZenriZo", "reports"),
            Path.Combine(Path.GetTempPath(), "ZenriZo", "reports"),
        }.Distinct(StringComparer.OrdinalIgnoreCase)
        : new[] { paths.Reports };

    public static PkUtils.Platform.Diagnostics.ProgramFacts Facts => new(
        "ZenriZo",
        Version,
        global::PkUtils.Platform.Updates.InstalledProgram.Current("zenrizo").Flavour);

    /// <summary>
    /// Build metadata after '+' is cut off, so "1.4.2+abc" becomes "1.4.2"; without the attribute
    /// the result is "0.0.0".
    /// </summary>
    public static string Version =>
        Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion.Split('+')[0] ?? "0.0.0";

    public static void Initialize(string directory, string reportsDirectory)
    {
        reports = reportsDirectory;
        // Flushing the earlier logger first keeps its buffered events when Initialize is called
        // again.
        Log.CloseAndFlush();
        sink = new([
            directory,
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ZenriZo", "logs"),
            Path.Combine(Path.GetTempPath(), "ZenriZo", "logs")]);
        // Errors raised inside Serilog itself are written straight to the sink.
        Serilog.Debugging.SelfLog.Enable(message => sink.Write(message, interactive: true));
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.Sink(sink)
            .CreateLogger();

        // This runs after the sink exists, so Directory reports the folder actually in use.
        Information(
            "ZenriZo {Version} started on {Os} / {Runtime}; logs: {Directory}",
            Version,
            RuntimeInformation.OSDescription,
            RuntimeInformation.FrameworkDescription,
            Directory);

        var entry = Assembly.GetExecutingAssembly();
        Information(
            "Build {Build}; release date {Released}; architecture {Architecture}; Avalonia {Avalonia}; SkiaSharp {Skia}",
            entry.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion,
            entry.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(attribute => attribute.Key == "ProductReleasedAt")?.Value,
            RuntimeInformation.ProcessArchitecture,
            typeof(Avalonia.Application).Assembly.GetName().Version,
            typeof(SkiaSharp.SKCanvas).Assembly.GetName().Version);
    }

    public static void CatchEverything()
    {
        // Exchange returns the previous value, so every call after the first returns here.
        if (Interlocked.Exchange(ref handlersInstalled, 1) != 0) return;

        AppDomain.CurrentDomain.UnhandledException += (_, args) =>
        {
            // An object that is not an Exception is neither logged nor reported, but the logger is
            // still flushed before the process may end.
            if (args.ExceptionObject is Exception exception)
            {
                Fatal(exception, "Unhandled exception, terminating: {Terminating}", args.IsTerminating);
                SaveCrashReport(exception);
            }
            Log.CloseAndFlush();
        };

        TaskScheduler.UnobservedTaskException += (_, args) =>
        {
            Error(args.Exception, "Unobserved task exception");
            args.SetObserved();
        };
    }

    public static void Information(string template, params object?[] values) => Write(() => Log.Information(template, values));
    public static void Warning(string template, params object?[] values) => Write(() => Log.Warning(template, values));
    public static void Warning(Exception exception, string template, params object?[] values) => Write(() => Log.Warning(exception, template, values));
    public static void Error(Exception exception, string template, params object?[] values) => Write(() => Log.Error(exception, template, values));
    public static void Fatal(Exception exception, string template, params object?[] values) => Write(() => Log.Fatal(exception, template, values));

    /// <summary>
    /// Swallows any exception from the action: it is logged with the operation name and false is
    /// returned.
    /// </summary>
    public static bool Run(string operation, Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception exception)
        {
            Error(exception, "Operation failed: {Operation}", operation);
            return false;
        }
    }

    public static async Task<bool> RunAsync(string operation, Func<Task> action)
    {
        try
        {
            await action();
            return true;
        }
        // A cancelled task is logged as the ordinary outcome it is rather than as a failure.
        catch (OperationCanceledException)
        {
            Information("Operation cancelled: {Operation}", operation);
            return false;
        }
        catch (Exception exception)
        {
            Error(exception, "Operation failed: {Operation}", operation);
            return false;
        }
    }

    /// <summary>
    /// Tries each report folder in order and stops at the first successful save. A failed attempt
    /// is logged as a warning and the next folder is tried; if all fail, nothing escapes.
    /// </summary>
    public static void SaveCrashReport(Exception exception)
    {
        foreach (var folder in ReportDirectories)
        {
            try
            {
                var now = DateTimeOffset.Now;
                PkUtils.Platform.Diagnostics.ProblemReport.Save(folder, PkUtils.Platform.Diagnostics.ProblemReport.Compose(Facts, exception, Directory, now), now, atomically: true);
                return;
            }
            catch (Exception failure) { Write(() => Log.Warning(failure, "Cannot save the crash report")); }
        }
    }

    public static void Shutdown()
    {
        Write(() => Log.Information("ZenriZo stopped"));
        Log.CloseAndFlush();
    }

    private static void Write(Action write)
    {
        // Before Initialize the sink is null, so a logging failure is dropped.
        try { write(); }
        catch (Exception failure) { sink?.Write($"Logging failed: {failure}{Environment.NewLine}", interactive: true); }
    }
}
