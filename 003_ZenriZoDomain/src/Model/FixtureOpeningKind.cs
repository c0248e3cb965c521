/*
 * Four fixture opening kinds: two hinge sides, a drawer, and fold-down.
 */
namespace ZenriZo.Domain.Model;

public enum FixtureOpeningKind
{
    LeftHinge,
    RightHinge,
    Drawer,
    FoldDown,
}
