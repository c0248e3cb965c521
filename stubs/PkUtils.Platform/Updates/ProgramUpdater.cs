// A stand-in for the PkUtils library, written for ZenriZo: new versions of the program and its
// data. The vendor's update server cannot be had, so every question to it is answered as an
// unreachable server answers (UpdateError.Offline); no request leaves the computer.
// The program still counts as one that can update: a copy that cannot is not asked for a licence.
using System.Diagnostics;

namespace PkUtils.Platform.Updates;

/// <summary>A release of the program on the update server.</summary>
public sealed record ProgramRelease(string Version, DateTimeOffset ReleasedAt);

/// <summary>A data package on the update server.</summary>
public sealed record DataPackage(string Name, string Version);

public sealed class ProgramUpdater
{
    private readonly string program;

    private ProgramUpdater(string program) => this.program = program;

    /// <summary>The updater for <paramref name="program"/>, staging downloads in <paramref name="staging"/>;
    /// the stand-in downloads nothing, so neither the web client nor the folder is used.</summary>
    public static ProgramUpdater ForThisProgram(string program, HttpClient web, string staging) => new(program);

    public bool CanUpdate => true;

    /// <summary>The newest release, when it is newer than this one.</summary>
    public Task<ProgramRelease?> Check() => Offline<ProgramRelease?>();

    /// <summary>Downloads and stages a release; answers the executable to start.</summary>
    public Task<string> Install(ProgramRelease release, IProgress<double> progress) => Offline<string>();

    /// <summary>The named data package, when the server has a version newer than <paramref name="version"/>.</summary>
    public Task<(DataPackage Package, byte[] Bytes)?> DownloadNewerData(string package, string version) =>
        Offline<(DataPackage Package, byte[] Bytes)?>();

    /// <summary>Starts <paramref name="executable"/> once this process has exited.</summary>
    public static void Start(string executable) =>
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Process.Start(new ProcessStartInfo(executable) { UseShellExecute = false });

    private Task<T> Offline<T>() => Task.FromException<T>(
        new UpdateException(UpdateError.Offline, $"The update server for {program} cannot be reached."));
}
