/*
 * Pairs any value with the text shown for it.
 */
namespace ZenriZo.App.ViewModels;

public sealed record Choice<T>(T Value, string Label)
{
    /// <summary>
    /// Replaces the record's generated ToString, which would list both members.
    /// </summary>
    public override string ToString() => Label;
}
