using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class OutletHeightPanel : UserControl
{
    /// <summary>
    /// DataContext must be an OutletHeightViewModel, usually inherited from the parent.
    /// </summary>
    public OutletHeightPanel()
    {
        // Loads the XAML; without it the panel stays empty.
        InitializeComponent();
    }
}
