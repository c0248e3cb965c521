/*
 * Problem severity levels. ServiceChecks emits Notice and Warning but never Error.
 */
namespace ZenriZo.Domain.Checks;

public enum Severity
{
    Notice,
    Warning,
    Error,
}
