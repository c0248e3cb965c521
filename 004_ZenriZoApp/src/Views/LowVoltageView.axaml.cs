using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class LowVoltageView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against LowVoltageViewModel.
    /// </summary>
    public LowVoltageView() => InitializeComponent();
}
