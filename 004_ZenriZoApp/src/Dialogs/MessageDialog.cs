/*
 * Builds a modal window with wrapped message text above a right-aligned row of buttons, one per
 * label/result pair. Ask boxes the typed results, shows the dialog over the owner, waits for it to
 * close, then casts the stored Result back. Result starts as cancelResult, so closing without a
 * button returns that value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace ZenriZo.App.Dialogs;

/// <summary>
/// Jednoduchý modální dialog se zprávou a volbou tlačítek; vrací hodnotu výsledku podle zvoleného tlačítka.
/// </summary>
public sealed class MessageDialog : Window
{
    /// <summary>Výsledek uložený při stisku některého tlačítka.</summary>
    public object? Result { get; private set; }

    private MessageDialog(string title, string message, IReadOnlyList<(string Label, object Result)> buttons, object? cancelResult)
    {
        Title = title;
        SizeToContent = SizeToContent.WidthAndHeight;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // Caps the auto-sized width at 520, so long messages wrap instead of widening the window.
        MaxWidth = 520;
        Result = cancelResult;

        StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        buttonPanel.HorizontalAlignment = HorizontalAlignment.Right;
        foreach ((string label, object result) in buttons)
        {
            Button button = new Button { Content = label, MinWidth = 96, HorizontalContentAlignment = HorizontalAlignment.Center };
            button.Click += (_, _) =>
            {
                // Each handler captures its own pair's result; storing it before Close means the
                // awaiting ShowDialog sees it.
                Result = result;
                Close();
            };
            buttonPanel.Children.Add(button);
        }

        StackPanel root = new StackPanel { Margin = new Thickness(20), Spacing = 16 };
        root.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
        root.Children.Add(buttonPanel);
        Content = root;
    }

    /// <summary>Zobrazí dialog jako modální nad <paramref name="owner"/> a počká na výsledek.</summary>
    public static async Task<T?> Ask<T>(Window owner, string title, string message, IReadOnlyList<(string Label, T Result)> buttons, T? cancelResult)
    {
        // The null-forgiving operator only silences the warning, so a null button result passes
        // through unchanged.
        MessageDialog dialog = new MessageDialog(title, message, buttons.Select(button => (button.Label, (object)button.Result!)).ToList(), cancelResult);
        await dialog.ShowDialog(owner);
        return (T?)dialog.Result;
    }
}
