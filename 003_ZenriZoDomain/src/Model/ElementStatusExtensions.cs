namespace ZenriZo.Domain.Model;

/// <summary>Which plan view an element with a given status shows in.</summary>
public static class ElementStatusExtensions
{
    /// <summary>
    /// A new element is hidden in the existing view and a demolished one in the planned view. Any
    /// other status shows in both.
    /// </summary>
    public static bool IsVisibleIn(this ElementStatus status, PlanView view)
        => view == PlanView.AsIs ? status != ElementStatus.New : status != ElementStatus.Demolished;
}
