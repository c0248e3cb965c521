// A stand-in for ACadSharp's DwgReader, written for this project. Reading the binary DWG format is
// beyond this stand-in: it refuses every file and asks for a DXF.
namespace ACadSharp.IO;

public static class DwgReader
{
    public static CadDocument Read(Stream stream, NotificationEventHandler? notification = null)
        => throw new NotSupportedException("DWG files cannot be read by this build. Save the drawing as DXF (ASCII) and import that file.");
}
