using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using ZenriZo.App.Dialogs;
using ZenriZo.App.Services;
using AppWindow = ZenriZo.App.MainWindow;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Inspectors;

/// <summary>The main window as the program opens it behind the licence check, with selection on its canvas.</summary>
internal static class Inspector
{
    public static AppWindow Open() => TestWindow.Open();

    /// <summary>Selects on the canvas what the plan draws for the given tags, as a click would.</summary>
    public static void Select(AppWindow window, params object[] tags)
    {
        window.GetControl<CanvasControl>("Canvas").Selection.Replace(
            window.ViewModel.Plan.SelectableItems.Where(item => tags.Contains(item.Tag)));
        window.UpdateLayout();
    }

    /// <summary>The one view of the given type the window shows.</summary>
    public static T Shown<T>(AppWindow window) where T : Control =>
        window.GetVisualDescendants().OfType<T>().Single(view => view.IsEffectivelyVisible);

    /// <summary>Four walls enclosing a room of the given size, from the origin.</summary>
    public static void DrawRoom(AppWindow window, double width, double depth)
    {
        Point[] corners = [new(0, 0), new(width, 0), new(width, depth), new(0, depth)];
        for (var i = 0; i < corners.Length; i++)
            window.ViewModel.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
    }

    /// <summary>Answers the text question the window asks while <paramref name="asking"/> runs, as a user
    /// typing it and pressing OK.</summary>
    public static async Task Answer(AppWindow window, Task asking, string text)
    {
        var dialog = window.OwnedWindows.OfType<TextInputDialog>().Single();
        dialog.GetVisualDescendants().OfType<TextBox>().Single().Text = text;
        dialog.GetVisualDescendants().OfType<Button>().Single(button => button.IsDefault)
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        await asking;
    }
}
