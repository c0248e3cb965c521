/*
 * Two album paper sizes. A4 is the default zero value.
 */
namespace ZenriZo.Domain.Model;

public enum AlbumPaper
{
    A4,
    A3,
}
