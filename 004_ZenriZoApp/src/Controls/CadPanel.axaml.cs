using Avalonia.Controls;
using Avalonia.Interactivity;

namespace ZenriZo.App.Controls;

/// <summary>Panel for an imported CAD/DXF block; driven by the view model in its <c>DataContext</c>.</summary>
public partial class CadPanel : UserControl
{
    public CadPanel()
    {
        // Loads the compiled XAML layout; no child controls exist before this runs.
        InitializeComponent();
    }
}
