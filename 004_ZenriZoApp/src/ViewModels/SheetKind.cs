namespace ZenriZo.App.ViewModels;

/// <summary>The sheets of a drawing: the fourteen built-in ones, and a named custom sheet.</summary>
public enum SheetKind
{
    Survey,
    Demolition,
    Partitions,
    Rooms,
    Furniture,
    Plumbing,
    Electrics,
    Lighting,
    Rough,
    Flooring,
    WallFinish,
    Ceilings,
    Estimate,
    Control,
    Custom,
}
