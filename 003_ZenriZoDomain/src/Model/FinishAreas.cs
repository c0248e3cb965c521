/*
 * Immutable records that place finishes on a wall side, a floor outline or a ceiling outline, with
 * optional tiling settings on wall and floor areas.
 */
using System;
using System.Collections.Immutable;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// Covers one side of a wall, from Start to End along it and from Bottom to Top in height.
/// </summary>
public sealed record WallFinishSection(
	Guid              Id,
	WallId            Wall,
	WallSide          Side,
	string            Finish,
	Length            Start,
	Length            End,
	Length            Bottom,
	Length            Top)
{
	/// <summary>
	/// Stays null unless given in an initializer.
	/// </summary>
	public TilingSettings?        Tiles            { get; init; }
}

public sealed record FloorFinishZone(
	Guid                          Id,
	string                        Name,
	string                        Finish,
	ImmutableArray<PlanPoint>     Outline)
{
	public TilingSettings?        Layout           { get; init; }
}

/// <summary>
/// Unlike the other two, a ceiling zone has no tiling settings, and EdgeFinish may be null.
/// </summary>
public sealed record CeilingZone(
	Guid                          Id,
	string                        Name,
	string                        Finish,
	Length                        Height,
	string?                       EdgeFinish,
	ImmutableArray<PlanPoint>     Outline);
