/*
 * Estimating stages, declared Demolition through Finish, followed by Other.
 */
namespace ZenriZo.Domain.Estimating;

public enum Stage
{
    Demolition,
    Construction,
    Rough,
    Finish,
    Other,
}
