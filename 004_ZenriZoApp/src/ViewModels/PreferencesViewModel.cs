/*
 * Loads interface preferences from a file at construction, mirrors them into bindable choice and
 * flag properties, and saves changes back to that file. Editing a bound property calls Update,
 * which builds a new preferences record and passes it to Apply. Apply validates the record, sets
 * the bound properties while the refreshing flag is up so their change handlers do not re-enter
 * Update, saves when asked, then raises notifications and Changed. SetInspectorOpen changes and
 * saves only the inspector flag, without raising Changed.
 */
using System.IO;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;

namespace ZenriZo.App.ViewModels;

public sealed partial class PreferencesViewModel : ObservableObject {
    private readonly string path;
    /// <summary>
    /// True while Apply writes the bound properties, so their change handlers return instead of
    /// building a record from half-updated values.
    /// </summary>
    private bool refreshing;
    public UiPreferences Configuration { get; private set; } = new(UiTheme.System, 100, true, false, false, 0, true, 1);
    public IReadOnlyList<Choice<UiTheme>> Themes { get; } = [new(UiTheme.System, Strings.ThemeSystem), new(UiTheme.Light, Strings.ThemeLight), new(UiTheme.Dark, Strings.ThemeDark)];
    public IReadOnlyList<Choice<int>> Scales { get; } = [new(100, "100%"), new(125, "125%"), new(150, "150%"), new(175, "175%"), new(200, "200%")];
    public event EventHandler? Changed;

    public PreferencesViewModel(AppPaths paths) {
        path = paths.Preferences;
        // The loaded record is applied without saving it back; an invalid record makes Apply
        // throw, so construction fails.
        Apply(UiPreferenceFile.Load(path), false);
    }

    [ObservableProperty] private Choice<UiTheme>? theme;
    [ObservableProperty] private Choice<int>? scale;
    [ObservableProperty] private bool touchNavigation;
    [ObservableProperty] private bool largeHandles;
    [ObservableProperty] public partial string? Error { get; private set; }
    /// <summary>
    /// For example, a ScalePercent of 150 gives 1.5.
    /// </summary>
    public double InterfaceScale => Configuration.ScalePercent / 100d;
    public ScaleTransform Transform => new(InterfaceScale, InterfaceScale);

    partial void OnThemeChanged(Choice<UiTheme>? value) => Update();

    partial void OnScaleChanged(Choice<int>? value) => Update();

    partial void OnTouchNavigationChanged(bool value) => Update();

    partial void OnLargeHandlesChanged(bool value) => Update();

    private void Update() {
        // With no theme or scale selected there is nothing to build a complete record from.
        if (refreshing || Theme is null || Scale is null) {
            return;
        }

        // The with expression carries InspectorOpen and every other unlisted field over unchanged.
        Apply(Configuration with {
            Theme = Theme.Value,
            ScalePercent = Scale.Value,
            TouchNavigation = TouchNavigation,
            LargeHandles = LargeHandles
        });
    }

    public void Apply(UiPreferences preferences, bool persist = true) {
        if (!preferences.IsValid) {
            throw new InvalidDataException("Invalid interface preferences.");
        }

        refreshing = true;
        try {
            Configuration = preferences;
            // Single throws unless exactly one entry matches, for example a scale of 110 against
            // the five listed scales.
            Theme = Themes.Single(item => item.Value == preferences.Theme);
            Scale = Scales.Single(item => item.Value == preferences.ScalePercent);
            TouchNavigation = preferences.TouchNavigation;
            LargeHandles = preferences.LargeHandles;
            // A failed save is logged and shown through Error instead of thrown; Configuration
            // keeps the new values either way.
            if (persist) {
                try {
                    UiPreferenceFile.Save(path, preferences);
                    Error = null;
                } catch (Exception caught) {
                    AppLog.Error(caught, "Cannot save interface preferences");
                    Error = Strings.PreferencesFailed;
                }
            }
        } finally {
            // Reset in finally so a throwing Single or save does not leave Update disabled for
            // good.
            refreshing = false;
        }
        // Raised only after the flag is cleared and only when nothing above has thrown.
        OnPropertyChanged(nameof(Configuration));
        OnPropertyChanged(nameof(InterfaceScale));
        OnPropertyChanged(nameof(Transform));
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Persists the inspector's open state immediately.</summary>
    public void SetInspectorOpen(bool open) {
        // An unchanged value returns early, so no notification and no file write.
        if (Configuration.InspectorOpen == open) {
            return;
        }
        UiPreferences next = Configuration with { InspectorOpen = open };
        Configuration = next;
        OnPropertyChanged(nameof(Configuration));
        try {
            // A failure here is only logged; Error is left as it was.
            UiPreferenceFile.Save(path, next);
        } catch (Exception caught) {
            AppLog.Error(caught, "Cannot save interface preferences");
        }
    }
}
