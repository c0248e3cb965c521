using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>Stable identity of a text note on a plan.</summary>
public readonly record struct PlanNoteId(Guid Value)
{
	/// <summary>
	/// Each call yields a fresh random Guid, so notes copied or re-created through this get a new
	/// identity and are not matched to the original.
	/// </summary>
	public static PlanNoteId New() => new(Guid.NewGuid());
}

/// <summary>
/// A text "note" placed on the drawing. <see cref="Target"/> is the anchor (where the leader ends);
/// <see cref="Shelf"/> is the middle point where the leader breaks/turns. Both are plan points.
/// </summary>
public sealed record PlanNote(PlanNoteId Id, PlanPoint Target, PlanPoint Shelf, string Text)
{
	/// <summary>Owning sheet; null on a single/default-plan note.</summary>
	public CustomSheetId? Sheet { get; init; }
}
