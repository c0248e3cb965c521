/*
 * Runs the real program and its CAD worker as separate processes and checks what they leave
 * behind. The first test starts the program with no display, waits for it to fail, then reads the
 * log and the single crash report under a redirected config folder and shows that report exactly
 * once through a new main window view model. The second compares a worker's read of a small DXF
 * file with an in-process read. The third opens the About dialog and checks the licence files
 * shipped beside the program.
 */
using System.Diagnostics;
using System.Text.Json;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using PkUtils.Platform.Diagnostics;
using Xunit;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.Export;
using ZenriZo.Tests.Documents;

namespace ZenriZo.Tests.Start;

/// <summary>The program's own processes, and what the log and the crash reports keep of them. AppLog
/// holds the process-wide logger, so these run apart from the other AppLog tests.</summary>
[Collection("AppLog")]
public sealed class ProgramTests : IDisposable
{
    /// <summary>
    /// Each test gets its own temporary root, removed in Dispose.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("zenrizo-program-").FullName;

    public void Dispose()
    {
        // The logger is shut down before the folder goes, so the next AppLog test starts without
        // one.
        AppLog.Shutdown();
        Directory.Delete(root, recursive: true);
    }

    [AvaloniaFact]
    public async Task ASessionThatFailsUnderTheMonitorLeavesOneCrashReportShownAtTheNextStart()
    {
        Assert.SkipUnless(OperatingSystem.IsLinux(), "Without a display the session fails only where X11 is the platform.");
        // The program as a user starts it, with no display to open its window on.
        var start = CrashMonitor.Self([])!;
        // Redirects the program's configuration folder, so its logs and reports land under
        // root/ZenriZo, where the paths below read them.
        start.Environment["XDG_CONFIG_HOME"] = root;
        // Both display variables are removed so the session has no display to open its window on.
        start.Environment.Remove("DISPLAY");
        start.Environment.Remove("WAYLAND_DISPLAY");
        using (var program = Process.Start(start)!)
        {
            // Waits at most two minutes, and kills the whole process tree if the program still
            // runs, so no child outlives the test.
            try { await program.WaitForExitAsync(TestContext.Current.CancellationToken).WaitAsync(TimeSpan.FromMinutes(2)); }
            finally { if (!program.HasExited) program.Kill(entireProcessTree: true); }
            Assert.Equal(1, program.ExitCode);
        }

        var paths = new AppPaths(Path.Combine(root, "ZenriZo"));
        // Exactly one log file must exist, and it must record the exit code 1 seen above.
        var log = File.ReadAllText(Assert.Single(Directory.GetFiles(paths.Logs)));
        Assert.Contains("[WRN] The session ended with exit code 1", log);
        var crash = File.ReadAllText(Assert.Single(ProblemReport.UnseenCrashes(paths.Reports)));
        Assert.Contains("StartWithClassicDesktopLifetime", crash);

        var (shell, script) = ScriptedShell.Create();
        var window = new MainWindowViewModel(shell, paths);
        // Called twice on purpose: the report is shown only the first time, and afterwards no
        // unseen crash remains.
        await window.ShowLastCrash();
        await window.ShowLastCrash();

        var report = Assert.IsType<ProblemReportViewModel>(Assert.Single(script.All(nameof(IShell.ShowProblemReport))));
        Assert.Equal((Strings.ReportAfterCrash, crash), (report.Heading, report.Text));
        Assert.Empty(ProblemReport.UnseenCrashes(paths.Reports));
    }

    [AvaloniaFact]
    public async Task TheCadWorkerProcessHandsBackTheDrawingTheReaderReads()
    {
        var input = Path.Combine(root, "room.dxf");
        // A minimal DXF as group-code/value pairs, one per line: a single LINE on layer Walls from
        // (0,0,0) to (3000,0,0).
        File.WriteAllText(input, string.Join("\n", (object[])[
            0, "SECTION", 2, "ENTITIES", 0, "LINE", 8, "Walls", 10, 0, 20, 0, 30, 0, 11, 3000, 21, 0, 31, 0,
            0, "ENDSEC", 0, "EOF"]) + "\n");

        var (drawing, source) = await CadWorker.ReadAsync(input, Path.Combine(root, "jobs"));

        // Both drawings are compared through their JSON form, so equal content passes whatever
        // equality the drawing type defines.
        Assert.Equal(JsonSerializer.Serialize(CadImport.Read(input)), JsonSerializer.Serialize(drawing));
        Assert.Single(drawing.Strokes);
        // The worker also hands back the source file's bytes unchanged.
        Assert.Equal(File.ReadAllBytes(input), source);
    }

    [AvaloniaFact]
    public async Task AboutListsTheFontLicenceAndTheLicenceAgreementShippedBesideTheProgram()
    {
        var window = new App.MainWindow(new AppPaths(root), initializeSession: false);
        window.Show();
        // Not awaited yet: the dialog stays open until it is closed near the end, then the task is
        // awaited.
        var shown = window.ViewModel.ShowAboutCommand.ExecuteAsync(null);
        var about = WindowTests.Dialog<AboutWindow>(window);
        Assert.Contains(Strings.AboutEula, about.GetLogicalDescendants().OfType<Avalonia.Controls.Button>().Select(button => button.Content));
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "LICENSE.md")));
        var font = ThirdPartyNotices.Components.Single(component => component.Name.StartsWith("PT Sans", StringComparison.Ordinal));
        Assert.Contains(font.License, File.ReadAllText(ThirdPartyNotices.FontLicenceFile));
        // The test application has no theme to lay out the list with, so a row is built from its template.
        var list = Avalonia.Controls.ControlExtensions.GetControl<Avalonia.Controls.ItemsControl>(about, "Components");
        Assert.Same(ThirdPartyNotices.Components, list.ItemsSource);
        // The row is built from the list's item template for the font component, put in the window
        // and given the component as its data context so its bindings resolve; its text blocks
        // must read name, author and licence in that order.
        var row = list.ItemTemplate!.Build(font)!;
        about.Content = row;
        row.DataContext = font;
        Assert.Equal([font.Name, font.Author, font.License], row.GetLogicalDescendants().OfType<Avalonia.Controls.TextBlock>().Select(block => block.Text));
        about.Close();
        await shown;
    }
}
