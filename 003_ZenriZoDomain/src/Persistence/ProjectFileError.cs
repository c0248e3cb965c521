/*
 * Four project file error reasons. NotAFile is the default zero value.
 */
namespace ZenriZo.Domain.Persistence;

public enum ProjectFileError
{
    NotAFile,
    NewerVersion,
    Corrupted,
    TooLarge,
}
