namespace ZenriZo.Domain.Model;

public sealed partial record SpatialRule
{
    /// <summary>
    /// Valid with a non-empty Id, a name of 1 to 200 characters, a defined measure, a first
    /// fixture, a second fixture (when given) that is another one, each limit given from 0 to
    /// 100000 with the minimum not above the maximum, and a source of at most 2000
    /// characters.
    /// </summary>
    public bool IsValid => Id != Guid.Empty && Name is { Length: > 0 and <= 200 } &&
                           Enum.IsDefined(Measure) &&
                           First.Value != Guid.Empty &&
                           (Second is null || Second.Value.Value != Guid.Empty && Second.Value != First) &&
                           Minimum is null or >= 0 and <= 100_000 && Maximum is null or >= 0 and <= 100_000 &&
                           (Minimum is null || Maximum is null || Minimum <= Maximum) &&
                           Source is { Length: <= 2000 };
}
