namespace ZenriZo.Domain.Model;

/// <summary>
/// Seven house types. Unknown is zero, so an unset value reads as Unknown.
/// </summary>
public enum HouseType
{
    Unknown,
    Panel,
    Brick,
    Monolith,
    Block,
    Wood,
    Other,
}
