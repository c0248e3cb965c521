/*
 * Typed identifiers wrap a Guid so that node, wall, opening, floor and variant ids cannot be
 * swapped for one another, and each New() draws a fresh random Guid.
 */
namespace ZenriZo.Domain.Model;

public readonly record struct NodeId(Guid Value) { public static NodeId New() => new(Guid.NewGuid()); }
public readonly record struct WallId(Guid Value) { public static WallId New() => new(Guid.NewGuid()); }
public readonly record struct OpeningId(Guid Value) { public static OpeningId New() => new(Guid.NewGuid()); }
public readonly record struct FloorId(Guid Value) { public static FloorId New() => new(Guid.NewGuid()); }
public readonly record struct VariantId(Guid Value) { public static VariantId New() => new(Guid.NewGuid()); }
