/*
 * Checks the project undo history: applying a changed project and undoing it gives back the very
 * same earlier instance, and redo restores the changed one. Applying a new change after an undo
 * clears the redo step.
 */
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using Xunit;

namespace ZenriZo.Tests.Domain;

public sealed class ModelHistoryTests
{
    [Fact]
    public void Undo_and_redo_step_through_applied_projects_and_a_new_change_drops_the_redo()
    {
        var empty = Project.Create("Test", "Floor", "Variant", Length.Mm(2700));
        var floor = empty.Floors[0];
        var walled = empty.UpdateWalls(floor.Id, floor.ActiveVariant, none => DomainPlan.Rectangle(4000, 3000, out _));
        var history = new ModelHistory<Project>(empty);

        history.Apply(walled, "Draw room");
        history.Undo();

        Assert.Same(empty, history.Current);
        Assert.Equal("Draw room", history.RedoDescription);
        history.Redo();
        Assert.Same(walled, history.Current);

        history.Undo();
        // The undo leaves "Draw room" waiting as a redo, and applying a change now discards it, so
        // only "Rename" remains.
        history.Apply(empty with { Name = "Renamed" }, "Rename");
        Assert.False(history.CanRedo);
        Assert.Equal("Rename", history.UndoDescription);
    }
}
