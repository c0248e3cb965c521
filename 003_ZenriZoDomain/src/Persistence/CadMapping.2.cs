namespace ZenriZo.Domain.Persistence;

using ZenriZo.Domain.Model;

internal static class CadMapping
{
	// A CAD reference that fails CadReference.FitsPlan is treated as corruption.
	public static CadReference Read(CadReference reference)
	{
		// A null reference is returned unchanged, and only a present one is checked.
		if (reference is not null && !reference.FitsPlan())
			throw new ProjectFileException(ProjectFileError.Corrupted, "CAD reference parameters exceed the supported limits.");
		return reference;
	}
}
