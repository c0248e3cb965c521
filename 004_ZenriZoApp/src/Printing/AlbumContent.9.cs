namespace ZenriZo.App.Printing;

public static partial class AlbumContent
{
}
