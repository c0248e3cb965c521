using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using ForgeCanvas.Geometry;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using AppWindow = ZenriZo.App.MainWindow;
using CanvasControl = ForgeCanvas.Controls.Canvas;

namespace ZenriZo.Tests.Plan;

/// <summary>The main window as the program opens it behind the licence check, driven as a user drives it.</summary>
internal sealed class PlanWindow
{
    public PlanWindow(string? root = null)
    {
        Paths = new AppPaths(root ?? Directory.CreateTempSubdirectory("zenrizo-plan-").FullName);
        Window = new AppWindow(Paths, initializeSession: false);
        Window.Show();
        Canvas = Window.GetControl<CanvasControl>("Canvas");
        // The first frame lays the canvas out and makes it hit-testable; the view is then fixed so
        // that plan millimetres map to known pixels.
        Window.CaptureRenderedFrame();
        Canvas.Viewport.Fit(new Aabb(-2000, -2000, 10000, 8000), 0);
    }

    public AppPaths Paths { get; }
    public AppWindow Window { get; }
    public CanvasControl Canvas { get; }
    public MainWindowViewModel Model => Window.ViewModel;

    /// <summary>A control of the window's views, found by the text it shows.</summary>
    public T Find<T>(object? text) where T : Control => Window.GetLogicalDescendants().OfType<T>()
        .First(control => Equals((control as ContentControl)?.Content, text));

    /// <summary>Runs a menu item or a button as a click does: its command, or else its click handler.</summary>
    public static Task Run(Control control)
    {
        switch ((control as ICommandSource)?.Command)
        {
            case CommunityToolkit.Mvvm.Input.IAsyncRelayCommand command:
                return command.ExecuteAsync(((ICommandSource)control).CommandParameter);
            case { } command:
                command.Execute(((ICommandSource)control).CommandParameter);
                break;
            default:
                control.RaiseEvent(new RoutedEventArgs(control is MenuItem ? MenuItem.ClickEvent : Button.ClickEvent));
                break;
        }
        return Task.CompletedTask;
    }

    public MenuItem Menu(params string[] path) => (MenuItem)path.Aggregate(
        (ItemsControl)Window.GetLogicalDescendants().OfType<Menu>().Single(),
        (parent, header) => parent.Items.OfType<MenuItem>().First(item => Equals(item.Header, header)));

    /// <summary>A left click on the plan at a point given in plan millimetres.</summary>
    public void Click(double x, double y, RawInputModifiers modifiers = RawInputModifiers.None)
    {
        var at = ToWindow(x, y);
        Window.MouseMove(at, modifiers);
        Window.MouseDown(at, MouseButton.Left, modifiers);
        Window.MouseUp(at, MouseButton.Left, modifiers);
    }

    /// <summary>Presses at one plan point and releases at another, moving in between.</summary>
    public void Drag(Point from, Point to)
    {
        Window.MouseMove(ToWindow(from.X, from.Y));
        Window.MouseDown(ToWindow(from.X, from.Y), MouseButton.Left);
        Window.MouseMove(ToWindow((from.X + to.X) / 2, (from.Y + to.Y) / 2));
        Window.MouseMove(ToWindow(to.X, to.Y));
        Window.MouseUp(ToWindow(to.X, to.Y), MouseButton.Left);
    }

    public Point ToWindow(double x, double y) =>
        Canvas.TranslatePoint(Canvas.Viewport.ToScreen(new Point(x, y)), Window)!.Value;

    /// <summary>The dialog the program has opened over the window.</summary>
    public TDialog Dialog<TDialog>() where TDialog : Window
    {
        Dispatcher.UIThread.RunJobs();
        return Window.OwnedWindows.OfType<TDialog>().Single();
    }

    /// <summary>Types an answer into the open dialog's first text box and confirms it.</summary>
    public void Answer<TDialog>(string text) where TDialog : Window
    {
        var dialog = Dialog<TDialog>();
        dialog.GetLogicalDescendants().OfType<TextBox>().First().Text = text;
        Run(dialog.GetLogicalDescendants().OfType<Button>().First(button => button.IsDefault));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>The rectangle the canvas shows, in plan millimetres.</summary>
    public Aabb Shown => Canvas.Viewport.VisibleWorld;

    public void Draw(params Point[] corners)
    {
        for (var i = 0; i < corners.Length; i++)
            Model.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
    }
}
