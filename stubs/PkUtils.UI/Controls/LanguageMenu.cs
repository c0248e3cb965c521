// A stand-in for the PkUtils library, written for ZenriZo: the menu that picks the interface
// language. It lists the languages the program has, writes the choice where LanguagePreference
// reads it at start, and hands over to the program to restart.
using System.Globalization;
using Avalonia.Controls;
using PkUtils.Platform.Localization;
using PkUtils.UI.Localization;
using PkUtils.UI.Resources;

namespace PkUtils.UI.Controls;

public static class LanguageMenu
{
    public static MenuItem Create(string root, Func<Task> restart)
    {
        var current = CultureInfo.GetCultureInfo(LanguagePreference.Read(root) ?? CultureInfo.CurrentUICulture.Name);
        var menu = new MenuItem { Header = Strings.Language };
        foreach (var language in ProgramLanguages.All())
        {
            var culture = CultureInfo.GetCultureInfo(language);
            var item = new MenuItem
            {
                Header = culture.TextInfo.ToTitleCase(culture.NativeName),
                ToggleType = MenuItemToggleType.Radio,
                GroupName = "PkUtils.Language",
                IsChecked = current.Name == culture.Name || current.Parent.Name == culture.Name,
            };
            item.Click += async (_, _) =>
            {
                LanguagePreference.Write(root, language);
                await restart();
            };
            menu.Items.Add(item);
        }
        return menu;
    }
}
