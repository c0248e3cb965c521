using System.Text;

namespace ZenriZo.App.Services;

/// <summary>Spreadsheet text: UTF-8 with the mark Excel needs for Cyrillic on every Windows.</summary>
public static class SpreadsheetText
{
    /// <summary>UTF-8 that refuses invalid bytes rather than replacing them.</summary>
    private static readonly UTF8Encoding StrictUtf8 = new(false, true);
    /// <summary>Creates a spreadsheet text using UTF-8 with a byte-order mark.</summary>
    public static StreamWriter Create(string path) => new(path, false, new UTF8Encoding(true));

    /// <summary>Reads text as UTF-8, with or without the mark; what is not valid
    /// UTF-8 is read as Windows-1251, as older files are.</summary>
    public static string Read(string path)
    {
        var bytes = File.ReadAllBytes(path);
        // A UTF-8 byte-order mark settles the encoding. It is skipped so it does not end up in the
        // text, and Excel-made files decode without a strict check.
        if (bytes is [0xEF, 0xBB, 0xBF, ..])
            return Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
        // The strict decoder throws on invalid bytes instead of substituting them, and that
        // failure is the only sign the file is Windows-1251.
        try { return StrictUtf8.GetString(bytes); }
        catch (DecoderFallbackException)
        {
            // .NET does not include code page 1251 until this provider is registered. Registering
            // it again on a later call is harmless.
            Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1251).GetString(bytes);
        }
    }
}
