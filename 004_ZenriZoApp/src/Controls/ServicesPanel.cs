using Avalonia.Controls;

namespace ZenriZo.App.Controls;

/// <summary>
/// Generické panele dat služby: vlastnosti, trasy, komponenty a hydraulické parametry.
/// </summary>
public partial class ServicesPanel : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; state and commands come from ServiceToolsViewModel.
    /// </summary>
    public ServicesPanel()
    {
        // Required before use: loads the compiled XAML and creates the named child controls.
        InitializeComponent();
    }
}
