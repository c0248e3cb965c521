/*
 * Guid-backed identifier for custom sheets; New() draws a fresh random Guid.
 */
namespace ZenriZo.Domain.Model;

public readonly record struct CustomSheetId(global::System.Guid Value)
{
    public static CustomSheetId New() =>
        new(global::System.Guid.NewGuid());
}
