/*
 * Immutable record that groups an opening's areas, reveal depth, edge endpoints and direction.
 */
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Geometry;
public sealed record OpeningGeometry(OpeningId Opening, Area Area, Area Reveals, Length RevealDepth, Vec2 LeftStart, Vec2 LeftEnd, Vec2 RightStart, Vec2 RightEnd, Vec2 Direction);
