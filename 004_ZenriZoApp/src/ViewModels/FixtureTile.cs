using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Immutable display record for the Fixtures-tab tile grid.
/// </summary>
public sealed record FixtureTile(FixtureType Value, string Label, byte[] Preview);
