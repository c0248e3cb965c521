namespace ZenriZo.Domain.Model;
/// <summary>A row in the numbered explication of rooms.</summary>
public sealed record ExplicationRow(
    int Number, Room Room, ZenriZo.Domain.Units.Area Area, decimal Factor)
{
    /// <summary>The area counted as part of the reported whole.</summary>
    public ZenriZo.Domain.Units.Area Counted => Area * Factor;
}
