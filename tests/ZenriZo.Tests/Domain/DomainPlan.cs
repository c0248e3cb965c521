using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Tests.Domain;

/// <summary>Plans drawn the way the survey tools draw them: walls added to a WallGraph.</summary>
internal static class DomainPlan
{
    public static readonly WallSpec Block = new(Length.Mm(200), WallAlignment.Center, WallMaterial.Block, ElementStatus.New);

    /// <summary>A closed room of the given outer axis size, its four wall ids from the bottom wall anticlockwise.</summary>
    public static WallGraph Rectangle(int width, int depth, out WallId[] walls)
    {
        var graph = WallGraph.Empty;
        walls = new WallId[4];
        (int X, int Y)[] corners = [(0, 0), (width, 0), (width, depth), (0, depth)];
        for (var index = 0; index < 4; index++)
        {
            var (fromX, fromY) = corners[index];
            var (toX, toY) = corners[(index + 1) % 4];
            graph = graph.AddWall(PlanPoint.Mm(fromX, fromY), PlanPoint.Mm(toX, toY), Block, Length.Mm(20), out walls[index]);
        }
        return graph;
    }

    public static PlanVariant Variant(WallGraph walls) =>
        Project.Create("Test", "Floor", "Variant", Length.Mm(2700)).Floors[0].Active with { Walls = walls };

    public static Opening Window(WallId wall, int centre) =>
        new(OpeningId.New(), wall, OpeningKind.Window, Length.Mm(centre), Length.Mm(900),
            Length.Mm(1400), Length.Mm(900), ElementStatus.New);
}
