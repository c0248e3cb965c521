using Avalonia.Controls;
using Avalonia.Threading;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using AppWindow = ZenriZo.App.MainWindow;

namespace ZenriZo.Tests;

/// <summary>The main window as the program opens it behind the licence check: a window without a session.</summary>
internal static class TestWindow
{
    public static AppWindow Open(AppPaths? paths = null)
    {
        var window = new AppWindow(paths ?? new AppPaths(Directory.CreateTempSubdirectory("zenrizo-window-").FullName),
            initializeSession: false);
        window.Show();
        return window;
    }

    /// <summary>The window with the given sheet chosen in its sheet tabs.</summary>
    public static AppWindow Open(SheetKind sheet)
    {
        var window = Open();
        Choose(window, sheet);
        return window;
    }

    /// <summary>Chooses a sheet in the tabs, as a click would.</summary>
    public static void Choose(AppWindow window, SheetKind sheet)
    {
        var tabs = window.GetControl<ListBox>("SheetTabs");
        tabs.SelectedItem = tabs.Items.OfType<SheetInfo>().Single(item => item.Kind == sheet);
        Dispatcher.UIThread.RunJobs();
    }
}
