namespace ZenriZo.Domain.Estimating;

/// <summary>
/// Raised when a formula is not valid. <see cref="Position"/> is the offending character —
/// the one to point at.
/// </summary>
public sealed class FormulaException(string message, int position) : Exception(message)
{
    /// <summary>The character the fault starts at, in the formula's own text.</summary>
    public int Position { get; } = position;
}
