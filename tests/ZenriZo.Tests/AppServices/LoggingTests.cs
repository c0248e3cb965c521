using System.Diagnostics;
using ZenriZo.App.Services;
using Xunit;

namespace ZenriZo.Tests.AppServices;

/// <summary>AppLog and the crash monitor share the process-wide logger, so these run one at a time.</summary>
[Collection("AppLog")]
public sealed class LoggingTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("zenrizo-log-").FullName;

    public void Dispose()
    {
        AppLog.Shutdown();
        Directory.Delete(root, recursive: true);
    }

    [Fact]
    public void AppLogWritesToTheNextFolderWhenTheFirstIsNotWritable()
    {
        Assert.SkipUnless(OperatingSystem.IsLinux(), "The fallback folder is moved through XDG_DATA_HOME.");
        // A file standing where the logs folder's parent should be makes the first folder unusable;
        // the next fallback (local application data) is pointed into the test's folder.
        var blocked = Path.Combine(root, "blocked");
        File.WriteAllText(blocked, "");
        var data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // GetFolderPath names only a folder that exists.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(root, "data")).FullName);
        try
        {
            AppLog.Initialize(Path.Combine(blocked, "logs"), Path.Combine(root, "reports"));
            AppLog.Warning("marker {Value}", 42);
            AppLog.Shutdown();
        }
        finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", data); }

        Assert.Equal(Path.Combine(root, "data", "ZenriZo", "logs"), AppLog.Directory);
        var text = string.Concat(Directory.GetFiles(AppLog.Directory, "*.log").Select(File.ReadAllText));
        Assert.Contains("[WRN] marker 42", text);
    }

    [Fact]
    public void AChildThatDiesLeavesACrashReportAndACleanExitNone()
    {
        Assert.SkipWhen(OperatingSystem.IsWindows(), "The monitored child here is a POSIX shell.");
        var reports = Path.Combine(root, "reports");
        AppLog.Initialize(Path.Combine(root, "logs"), reports);

        Assert.Equal(0, CrashMonitor.Run(new ProcessStartInfo("sh", ["-c", "exit 0"])));
        Assert.False(Directory.Exists(reports) && Directory.EnumerateFiles(reports, "*", SearchOption.AllDirectories).Any());

        Assert.Equal(137, CrashMonitor.Run(new ProcessStartInfo("sh", ["-c", "kill -KILL $$"])));
        Assert.Contains(Directory.GetFiles(reports, "*", SearchOption.AllDirectories),
            file => File.ReadAllText(file).Contains("exit code 137"));
    }
}
