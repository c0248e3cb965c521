/*
 * Wraps a Guid as a distinct identifier type for fixtures.
 */
namespace ZenriZo.Domain.Model;

public readonly record struct FixtureId(Guid Value)
{
    /// <summary>
    /// Each call draws a fresh random Guid.
    /// </summary>
    public static FixtureId New() => new(Guid.NewGuid());
}
