/*
 * Five cost categories. Labour is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum CostCategory
{
    Labour,
    Materials,
    Equipment,
    Delivery,
    Other,
}
