using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class CableInstallationPanel : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against CableInstallationViewModel.
    /// </summary>
    public CableInstallationPanel() => InitializeComponent();
}
