using Avalonia.Controls;

namespace ZenriZo.App.Controls;

/// <summary>Painel de gestão da paleta do projeto.</summary>
public partial class PalettePanel : UserControl
{
    public PalettePanel()
    {
        // Loads the XAML; its compiled bindings expect a PaletteViewModel DataContext.
        InitializeComponent();
    }
}
