/*
 * Wraps Guids as distinct circuit and cable route identifiers; New makes a fresh random one.
 */
namespace ZenriZo.Domain.Model;

public readonly record struct CircuitId(Guid Value)
{
    public static CircuitId New() => new(Guid.NewGuid());
}

public readonly record struct CableRouteId(Guid Value)
{
    public static CableRouteId New() => new(Guid.NewGuid());
}
