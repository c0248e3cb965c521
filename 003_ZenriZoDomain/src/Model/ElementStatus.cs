/*
 * Lifecycle state of a plan element: kept, removed or added.
 */
namespace ZenriZo.Domain.Model;

public enum ElementStatus
{
    Existing,
    Demolished,
    New,
}
