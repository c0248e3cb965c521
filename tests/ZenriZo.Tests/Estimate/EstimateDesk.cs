/*
 * Test helpers that open the main window on a fresh temporary data directory, draw a closed room,
 * switch sheets, settle the UI and read the visible texts of a view. Settle pumps the dispatcher
 * and then runs layout; the other helpers call it so that reads see the state after pending work.
 * PriceShell implements IShell through a dispatch proxy. It answers the price-list pickers with a
 * set path, records info and error messages, and returns default completed results for every other
 * call.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using AppWindow = ZenriZo.App.MainWindow;

namespace ZenriZo.Tests.Estimate;

/// <summary>The main window or its view-model as the program opens them, with a flat to draw.</summary>
internal static class EstimateDesk
{
    /// <summary>
    /// Each call makes a new, uniquely named temporary directory, so tests never share saved data.
    /// </summary>
    public static AppPaths Paths() => new(Directory.CreateTempSubdirectory("zenrizo-estimate-").FullName);

    public static AppWindow Open(AppPaths? paths = null) => TestWindow.Open(paths ?? Paths());

    /// <summary>A closed room of four walls, <paramref name="width"/> by <paramref name="depth"/> mm.</summary>
    public static void DrawRoom(MainWindowViewModel viewModel, double width, double depth)
    {
        Point[] corners = [new(0, 0), new(width, 0), new(width, depth), new(0, depth)];
        // The modulo closes the loop from the last corner back to the first.
        for (var i = 0; i < corners.Length; i++)
            viewModel.Tools.AddWall(corners[i], corners[(i + 1) % corners.Length]);
    }

    public static void Show(AppWindow window, SheetKind sheet)
    {
        // Single fails unless the window offers exactly one sheet of this kind.
        window.ViewModel.SelectedSheet = window.ViewModel.Sheets.Single(info => info.Kind == sheet);
        Settle(window);
    }

    public static void Settle(AppWindow window)
    {
        // Jobs run first so the sheet change and derived view-models settle, and layout then
        // realises the views.
        Dispatcher.UIThread.RunJobs();
        window.UpdateLayout();
    }

    /// <summary>
    /// Single fails unless exactly one view of this type is in the logical tree.
    /// </summary>
    public static T View<T>(AppWindow window) where T : Control => window.GetLogicalDescendants().OfType<T>().Single();

    public static IEnumerable<string> Texts(Control view) =>
        view.GetVisualDescendants().OfType<TextBlock>().Where(block => block.IsEffectivelyVisible)
            .Select(block => block.Text ?? "");
}

/// <summary>A window for the view-models that answers the price list pickers with a path and keeps
/// what the program tells the user.</summary>
public class PriceShell : DispatchProxy
{
    public string? PriceListPath { get; set; }
    public List<string> Told { get; } = [];

    public static (IShell Shell, PriceShell Record) Create()
    {
        // Builds a proxy type whose IShell calls all go to Invoke; casting it back gives access to
        // the recorded state.
        var shell = Create<IShell, PriceShell>();
        return (shell, (PriceShell)(object)shell);
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        switch (method!.Name)
        {
            case nameof(IShell.PickPriceListToOpen) or nameof(IShell.PickPriceListToSave):
                // Both pickers return the path set on the proxy, which is null when none was set.
                return Task.FromResult(PriceListPath);
            case nameof(IShell.ShowInfo) or nameof(IShell.ShowError):
                // The first argument, the message, is recorded before a completed task is
                // returned.
                Told.Add((string)args![0]!);
                return Task.CompletedTask;
        }
        // Any other call gets a completed Task, a Task<T> built through reflection with a null
        // result, a zero value for value types, or null.
        var returns = method.ReturnType;
        if (returns == typeof(Task)) return Task.CompletedTask;
        if (returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(Task<>))
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(returns.GetGenericArguments()[0]).Invoke(null, [null]);
        return returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
    }
}
