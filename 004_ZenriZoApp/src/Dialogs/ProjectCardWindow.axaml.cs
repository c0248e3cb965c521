/*
 * Shows a project card as a modal dialog bound to its view model, closing when the card raises
 * Saved or Cancel is clicked.
 */
using Avalonia.Interactivity;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;

namespace ZenriZo.App.Dialogs;

public partial class ProjectCardWindow : Avalonia.Controls.Window
{
    public ProjectCardWindow()
    {
        InitializeComponent();
    }

    public static System.Threading.Tasks.Task Show(Avalonia.Controls.Window owner, ProjectCardViewModel card)
    {
        var window = new ProjectCardWindow { DataContext = card };
        card.Saved += (_, _) => window.Close();
        // The returned task completes once the dialog closes, whether by saving or cancelling.
        return window.ShowDialog(owner);
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
