using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ZenriZo.App.ViewModels;

namespace ZenriZo.App.Dialogs;

/// <summary>
/// Okno s problémovým reportem; nabízí uložení, zkopírování a otevření podpory přes příkazy view modelu.
/// </summary>
public partial class ProblemReportWindow : Window
{
    /// <summary>Z designeru a XAML loaderu.</summary>
    public ProblemReportWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Zobrazí okno modálně nad vlastníkem a vrací task, který se dokončí po zavření okna (ne odesláním reportu).
    /// </summary>
    public static Task Show(Window owner, ProblemReportViewModel report)
    {
        // The view model is the DataContext, so the bound commands and status line act on the
        // caller's instance.
        ProblemReportWindow window = new ProblemReportWindow { DataContext = report };
        // Completes when the window closes, whichever way it closes.
        return window.ShowDialog(owner);
    }

    /// <summary>
    /// Also reached through Escape, because the XAML close button is marked IsCancel.
    /// </summary>
    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
