/*
 * Wraps a Guid as a room identifier; New draws a random one.
 */
namespace ZenriZo.Domain.Model;
public readonly record struct RoomId(Guid Value)
{
    public static RoomId New() => new(Guid.NewGuid());
}
