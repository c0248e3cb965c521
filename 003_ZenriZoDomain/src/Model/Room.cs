using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// A room in a floor plan, identified by <see cref="Id"/> and grown from the
/// interior point <see cref="Seed"/>.
/// </summary>
public sealed record Room(
	RoomId            Id,
	PlanPoint         Seed,
	string            Name,
	RoomType          Type)
{
	/// <summary>Intended ceiling height; null when it follows the enclosing floor's.</summary>
	public Length?                CeilingHeight    { get; init; }
	/// <summary>
	/// Defaults to the finish chosen by room type until set explicitly.
	/// </summary>
	public RoomFinish             Finish           { get; init; } = RoomFinish.ByType;
	/// <summary>
	/// Starts from default rough settings rather than null.
	/// </summary>
	public RoughSettings          Rough            { get; init; } = new();
	/// <summary>
	/// Lighting, bathroom and climate settings have no initializer, so they hold their type's
	/// default until set.
	/// </summary>
	public LightingDesign         Lighting         { get; init; }
	public BathroomSettings       Bathroom         { get; init; }
	public RoomClimate            Climate          { get; init; }
}
