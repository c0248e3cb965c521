// A stand-in for the PkUtils library, written for ZenriZo: what a problem report says the program is.
namespace PkUtils.Platform.Diagnostics;

public sealed record ProgramFacts(string Name, string Version, string Flavour);
