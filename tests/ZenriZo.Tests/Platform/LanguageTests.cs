/*
 * Checks that choosing a language in LanguageMenu stores the choice under a temporary root and
 * requests one restart. It also checks that reading and applying the stored choice sets the UI
 * culture. The current and default UI cultures are saved when the test class is constructed and
 * put back in Dispose, because the test changes them.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using PkUtils.Platform.Localization;
using PkUtils.UI.Controls;
using Xunit;

namespace ZenriZo.Tests.Platform;

public sealed class LanguageTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("zenrizo-language-").FullName;
    private readonly CultureInfo culture = CultureInfo.CurrentUICulture;
    private readonly CultureInfo? threadDefault = CultureInfo.DefaultThreadCurrentUICulture;

    public void Dispose()
    {
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = threadDefault;
        Directory.Delete(root, recursive: true);
    }

    [AvaloniaFact]
    public void TheLanguageChosenInTheMenuIsTheOneAppliedAtTheNextStart()
    {
        var restarts = 0;
        // The restart callback only counts how often it is called.
        var menu = LanguageMenu.Create(root, () => { restarts++; return Task.CompletedTask; });

        menu.Items.OfType<MenuItem>().First(item => (string?)item.Header == "Русский")
            .RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        // Reading and applying the stored preference here stands in for the next start.
        LanguagePreference.Apply(LanguagePreference.Read(root));

        Assert.Equal(1, restarts);
        Assert.Equal("ru", CultureInfo.CurrentUICulture.Name);
    }
}
