using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A single floor room's rough purchase calculation: the house-level slot the
/// inputs came from, the room, and the computed layout.
/// </summary>
/// <param name="Floor">The floor slot this room belongs to.</param>
/// <param name="Room">The room (for its name / wall type).</param>
/// <param name="Layout">The computed per-wall rows and vertical-joint warnings.</param>
public sealed record RoughPurchase(FloorId Floor, Room Room, RoughLayout Layout);
