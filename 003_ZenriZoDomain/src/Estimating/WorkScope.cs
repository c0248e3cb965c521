/*
 * Two work scopes, Room and Plan. Room is the default zero value.
 */
namespace ZenriZo.Domain.Estimating;

public enum WorkScope
{
    Room,
    Plan,
}
