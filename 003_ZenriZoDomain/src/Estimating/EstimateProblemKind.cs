/*
 * Estimate problem kinds covering missing prices and unlinked work or materials.
 */
namespace ZenriZo.Domain.Estimating;

public enum EstimateProblemKind
{
    WorkWithoutPrice,
    MaterialWithoutPrice,
    WorkWithoutMaterials,
    MaterialNotUsed,
}
