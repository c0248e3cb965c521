using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class WallFinishView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against WallFinishViewModel.
    /// </summary>
    public WallFinishView() => InitializeComponent();
}
