/*
 * Runs the plan checks on small plans built with the DomainPlan helpers. A closed rectangle with a
 * window well inside one wall raises nothing above a notice. Openings placed past a wall's end are
 * reported as errors, and the kind of error depends on what stands at that end: a junction with
 * another wall or a free end.
 */
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using Xunit;

namespace ZenriZo.Tests.Domain;

public sealed class PlanChecksTests
{
    [Fact]
    public void A_closed_room_with_a_window_inside_its_wall_passes()
    {
        var graph = DomainPlan.Rectangle(4000, 3000, out var walls);
        var plan = DomainPlan.Variant(graph.AddOpening(DomainPlan.Window(walls[0], 2000)));

        Assert.DoesNotContain(PlanChecks.Run(plan), problem => problem.Severity > Severity.Notice);
    }

    [Fact]
    public void An_opening_past_a_wall_end_is_an_error_named_for_what_stands_at_that_end()
    {
        // The extra 2000 mm wall from x 6000 to 8000 touches none of the room's walls, so both of
        // its ends are free.
        var graph = DomainPlan.Rectangle(4000, 3000, out var walls)
            .AddWall(PlanPoint.Mm(6000, 0), PlanPoint.Mm(8000, 0), DomainPlan.Block, Length.Mm(20), out var lone);
        // At 3800 along the 4000 mm wall the window reaches the corner where the next wall joins,
        // while at 1800 on the lone 2000 mm wall it runs past a free end.
        var atCorner = DomainPlan.Window(walls[0], 3800);
        var pastFreeEnd = DomainPlan.Window(lone, 1800);
        var plan = DomainPlan.Variant(graph.AddOpening(atCorner).AddOpening(pastFreeEnd));

        var problems = PlanChecks.Run(plan);

        Assert.Contains(problems, problem => problem is { Kind: ProblemKind.OpeningOverJunction, Severity: Severity.Error }
            && problem.Element.Equals(atCorner.Id));
        Assert.Contains(problems, problem => problem is { Kind: ProblemKind.OpeningBeyondWall, Severity: Severity.Error }
            && problem.Element.Equals(pastFreeEnd.Id));
    }
}
