/*
 * Helpers for the renovation tests. AnsweringShell is a ShellStandIn that replies to file pickers
 * from a table keyed by method name and records suggested names and shown albums. ControlSheet
 * holds extension methods that find, fill and press controls the way a user would, by visible
 * caption or content. Click and Pick run pending dispatcher jobs so that the view model has
 * updated before the test reads it.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using ForgeCanvas.Editing;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using Xunit;
using ZenriZo.Tests.Platform;
using AppWindow = ZenriZo.App.MainWindow;

namespace ZenriZo.Tests.Renovation;

/// <summary>A shell that answers the file pickers with the paths a test hands it, by method name.</summary>
public class AnsweringShell : ShellStandIn
{
    public Dictionary<string, string> Paths { get; } = [];
    public List<object> Shown { get; } = [];
    public List<string> Suggested { get; } = [];

    /// <summary>
    /// Builds a view model on this shell over a fresh temporary AppPaths root and attaches an empty
    /// selection set.
    /// </summary>
    public static (MainWindowViewModel ViewModel, AnsweringShell Shell) Program()
    {
        var shell = Create<IShell, AnsweringShell>();
        var viewModel = new MainWindowViewModel(shell, new AppPaths(Directory.CreateTempSubdirectory("zenrizo-jobs-").FullName));
        viewModel.AttachSelection(new SelectionSet());
        return (viewModel, (AnsweringShell)(object)shell);
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        // Any call with a single string argument is recorded as a suggestion, whatever the method.
        if (args is [string suggested]) Suggested.Add(suggested);
        // A method with an answer in Paths returns it as a completed task of string, without
        // reaching the base.
        if (Paths.TryGetValue(method!.Name, out var path)) return Task.FromResult<string?>(path);
        // ShowAlbum calls record their first argument and then continue to the base.
        if (method.Name == nameof(IShell.ShowAlbum)) Shown.Add(args![0]!);
        return base.Invoke(method, args);
    }
}

/// <summary>The main window with the program's theme, and the controls of a sheet found as a user finds them.</summary>
internal static class ControlSheet
{
    public static AppWindow Open(SheetKind sheet) => TestWindow.Open(sheet);

    /// <summary>
    /// Single fails the test when no control matches or when several do.
    /// </summary>
    public static T Find<T>(this ILogical root, Func<T, bool> match) where T : ILogical =>
        root.GetLogicalDescendants().OfType<T>().Single(match);

    /// <summary>The text box under the caption a user reads.</summary>
    public static TextBox Field(this ILogical root, string caption)
    {
        var label = root.Find<TextBlock>(text => text.IsEffectivelyVisible && text.Text == caption);
        // The text box is taken to be the sibling that comes right after the caption in the same
        // panel.
        var panel = (Panel)label.Parent!;
        return (TextBox)panel.Children[panel.Children.IndexOf(label) + 1];
    }

    public static void Type(this ILogical root, string caption, string text) => root.Field(caption).Text = text;

    public static void Click(this ILogical root, string content)
    {
        var button = root.Find<Button>(item => item.IsEffectivelyVisible && Equals(item.Content, content));
        // The button must be enabled and its command able to run, so a disabled action fails the
        // test instead of doing nothing.
        Assert.True(button.IsEffectivelyEnabled && button.Command!.CanExecute(button.CommandParameter));
        button.Command.Execute(button.CommandParameter);
        // Pending dispatcher jobs run so that queued updates finish before the caller asserts.
        Dispatcher.UIThread.RunJobs();
    }

    public static void Pick<T>(this ILogical root, IEnumerable<Choice<T>> items, T value)
    {
        // The combo box is the one whose items source is the given list, and the chosen item is
        // the one carrying the given value.
        root.Find<ComboBox>(box => ReferenceEquals(box.ItemsSource, items)).SelectedItem = items.Single(item => Equals(item.Value, value));
        Dispatcher.UIThread.RunJobs();
    }
}
