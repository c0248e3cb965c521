/*
 * Two plan views, AsIs and ToBe. AsIs is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum PlanView
{
    AsIs,
    ToBe,
}
