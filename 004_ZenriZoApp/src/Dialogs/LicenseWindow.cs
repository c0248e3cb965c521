using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ZenriZo.App.ViewModels;

namespace ZenriZo.App.Dialogs;

public partial class LicenseWindow : Window
{
    public LicenseWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Zeigt das Lizenz-Dialogfenster modal zum <paramref name="owner"/> an.
    /// Schliesst sich automatisch, wenn das ViewModel das
    /// Licensed Ereignis ausloest.
    /// </summary>
    public static Task Show(Window owner, LicenseViewModel license)
    {
        var window = new LicenseWindow { DataContext = license };
        // Subscribed before ShowDialog so that a successful licence closes the dialog without user
        // action.
        license.Licensed += (_, _) => window.Close();
        // The returned task completes once the window closes, whether by the Licensed event or the
        // Close button.
        return window.ShowDialog(owner);
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e) => Close();
}
