using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class BathroomRoomView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against BathroomRoomViewModel.
    /// </summary>
    public BathroomRoomView() => InitializeComponent();
}
