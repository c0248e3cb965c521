/*
 * Computes a materials take-off for the walls of one status. Of builds wall geometry in the plan
 * view that matches the status, then averages each wall's two net face areas and multiplies by
 * thickness to get volume. It then groups the walls by material and turns each summed volume into
 * mass through the Densities table. MaterialQuantity holds one row per material.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

public sealed record MaterialQuantity(
    WallMaterial Material,
    Area Area,
    decimal CubicMetres,
    decimal Kilograms);

public static class WallQuantities
{
    /// <summary>
    /// Indicative bulk densities (kg/m3) per material.
    /// </summary>
    public static readonly ImmutableDictionary<WallMaterial, decimal> Densities =
        ImmutableDictionary.CreateRange(new[]
        {
            KeyValuePair.Create(WallMaterial.Concrete, 2400m),
            KeyValuePair.Create(WallMaterial.Brick, 1800m),
            KeyValuePair.Create(WallMaterial.Block, 600m),
            KeyValuePair.Create(WallMaterial.Plasterboard, 280m),
            KeyValuePair.Create(WallMaterial.Wood, 500m),
            KeyValuePair.Create(WallMaterial.Glass, 2500m),
            KeyValuePair.Create(WallMaterial.Other, 1500m)
        });

    /// <summary>
    /// Materials take-off for walls of one status. The elevation area is the
    /// mean of the two faces: exact for prismatic walls, and an ordering
    /// estimate for varying-thickness ones.
    /// </summary>
    public static IReadOnlyList<MaterialQuantity> Of(
        WallGraph graph, ElementStatus status, Length defaultHeight)
    {
        // Demolished walls are measured in the as-is plan and all other statuses in the to-be
        // plan, so the geometry comes from the plan in which those walls exist.
        var view = status == ElementStatus.Demolished ? PlanView.AsIs : PlanView.ToBe;
        var geometry = WallGeometry.Build(graph, view, defaultHeight);

        var rows = graph.Walls.Values
            .Where(wall => wall.Status == status)
            .Select(wall =>
            {
                var shape = geometry.Walls[wall.Id];
                // For example, net faces of 10,000,000 and 9,000,000 mm² give a mean of 9,500,000
                // mm², which is 9.5 m². A 0.1 m thick wall then gives 0.95 m³.
                var area = Area.FromComputed(
                    (double)(shape.Left.Net.SquareMillimetres + shape.Right.Net.SquareMillimetres) / 2.0);
                var volume = area.SquareMetres * wall.Thickness.In(LengthUnit.Metre);
                return (Material: wall.Material, Area: area, volume);
            })
            .GroupBy(entry => entry.Material)
            .OrderBy(group => group.Key)
            .Select(group =>
            {
                var volume = group.Sum(entry => entry.volume);
                // Mass is summed volume times density, so 0.95 m³ of concrete gives 2280 kg.
                return new MaterialQuantity(
                    group.Key,
                    group.Aggregate(Area.Zero, (sum, entry) => sum + entry.Area),
                    volume,
                    volume * Densities[group.Key]);
            });

        // Only materials that have matching walls produce a row, so the list is empty when no wall
        // has the status.
        return [.. rows];
    }
}
