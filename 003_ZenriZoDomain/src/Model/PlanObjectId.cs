namespace ZenriZo.Domain.Model;

/// <summary>Stable identity of a kitchen element on the plan (drag handle).</summary>
public readonly record struct PlanObjectId(Guid Value)
{
    /// <summary>A new random identity.</summary>
    public static PlanObjectId New() => new(Guid.NewGuid());
}
