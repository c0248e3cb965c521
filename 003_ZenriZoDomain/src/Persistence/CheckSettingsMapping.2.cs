namespace ZenriZo.Domain.Persistence;

using ZenriZo.Domain.Model;

internal static class CheckSettingsMapping
{
	// An invalid recorded set is corruption; an absent payload decodes to the validated defaults.
	public static PlanCheckSettings Read(PlanCheckSettings settings)
	{
		// The defaults pass through the same IsValid check, so every file without settings depends
		// on them being valid.
		settings ??= new();
		if (!settings.IsValid)
			throw new ProjectFileException(ProjectFileError.Corrupted, "Plan checks and ergonomic settings are invalid.");
		return settings;
	}
}
