/*
 * Loads the About dialog's markup, fills its version label with a culture-formatted string and
 * lists third-party components; its buttons hand licence files to the system shell, logging rather
 * than throwing when opening fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;

namespace ZenriZo.App.Dialogs;

public partial class AboutWindow : Window
{
    public AboutWindow()
    {
        // Must come first: the named controls fetched below exist only once the markup is loaded.
        AvaloniaXamlLoader.Load(this);
        this.GetControl<TextBlock>("Version").Text = string.Format(
            System.Globalization.CultureInfo.CurrentCulture, Strings.AboutVersion, AppLog.Version);
        this.GetControl<ItemsControl>("Components").ItemsSource = ThirdPartyNotices.Components;
    }

    // The system (not the app) opens documents.
    public static void OpenWithSystem(string path)
    {
        // Shell execution lets the system choose the program; only the three listed exception
        // types are logged, others propagate.
        try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); }
        catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception
            or FileNotFoundException)
        { AppLog.Warning(ex, "Cannot open {Path}", path); }
    }

    /// <summary>
    /// Resolved against the app's base directory, so the current working directory doesn't matter.
    /// </summary>
    private void OnEulaClick(object? sender, RoutedEventArgs e)
        => OpenWithSystem(Path.Combine(AppContext.BaseDirectory, "LICENSE.md"));

    private void OnFontLicenceClick(object? sender, RoutedEventArgs e)
        => OpenWithSystem(ThirdPartyNotices.FontLicenceFile);

    private void OnCloseClick(object? sender, RoutedEventArgs e) => Close();
}
