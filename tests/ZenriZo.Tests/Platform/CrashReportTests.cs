/*
 * Checks that a crash report saved through AppLog is listed as unseen by ProblemReport until it is
 * marked seen. AppLog is set up over a temporary folder for logs and reports, and shut down in
 * Dispose before that folder is deleted.
 */
using PkUtils.Platform.Diagnostics;
using ZenriZo.App.Services;
using Xunit;

namespace ZenriZo.Tests.Platform;

/// <summary>AppLog holds the process-wide logger, so this runs apart from the other AppLog tests.</summary>
[Collection("AppLog")]
public sealed class CrashReportTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("zenrizo-crash-").FullName;

    public void Dispose()
    {
        AppLog.Shutdown();
        Directory.Delete(root, recursive: true);
    }

    [Fact]
    public void ACrashReportIsOfferedUntilItIsMarkedSeen()
    {
        var reports = Path.Combine(root, "reports");
        AppLog.Initialize(Path.Combine(root, "logs"), reports);

        AppLog.SaveCrashReport(new InvalidOperationException("the plan fell over"));

        // Exactly one unseen report is listed, and its file holds the exception message.
        var crash = Assert.Single(ProblemReport.UnseenCrashes(reports));
        Assert.Contains("the plan fell over", File.ReadAllText(crash));
        ProblemReport.MarkSeen(crash);
        Assert.Empty(ProblemReport.UnseenCrashes(reports));
    }
}
