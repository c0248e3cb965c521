using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Controls.Presenters;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using ForgeCanvas.Tools;
using Xunit;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Model;
using InspectorWindow = ZenriZo.Tests.Inspectors.Inspector;
using AppWindow = ZenriZo.App.MainWindow;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Finishes;

/// <summary>The main window behind the licence check, with the program's theme, and one room drawn by its
/// four walls (0…4000 × 0…3000 mm on the wall lines) and selected on a sheet, as a user reaches its finishes.</summary>
internal sealed class FinishesWindow
{
    public AppWindow Window { get; }
    public MainWindowViewModel Model => Window.ViewModel;
    public RoomPropertiesViewModel Inspector => Model.RoomProperties;
    public CanvasControl Canvas => Window.GetControl<CanvasControl>("Canvas");

    public FinishesWindow(SheetKind sheet = SheetKind.Rooms)
    {
        Window = InspectorWindow.Open();
        InspectorWindow.DrawRoom(Window, 4000, 3000);
        Sheet(sheet);
        SelectRoom();
    }

    public Room Room => Model.Document.Plan.Rooms.Values.Single();

    /// <summary>The room's inner size in metres: the wall lines less a wall thickness.</summary>
    public (decimal Length, decimal Width) Inside
    {
        get
        {
            var wall = Model.Document.Walls.Walls.Values.First().Thickness.Millimetres;
            return ((4000 - wall) / 1000, (3000 - wall) / 1000);
        }
    }

    public void SelectRoom() => InspectorWindow.Select(Window, Room.Id);

    public void Sheet(SheetKind kind)
    {
        var tabs = Window.GetControl<ListBox>("SheetTabs");
        tabs.SelectedItem = tabs.Items.OfType<SheetInfo>().Single(sheet => sheet.Kind == kind);
    }

    /// <summary>The view the main window shows for a view-model, where its template put it.</summary>
    public Control View(object model)
    {
        Window.UpdateLayout();
        return Window.GetVisualDescendants().OfType<ContentPresenter>()
            .Single(presenter => presenter.Content == model && presenter.IsEffectivelyVisible).Child!;
    }

    /// <summary>Types the corners into the drawing tool the canvas holds and finishes with Enter.</summary>
    public void TypePolygon(params (double X, double Y)[] corners)
    {
        var tool = Assert.IsAssignableFrom<PointSequenceTool>(Canvas.Tool);
        foreach (var (x, y) in corners)
            tool.TypedInputCommitted(FormattableString.Invariant($"{x};{y}"));
        tool.KeyDown(Key.Enter, KeyModifiers.None);
    }
}

internal static class ViewInput
{
    /// <summary>The one control of a type the view shows, once it is laid out.</summary>
    public static T Shown<T>(this Control view) where T : Control
    {
        view.UpdateLayout();
        return view.GetVisualDescendants().OfType<T>().Single(control => control.IsEffectivelyVisible);
    }

    /// <summary>Presses the view's button bound to the command.</summary>
    public static void Press(this Control view, ICommand command)
    {
        var button = view.GetLogicalDescendants().OfType<Button>().Single(button => button.Command == command);
        Assert.True(button.IsEffectivelyEnabled);
        button.Command!.Execute(button.CommandParameter);
    }
}
