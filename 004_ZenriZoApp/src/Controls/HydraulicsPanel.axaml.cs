using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class HydraulicsPanel : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against HydraulicsViewModel.
    /// </summary>
    public HydraulicsPanel() => InitializeComponent();
}
