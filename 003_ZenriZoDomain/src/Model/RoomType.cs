/*
 * Twelve room types. Unspecified is zero, so an unset value reads as Unspecified.
 */
namespace ZenriZo.Domain.Model;

public enum RoomType
{
    Unspecified,
    Living,
    Bedroom,
    Kitchen,
    Bathroom,
    Toilet,
    Corridor,
    Hall,
    Storage,
    Balcony,
    Loggia,
    Other,
}
