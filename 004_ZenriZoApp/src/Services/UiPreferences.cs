/*
 * Stores interface preferences as a versioned JSON file with camelCase names and enum values. Save
 * validates, serializes into memory and then moves a temporary file into place. Load reads the
 * file back through Read and turns any missing, oversized or invalid file into default
 * preferences.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenriZo.App.Services;

/// <summary>Presentation preferences.</summary>
public sealed record UiPreferences(UiTheme Theme = UiTheme.System, int ScalePercent = 100,
    bool TouchNavigation = true, bool LargeHandles = false,
    bool TutorialCompleted = false, int TutorialStep = 0, bool InspectorOpen = true, int Format = 1)
{
    /// <summary>
    /// Format must be 1, Theme a named UiTheme member, ScalePercent one of five fixed steps and
    /// TutorialStep within 0 to 7; for example, ScalePercent 110 fails. JsonIgnore keeps this
    /// computed flag out of the file.
    /// </summary>
    [JsonIgnore]
    public bool IsValid =>
        this.Format == 1 && Enum.IsDefined(this.Theme) &&
        this.ScalePercent is 100 or 125 or 150 or 175 or 200 && this.TutorialStep is >= 0 and <= 7;
}

/// <summary>CamelCase versioned JSON preference storage.</summary>
public static class UiPreferenceFile
{
    static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
    };

    public static UiPreferences Read(Stream input)
    {
        // Reading Length needs a seekable stream, and the file must hold 1 to 8,192 bytes. A
        // non-seekable stream is rejected with the same exception.
        if (!input.CanSeek || input.Length <= 0 || input.Length > 8 * 1024)
            throw new InvalidDataException("Preferences file exceeds the supported size.");
        var preferences = JsonSerializer.Deserialize<UiPreferences>(input, Json);
        if (preferences is null || !preferences.IsValid)
            throw new InvalidDataException("Invalid interface preferences.");
        return preferences;
    }

    public static void Write(Stream output, UiPreferences preferences)
    {
        // Validating before serializing means an invalid record never reaches the stream, so Save
        // leaves the existing file untouched.
        if (!preferences.IsValid)
            throw new InvalidDataException("Invalid interface preferences.");
        JsonSerializer.Serialize(output, preferences, Json);
    }

    /// <summary>Loads a missing, invalid or unreadable file as defaults.</summary>
    public static UiPreferences Load(string path)
    {
        if (!File.Exists(path)) return new UiPreferences();
        try
        {
            using var stream = File.OpenRead(path);
            return Read(stream);
        }
        catch (Exception failure)
        {
            AppLog.Warning(failure, "Invalid interface preferences; using defaults");
            return new UiPreferences();
        }
    }

    public static void Save(string path, UiPreferences preferences)
    {
        using var output = new MemoryStream();
        Write(output, preferences);
        byte[] bytes = output.ToArray();
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        // The random suffix keeps concurrent saves from sharing a temporary file, and Move with
        // overwrite then replaces any previous file.
        string temporary = path + ".partial-" + Guid.NewGuid().ToString("N");
        try
        {
            File.WriteAllBytes(temporary, bytes);
            File.Move(temporary, path, overwrite: true);
        }
        finally
        {
            if (File.Exists(temporary))
                AppLog.Run("Remove incomplete preferences file", () => File.Delete(temporary));
        }
    }
}
