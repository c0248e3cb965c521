/*
 * Cable installation is either Surface or Concealed. Surface is zero.
 */
namespace ZenriZo.Domain.Model;

public enum CableInstallationKind
{
    Surface,
    Concealed,
}
