using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class ElectricalSafetyPanel : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against ElectricalSafetyViewModel.
    /// </summary>
    public ElectricalSafetyPanel() => InitializeComponent();
}
