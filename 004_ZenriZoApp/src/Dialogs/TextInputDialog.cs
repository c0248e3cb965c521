/*
 * A modal dialog that asks one question and returns the typed text, or null if the user cancels.
 * Ask creates the window, awaits ShowDialog and then reads the stored result.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using ZenriZo.App.Resources;

namespace ZenriZo.App.Dialogs;
public sealed class TextInputDialog : Window
{
    private readonly TextBox input;
    /// <summary>
    /// Stays null unless OK is clicked, so Escape, Cancel or closing the window all give null.
    /// </summary>
    private string? result;

    private TextInputDialog(string title, string question)
    {
        Title = title;
        Width = 400; SizeToContent = SizeToContent.Height; CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        input = new TextBox();
        var ok = new Button { Content = Strings.Ok, MinWidth = 96, IsDefault = true };
        var cancel = new Button { Content = Strings.Cancel, MinWidth = 96, IsCancel = true };
        // Stores the text as typed, with no trimming or check for empty input.
        ok.Click += (_, _) => { result = input.Text; Close(); };
        cancel.Click += (_, _) => Close();
        Content = new StackPanel { Margin = new Avalonia.Thickness(20), Spacing = 12, Children =
        {
            new TextBlock { Text = question, TextWrapping = Avalonia.Media.TextWrapping.Wrap },
            input,
            new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
                Spacing = 8, Children = { ok, cancel } }
        }};
        // Focus is set after the window opens so the user can type straight away.
        Opened += (_, _) => input.Focus();
    }

    public static async Task<string?> Ask(Window owner, string title, string question)
    {
        var dialog = new TextInputDialog(title, question);
        await dialog.ShowDialog(owner);
        return dialog.result;
    }
}
