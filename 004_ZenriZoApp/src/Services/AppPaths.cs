/*
 * Holds a per-user root folder and derives every data file and folder location beneath it; each
 * path is recomputed from Root on access.
 */
namespace ZenriZo.App.Services;

public sealed record AppPaths(string Root)
{
    /// <summary>
    /// The base application data folder is created if missing; the ZenriZo folder under it is not.
    /// </summary>
    public static AppPaths Default { get; } = new(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "ZenriZo"));

    public string Logs => Path.Combine(Root, "logs");
    public string Recovery => Path.Combine(Root, "recovery");
    public string Backups => Path.Combine(Root, "backups");
    public string RecentProjects => Path.Combine(Root, "recent.json");
    public string License => Path.Combine(Root, "license.json");
    public string Catalogs => Path.Combine(Root, "catalogs");
    public string Reports => Path.Combine(Root, "reports");
    public string CadJobs => Path.Combine(Root, "cad-jobs");
    public string Templates => Path.Combine(Root, "templates");
    public string Preferences => Path.Combine(Root, "preferences.json");
}
