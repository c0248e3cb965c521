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
        var languages = ProgramLanguages.All().Select(CultureInfo.GetCultureInfo).ToArray();
        // The language in use: the chosen or system one where the program has it, else English, its neutral texts.
        var used = languages.FirstOrDefault(culture => current.Name == culture.Name || current.Parent.Name == culture.Name)?.Name ?? "en";
        var menu = new MenuItem { Header = Strings.Language };
        foreach (var culture in languages)
        {
            var language = culture.Name;
            var item = new MenuItem
            {
                Header = culture.TextInfo.ToTitleCase(culture.NativeName),
                ToggleType = MenuItemToggleType.Radio,
                GroupName = "PkUtils.Language",
                IsChecked = culture.Name == used,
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
