using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class CeilingZonesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against CeilingZonesViewModel.
    /// </summary>
    public CeilingZonesView() => InitializeComponent();
}
