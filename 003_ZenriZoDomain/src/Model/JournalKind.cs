/*
 * Four journal kinds. Note is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum JournalKind
{
    Note,
    Before,
    HiddenWork,
    Acceptance,
}
