// A stand-in for the PkUtils library, written for ZenriZo: the copy of the program that runs.
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PkUtils.Platform.Updates;

public sealed class InstalledProgram
{
    private InstalledProgram(string flavour) => Flavour = flavour;

    /// <summary>Which build this is: the platform it was built for, and "debug" for a debug build.</summary>
    public string Flavour { get; }

    /// <summary>The running copy of <paramref name="program"/>.</summary>
    public static InstalledProgram Current(string program) => new(
        Assembly.GetEntryAssembly()?.GetCustomAttribute<DebuggableAttribute>()?.IsJITOptimizerDisabled == true
            ? RuntimeInformation.RuntimeIdentifier + " debug"
            : RuntimeInformation.RuntimeIdentifier);
}
