using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class RoomPropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against RoomPropertiesViewModel.
    /// </summary>
    public RoomPropertiesView() => InitializeComponent();
}
