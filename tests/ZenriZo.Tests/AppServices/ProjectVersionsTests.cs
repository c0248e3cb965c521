/*
 * Checks that ProjectVersions.Capture stores the current plan as a revision backed by an
 * attachment. It also checks that Restore rebuilds the project from that revision while keeping
 * the revision list and its attachment, and that an unknown revision id throws ArgumentException.
 */
using ZenriZo.App.Interop;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using Xunit;

namespace ZenriZo.Tests.AppServices;

public sealed class ProjectVersionsTests
{
    [Fact]
    public void ARestoredRevisionBringsBackThePlanAndKeepsTheRevisions()
    {
        var project = Project.Create("Flat", "1", "A", Length.Mm(2700));
        var floor = project.Floors[0];
        var spec = new WallSpec(Length.Mm(120), WallAlignment.Center, WallMaterial.Brick, ElementStatus.Existing);
        project = project.UpdateWalls(floor.Id, floor.ActiveVariant,
            graph => graph.AddWall(PlanPoint.Mm(0, 0), PlanPoint.Mm(3000, 0), spec, Length.Mm(20), out _));

        var captured = ProjectVersions.Capture(project, "before", DateTimeOffset.Now);
        var revision = Assert.Single(captured.Revisions);
        // The walls are wiped and the name changed after the capture, so the restore has visible
        // changes to undo.
        var changed = captured.UpdateWalls(floor.Id, floor.ActiveVariant, _ => WallGraph.Empty) with { Name = "Changed" };

        var restored = ProjectVersions.Restore(changed, revision.Id);
        Assert.Equal("Flat", restored.Name);
        // The wall's far node is the only one with a non-zero X, so finding it at 3000 shows the
        // wall came back.
        Assert.Equal(3000m, Assert.Single(restored.Floor(floor.Id).Active.Walls.Nodes.Values, node => node.Position.X != 0).Position.X);
        Assert.Equal(revision, Assert.Single(restored.Revisions));
        Assert.True(restored.Attachments.ContainsKey(revision.Attachment));
        Assert.Throws<ArgumentException>(() => ProjectVersions.Restore(changed, Guid.NewGuid()));
    }
}
