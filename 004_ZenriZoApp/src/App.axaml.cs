using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Threading;
using System;
using Avalonia.Markup.Xaml;
using ZenriZo.App.Services;

namespace ZenriZo.App;

public class App : Application
{
    public override void Initialize()
    {
        // The log sink is installed before the XAML is loaded, so messages raised while the styles
        // are built are also captured.
        Avalonia.Logging.Logger.Sink = new AvaloniaLogSink();

        // Mark the filter event as caught so Avalonia does not escalate it into a crash ...
        Dispatcher.UIThread.UnhandledExceptionFilter += (_, args) => args.RequestCatch = true;
        // ... and log it instead of relying on the default "Crash" behaviour.
        Dispatcher.UIThread.UnhandledException += OnDispatcherUnhandledException;

        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var window = new MainWindow();

            // File association / "Open with ...": an argv[0] that points at an
            // existing file becomes the file to open.
            if (desktop.Args is { Length: >= 1 } argv)
            {
                // Only the first argument is considered; any further arguments are ignored, and a
                // path that does not exist leaves the window opening with nothing loaded.
                var candidate = argv[0];
                if (System.IO.File.Exists(candidate))
                    window.OpenOnStart = candidate;
            }

            desktop.MainWindow = window;
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static void OnDispatcherUnhandledException(object? sender, DispatcherUnhandledExceptionEventArgs args)
    {
        // Keep the desktop app alive on a stray UI exception, log it and tell the user.
        args.Handled = true;
        AppLog.Error(args.Exception, "Unhandled exception on the UI thread");

        // With no main window, the exception is only logged.
        if (Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime { MainWindow: MainWindow window })
        {
            // The notice goes through AppLog.Run, so a failure inside it is presumably logged
            // there rather than raising a second unhandled exception from this handler.
            AppLog.Run("Show recoverable error notice", window.ViewModel.NotifyRecoveredError);
        }
    }
}
