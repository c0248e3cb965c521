namespace ZenriZo.Domain.Model;

/// <summary>Identity of a passage on a floor plan.</summary>
public readonly record struct PassageId(Guid Value)
{
    /// <summary>
    /// Each call yields a fresh random identity; use the constructor to restore a stored one.
    /// </summary>
    public static PassageId New() => new(Guid.NewGuid());
}
