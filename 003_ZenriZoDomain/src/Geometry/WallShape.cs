/*
 * Immutable record that gathers a wall's outline, both faces, solid polygons, face lines and jamb
 * segments.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

public sealed record WallShape(
    WallId Wall,
    ImmutableArray<Vec2> Outline,
    WallFace Left,
    WallFace Right,
    ImmutableArray<ImmutableArray<Vec2>> Solids,
    ImmutableArray<(Vec2 Start, Vec2 End)> FaceLines,
    ImmutableArray<(Vec2 Start, Vec2 End)> Jambs);
