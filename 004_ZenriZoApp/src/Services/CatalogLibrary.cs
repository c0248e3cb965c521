using ZenriZo.Domain.Estimating;

namespace ZenriZo.App.Services;

/// <summary>
/// The reference catalogs downloaded by the update check, kept in a folder: the newest edition of
/// the built-in catalog found there is the current one, and without any the built-in catalog is.
/// </summary>
public sealed class CatalogLibrary(string folder)
{
    private Catalog? current;

    /// <summary>The newest stored edition, else the built-in catalog.</summary>
    public Catalog Current => current ??= Newest();

    /// <summary>
    /// Stores a downloaded catalog under <paramref name="name"/>. A catalog that does not read
    /// is refused with <see cref="CatalogException"/> and nothing is stored.
    /// </summary>
    public void Keep(byte[] bytes, string name)
    {
        using (var check = new MemoryStream(bytes, writable: false)) CatalogFile.Read(check);
        Directory.CreateDirectory(folder);
        var file = Path.GetFileName(name);
        var path = Path.Combine(folder, file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? file : file + ".json");
        // Written beside the target and moved, so a failed write never leaves half a catalog.
        var temporary = path + ".partial-" + Guid.NewGuid().ToString("N");
        File.WriteAllBytes(temporary, bytes);
        File.Move(temporary, path, overwrite: true);
        current = null;
    }

    private Catalog Newest()
    {
        var newest = CatalogFile.BuiltIn();
        if (!Directory.Exists(folder)) return newest;
        foreach (var path in Directory.EnumerateFiles(folder, "*.json"))
        {
            try
            {
                using var stream = File.OpenRead(path);
                var stored = CatalogFile.Read(stream);
                if (stored.IsNewerEditionOf(newest)) newest = stored;
            }
            catch (Exception exception) when (exception is CatalogException or IOException or UnauthorizedAccessException)
            {
                AppLog.Warning(exception, "Stored reference catalog {Path} is skipped", path);
            }
        }
        return newest;
    }
}
