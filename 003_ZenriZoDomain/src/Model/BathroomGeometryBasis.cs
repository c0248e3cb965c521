/*
 * Two bathroom geometry bases. ConservativeEnvelope is the default zero.
 */
namespace ZenriZo.Domain.Model;

public enum BathroomGeometryBasis
{
    ConservativeEnvelope,
    FigureFootprint,
}
