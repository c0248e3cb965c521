// A stand-in for the PkUtils library, written for ZenriZo: the desktop theme's loader.
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace PkUtils.UI.Themes;

public class DesktopTheme : Styles
{
    public DesktopTheme() => AvaloniaXamlLoader.Load(this);
}
