/*
 * When the saved file has no plan-check settings, defaults are filled in; any settings that fail
 * IsValid, defaults included, reject the file as corrupted.
 */
namespace ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Model;

internal static class CheckSettingsMapping
{
    public static PlanCheckSettings Read(PlanCheckSettings? settings)
    {
        settings ??= new();
        if (!settings.IsValid)
        {
            throw new ProjectFileException(ProjectFileError.Corrupted,
                "Plan checks and ergonomic settings are invalid.");
        }
        return settings;
    }
}
