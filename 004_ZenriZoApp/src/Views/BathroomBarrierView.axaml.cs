using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class BathroomBarrierView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against BathroomBarrierViewModel.
    /// </summary>
    public BathroomBarrierView() => InitializeComponent();
}
