/*
 * Passes a missing CAD reference through unchanged and rejects one that fails FitsPlan as a
 * corrupted project file.
 */
namespace ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Model;

internal static class CadMapping
{
    public static CadReference? Read(CadReference? reference)
    {
        if (reference is not null && !reference.FitsPlan())
        {
            throw new ProjectFileException(ProjectFileError.Corrupted,
                "CAD reference parameters exceed the supported limits.");
        }

        return reference;
    }
}
