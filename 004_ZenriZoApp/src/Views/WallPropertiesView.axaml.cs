using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class WallPropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against WallPropertiesViewModel.
    /// </summary>
    public WallPropertiesView() => InitializeComponent();
}
