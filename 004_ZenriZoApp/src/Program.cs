using System;
using System.Linq;
using Avalonia;
using PkUtils.Platform.Localization;
using ZenriZo.App.Services;

namespace ZenriZo.App;

internal static class Program
{
    /// <summary>
    /// Entry point.
    ///
    /// Two special invocation modes are recognised:
    /// <list type="bullet">
    /// <item><description><c>--zenrizo-cad-worker &lt;in&gt; &lt;out&gt;</c> — the block CAD
    /// WORKER. It is handed straight to <see cref="CadWorker.Run"/> and returns its exit code.</description></item>
    /// <item><description><c>--zenrizo-session ...</c> — the main GUI process running as a
    /// child of the crash monitor (see <see cref="CrashMonitor"/>). The flag is dropped and
    /// the remaining arguments go to the ordinary GUI startup.</description></item>
    /// </list>
    ///
    /// The worker mode runs BEFORE <see cref="AppLog.Initialize"/>, so the worker process
    /// does no logging of its own.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        // The list pattern matches only exactly three arguments; any other count falls through to
        // normal GUI startup.
        if (args is ["--zenrizo-cad-worker", var inPath, var outPath])
            return CadWorker.Run(inPath, outPath);

        AppLog.Initialize(AppPaths.Default.Logs, AppPaths.Default.Reports);
        AppLog.CatchEverything();

        LanguagePreference.Apply(LanguagePreference.Read(AppPaths.Default.Root));

        try
        {
            // With no arguments FirstOrDefault yields null, so an empty command line goes to the
            // crash monitor branch.
            if (args.FirstOrDefault() == "--zenrizo-session")
            {
                // Drop the session prefix and fall through to the ordinary GUI startup below.
                args = args[1..];
            }
            else if (CrashMonitor.StartInfo(args) is { } childStart)
            {
                // A null result means no monitor runs, so this process starts the GUI itself
                // below.
                if (CrashMonitor.Run(childStart) is { } exitCode)
                    return exitCode;
            }

            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            return 0;
        }
        catch (Exception ex)
        {
            AppLog.Fatal(ex, "Application terminated unexpectedly");
            AppLog.SaveCrashReport(ex);
            return 1;
        }
        finally
        {
            // This runs on every exit path, including the monitor's early return and the crash
            // return.
            AppLog.Shutdown();
        }
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
