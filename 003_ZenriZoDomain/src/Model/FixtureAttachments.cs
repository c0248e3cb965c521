/*
 * Carries attached fixtures along when their parent is moved or rotated between two plan variants.
 * Fixtures are handled parents first, so a child reads its parent's already adjusted position from
 * the growing result. A fixture whose parent no longer exists is detached, and attachments that
 * loop back on themselves throw.
 */
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

public static class FixtureAttachments
{
    public static PlanVariant Reconcile(PlanVariant before, PlanVariant after)
    {
        var fixtures = after.Fixtures;
        var pending = after.Fixtures.Values.Where(fixture => fixture.AttachedTo is not null)
            .ToDictionary(fixture => fixture.Id);
        // Fixtures with no parent count as already placed.
        var resolved = after.Fixtures.Keys.Where(id => !pending.ContainsKey(id)).ToHashSet();
        while (pending.Count > 0)
        {
            var ready = pending.Values.Where(fixture =>
                !fixtures.ContainsKey(fixture.AttachedTo!.Value) || resolved.Contains(fixture.AttachedTo.Value)).ToArray();
            // If nothing can progress, every remaining fixture waits on another pending one,
            // either through a loop or by being attached to itself.
            if (ready.Length is 0) throw new InvalidOperationException("Fixture attachments cannot form a cycle.");
            foreach (var fixture in ready)
            {
                var parentId = fixture.AttachedTo!.Value;
                pending.Remove(fixture.Id);
                resolved.Add(fixture.Id);
                if (!fixtures.TryGetValue(parentId, out var newParent))
                {
                    fixtures = fixtures.SetItem(fixture.Id, fixture with { AttachedTo = null });
                    continue;
                }
                // Leave the child as it is unless it was attached to the same parent before, the
                // user has not moved or rotated the child itself, and the parent's position or
                // rotation has changed.
                if (!before.Fixtures.TryGetValue(parentId, out var oldParent)
                    || !before.Fixtures.TryGetValue(fixture.Id, out var old)
                    || old.AttachedTo != parentId || fixture.Position != old.Position
                    || fixture.Rotation != old.Rotation || (newParent.Position == oldParent.Position
                        && newParent.Rotation == oldParent.Rotation)) continue;
                var offset = old.Position.ToVec2() - oldParent.Position.ToVec2();
                // The old offset is rotated by the parent's change in angle. For an offset of
                // (100, 0) and a parent turning from 0 to 90 degrees, the result is (0, 100).
                var radians = (newParent.Rotation - oldParent.Rotation) * Math.PI / 180;
                var rotated = new Vec2(
                    offset.X * Math.Cos(radians) - offset.Y * Math.Sin(radians),
                    offset.X * Math.Sin(radians) + offset.Y * Math.Cos(radians));
                // Adding 360 before the modulo wraps the angle into range; for example, 350 plus a
                // turn of 20 gives 730 % 360 = 10.
                fixtures = fixtures.SetItem(fixture.Id, fixture with
                {
                    Position = PlanPoint.FromComputed(newParent.Position.ToVec2() + rotated),
                    Rotation = (fixture.Rotation + newParent.Rotation - oldParent.Rotation + 360) % 360
                });
            }
        }
        return after with { Fixtures = fixtures };
    }
}
