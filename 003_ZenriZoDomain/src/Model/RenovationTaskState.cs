/*
 * Task states, declared in the order Planned, InProgress, Complete.
 */
namespace ZenriZo.Domain.Model;

public enum RenovationTaskState
{
    Planned,
    InProgress,
    Complete,
}
