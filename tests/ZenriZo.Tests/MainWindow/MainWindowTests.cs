/*
 * Headless tests of the main window built by TestWindow.Open, with no session behind it. They
 * check its menus, sheet tabs, canvas and title bindings. They check that choosing the rooms sheet
 * through the tab list derives the room enclosed by drawn walls. They also check that the File
 * menu's New command replaces an opened file with an untitled document.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using CommunityToolkit.Mvvm.Input;
using Xunit;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;
using AppWindow = ZenriZo.App.MainWindow;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.MainWindow;

/// <summary>The main window as the program builds it behind the licence check: a window without a session.</summary>
public sealed class MainWindowTests
{
    private static AppWindow Open() => TestWindow.Open();

    [AvaloniaFact]
    public void TheWindowOpensWithItsMenusSheetTabsAndCanvas()
    {
        var window = Open();

        // The window has exactly one menu, and its top-level headers follow this order.
        var menu = window.GetLogicalDescendants().OfType<Menu>().Single();
        Assert.Equal([Strings.MenuFile, Strings.MenuEdit, Strings.MenuView, Strings.MenuSheets, Strings.MenuHelp],
            menu.Items.OfType<MenuItem>().Select(item => item.Header));
        // The Help menu ends with the language menu the window adds to it.
        Assert.IsType<MenuItem>(window.GetControl<MenuItem>("HelpMenu").Items[^1]);
        var tabs = window.GetControl<ListBox>("SheetTabs");
        Assert.Equal(window.ViewModel.Sheets.Select(sheet => sheet.Name), tabs.Items.OfType<SheetInfo>().Select(sheet => sheet.Name));
        // The window opens on the survey sheet.
        Assert.Equal(SheetKind.Survey, Assert.IsType<SheetInfo>(tabs.SelectedItem).Kind);
        // The canvas control shows the very scene object of the view model's plan.
        Assert.Same(window.ViewModel.Plan.Scene, window.GetControl<CanvasControl>("Canvas").Scene);
        Assert.Equal(window.ViewModel.Title, window.Title);
    }

    [AvaloniaFact]
    public void ChoosingTheRoomsSheetDrawsTheRoomTheWallsEnclose()
    {
        var window = Open();
        var canvas = window.GetControl<CanvasControl>("Canvas");
        Point[] corners = [new(0, 0), new(4000, 0), new(4000, 3000), new(0, 3000)];
        // The modulo joins the last corner back to the first, so four walls close the outline.
        for (var i = 0; i < corners.Length; i++)
            window.ViewModel.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
        // On the survey sheet no room item is drawn, even though the walls enclose one.
        Assert.DoesNotContain(canvas.Scene!.Layers.SelectMany(layer => layer.Items), item => item is RoomItem);

        var tabs = window.GetControl<ListBox>("SheetTabs");
        // The sheet is changed through the tab list instead of the view model, which tests the
        // binding in that direction.
        tabs.SelectedItem = tabs.Items.OfType<SheetInfo>().Single(sheet => sheet.Kind == SheetKind.Rooms);

        Assert.True(window.ViewModel.IsRoomsSheet);
        Assert.Single(canvas.Scene.Layers.SelectMany(layer => layer.Items).OfType<RoomItem>());
    }

    [AvaloniaFact]
    public async Task NewProjectReplacesAnOpenedOneWithAnUntitledDocument()
    {
        var window = Open();
        // A fresh GUID in the name keeps parallel or repeated runs from sharing the file.
        var file = Path.Combine(Path.GetTempPath(), $"flat-{Guid.NewGuid():N}.zenrizo");
        using (var stream = File.Create(file))
            ProjectFile.Write(Project.Create("Flat", "Floor", "Variant", Length.Mm(2700)), stream);
        // Opening the file puts its name at the start of the window title.
        await window.ViewModel.OpenFile(file);
        Assert.StartsWith(Path.GetFileNameWithoutExtension(file), window.Title);

        // The New entry is found by its header, and its command runs as an async relay command.
        var item = window.GetLogicalDescendants().OfType<MenuItem>().Single(entry => Equals(entry.Header, Strings.MenuNew));
        await Assert.IsAssignableFrom<IAsyncRelayCommand>(item.Command).ExecuteAsync(null);

        Assert.Null(window.ViewModel.Document.FilePath);
        // An untitled document has no file path, and its title joins the default project name with
        // the app title.
        Assert.Equal($"{Strings.DefaultProjectName} — {Strings.AppTitle}", window.Title);
    }
}
