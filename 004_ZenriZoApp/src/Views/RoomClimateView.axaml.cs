using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class RoomClimateView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against RoomClimateViewModel.
    /// </summary>
    public RoomClimateView() => InitializeComponent();
}
